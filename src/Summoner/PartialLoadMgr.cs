/*
 * Downloads files one at a time from a queue of PartialLoad tasks. Each task carries an update
 * path, a temporary-cache path, a documents path and an MD5. CheckMissionQueue starts the next
 * task's Download coroutine only when none is running. OnLoaded, given to every task as its
 * callback, clears the running flag and starts the next task, or calls onCompleted once the queue
 * is empty. Each call replaces onCompleted with its own callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Summoner
{
    public class PartialLoadMgr : MonoBehaviour
    {
        #region 字段结构

        private Queue<PartialLoad> _partialqueue = null;

        private PartialLoad _curpartial = null;

        /// <summary>
        /// This stays true from starting a task's coroutine until that task calls OnLoaded, which
        /// keeps downloads strictly one at a time.
        /// </summary>
        private bool _isRunning = false;

        /// <summary>
        /// 任务完成回调
        /// </summary>
        public System.Action onCompleted = null;

        #endregion

        #region 单例模式

        /// <summary>
        /// Gets the instance.加入系统
        /// </summary>
        /// <value>The instance.</value>
        public static PartialLoadMgr instance
        {
            get
            {
                // An existing manager in the scene is reused before a new GameObject is created.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<PartialLoadMgr>();
                }

                if (_instance == null)
                {
                    _instance = new GameObject("PartialLoadMgr").AddComponent<PartialLoadMgr>();
                }
                return _instance;
            }
        }
        private static PartialLoadMgr _instance = null;
        #endregion

        #region 初始化控制

        public PartialLoadMgr()
        {
            _partialqueue = new Queue<PartialLoad>();
        }

        #endregion

        #region 对外接口

        public void PartialLoadMission(string assetName, string ext,System.Action callback)
        {
            this.onCompleted = callback;
            // The file name is the lower-cased name plus ext, so "Hero" with "png" gives
            // "hero.png" under each root. This single task gets an empty MD5.
            string updatePath = AssetPath.UpdatePath + "/" + assetName.ToLower() + "." + ext;
            string tmpPath = AssetPath.TemporaryCachePath + "/" + assetName.ToLower() + "." + ext;
            string documentsPath = AssetPath.DocumentsPath + "/" + assetName.ToLower() + "." + ext;

            PartialLoad load = new PartialLoad(updatePath, tmpPath, documentsPath, string.Empty, OnLoaded);

            _partialqueue.Enqueue(load);
            CheckMissionQueue();
        }
        
        /// <summary>
        /// 向任务队列加入任务
        /// </summary>
        /// <param name="assets">资源信息列表</param>
        /// <param name="callback">完成回调</param>
        public void PartialLoadMissions(List<AssetInfo> assets,System.Action callback)
        {
            this.onCompleted = callback;
            
            foreach (AssetInfo info in assets)
            {
                string ext = GetFileExtName(info);
                // The stream folder keeps its name as given, and every other asset name is
                // lower-cased.
                string assetName = info.assetName == AssetPath.StreamFolderName ? AssetPath.StreamFolderName : info.assetName.ToLower();
                string updatePath = AssetPath.NetPath + "/" + assetName + ext;
                string tmpPath = AssetPath.TemporaryCachePath + "/" + assetName + ext;
                string documentsPath = AssetPath.DocumentsPath + "/" + assetName + ext;

                _partialqueue.Enqueue(new PartialLoad(updatePath, tmpPath, documentsPath, info.Md5, OnLoaded));

                // Assets that are not TextAssets also queue their ".manifest" file, such as
                // "hero.unity3d.manifest", with the same MD5.
                if (info.type != "UnityEngine.TextAsset")
                {
                    string updateManifest = updatePath + ".manifest";
                    string tmpManifest = tmpPath + ".manifest";
                    string documentsManifest = documentsPath + ".manifest";
                    _partialqueue.Enqueue(new PartialLoad(updateManifest, tmpManifest, documentsManifest, info.Md5, OnLoaded));
                }
            }
            CheckMissionQueue();
        }

        private string GetFileExtName(AssetInfo asset)
        {
            // The stream folder gets no suffix and non-TextAssets get ".unity3d". A TextAsset gets
            // the last dot segment of pathInEditor, so "Config/items.json" gives ".json", and
            // ".unity3d" when that path has no dot.
            return asset.assetName == AssetPath.StreamFolderName ? "" : ((asset.type != "UnityEngine.TextAsset") ? ".unity3d" : ((asset.pathInEditor.Contains(".")) ? ("." + asset.pathInEditor.Split('.') [asset.pathInEditor.Split('.').Length - 1]): ".unity3d"));
        }

        #endregion

        #region 回调控制

        private void OnLoaded()
        {
            this._isRunning = false;

            if(this._partialqueue.Count > 0)
            {
                CheckMissionQueue();
            }
            else
            {
                if (this.onCompleted != null) this.onCompleted();
            }
        }

        private void CheckMissionQueue()
        {
            if (!_isRunning)
            {
                // An empty queue has nothing to download: it is complete at once.
                if (_partialqueue.Count == 0)
                {
                    if (this.onCompleted != null) this.onCompleted();
                    return;
                }
                _isRunning = true;

                // The task is dequeued before it starts, so OnLoaded counts only the tasks still
                // waiting.
                _curpartial = _partialqueue.Dequeue();

                this.StartCoroutine(_curpartial.Download());
            }
        }
        #endregion
    }
}
