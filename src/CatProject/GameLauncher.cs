using UnityEngine;
using Summoner;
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
                // NetPath is set before the update downloads from it; the database and the panel
                // wait until the assets are ready, because they load through them.
                AssetPath.NetPath = netPath;
                AssetManager.Init(() =>
                {
                    DBMgr.Instance.Init();
                    UIRouter.Instance.InitPanel(parent, null, defaultPanel);
                });
                _controller = new GameController();
                _controller.Start();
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
