using UnityEngine;
using Summoner;
using Summoner.MapLite;
using Summoner.DB;
using Summoner.UI;

namespace CatProject
{
    /// <summary>
    /// Scene entry point. It sets up assets, the database and the first UI panel, but only when a
    /// parent transform is assigned.
    /// </summary>
    public class GameLauncher : MonoBehaviour
    {
        BaseController _controller;

        [HideInInspector]
        public Transform parent = null;

        [HideInInspector]
        public string defaultPanel = "";

        public string netPath = "192.168.10.137";

        void Start()
        {
            if (parent != null)
            {
                // NetPath, the database and the panel are set only after assets finish
                // initializing, because the panel load depends on them.
                AssetManager.Init(() =>
                {
                    AssetPath.NetPath = netPath;
                    DBMgr.Instance.Init();
                    UIRouter.Instance.InitPanel(parent, null, defaultPanel);
                });
            }
        }

        void Update()
        {
            if (_controller != null)
            {
                _controller.Update();
            }
        }

        /// <summary>
        /// DBMgr is disposed whether or not _controller was ever assigned.
        /// </summary>
        void OnApplicationQuit()
        {
            DBMgr.Instance.Dispose();
            if (_controller != null)
            {
                _controller.End();
                _controller.Dispose();
            }
        }
    }
}
