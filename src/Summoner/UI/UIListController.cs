/*
 * Keeps the item views under an anchor transform in step with a list of logic modules, one view
 * per module at the same index, each built from the module's ItemAssetName or else the list's own
 * asset name. SetModule hands over the module list, and each Update runs SetValues, which appends,
 * swaps or removes views, binds them and updates them. Views are only made synchronously from the
 * object pool: a prefab not yet pooled is preloaded one at a time by CheckPreloadItems, and its
 * view appears on a later frame. Scroll requests wait in queues until the anchor's height changes,
 * and Close disposes the views.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Summoner.UI
{
    /**************
    * 
    * UIListController 是 UIController 的集合
    * 它负责根据数据的变化, 来创建\删除列表中的 UIController
    * 用在复杂列表界面或嵌套的UIController上.
    **************/
    public class UIListController : System.IDisposable
    {
        /// <summary>
        /// The caller's list is held by reference, so adds and removes made to it later show up on
        /// the next Update.
        /// </summary>
        private IList<LogicModuleBase> _moduleList = null;
        protected List<UIControllerBase> _uicontrollerList = null; 

        private readonly string _assetName = "";

        protected Transform _anchor = null;

        /// <summary>
        /// Each queued entry is one pending scroll request; the byte stored is ignored and only the
        /// count matters.
        /// </summary>
        private Queue<byte> _needScrollToBottom = null;
        private Queue<byte> _needScrollToTop = null;

        /// <summary>
        /// Every prefab name ever queued for preloading, so each is requested once and its pool is
        /// cleared in Close.
        /// </summary>
        private List<string> _preloadList = null;
        /// <summary>
        /// Names still waiting for an async load, taken one at a time by CheckPreloadItems.
        /// </summary>
        private Queue<string> _preloadQueue = null;

        /// <summary>
        /// Last seen height of the anchor; Update compares it with the current height to spot a
        /// content resize.
        /// </summary>
        private float _contentHeight = 0;

        /// <summary>
        /// Set while one async preload is running, so no second load starts until its callback
        /// fires.
        /// </summary>
        private bool _isLoading = false;

        private bool disposedValue = false;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="anchor"></param>
        public UIListController(string assetName, Transform anchor)
        {
            _assetName = assetName;
            _anchor = anchor;
            _uicontrollerList = new List<UIControllerBase>();

            _needScrollToBottom = new Queue<byte>();
            _needScrollToTop = new Queue<byte>();

            _preloadList = new List<string>();
            _preloadQueue = new Queue<string>();

            _contentHeight = _anchor.GetComponent<RectTransform>().sizeDelta.y;
        }

        //IModule的List, 外部通过这个变量来交换UISController和IModule的绑定
        public virtual void SetModule(IList<LogicModuleBase> moduleList)
        { 
            _moduleList = moduleList;
            // Views are rebound here only when the counts already match; otherwise the next
            // SetValues resizes the view list and binds every view.
            if (_moduleList.Count == _uicontrollerList.Count)
            {
                for (int i = 0; i < _uicontrollerList.Count; i++)
                {
                    _uicontrollerList[i].SetModule(_moduleList[i]);
                }
            }
        }

        /// <summary>
        /// 创建UI控制器
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="anchor"></param>
        /// <returns></returns>
        public virtual UIControllerBase CreateItemUIController(string assetName, Transform anchor)
        {
            // Callers in SetValues check HasPooledObject first, so views are only ever made from
            // the object pool.
            BindingHolder holder = AssetManager.LoadGameObjectPooledSync(assetName).GetComponent<BindingHolder>();
            holder.transform.SetParent(anchor);
            holder.transform.localScale = Vector3.one;

            // A view handed out again by the pool gets a new controller: the old one was disposed with it.
            if (holder.UIController.Holder == null)
            {
                holder.UIController = null;
            }
            // Start and ReStart run for every view handed out, whether newly created or reused
            // from the pool.
            holder.UIController.Start();
            holder.UIController.ReStart();

            return holder.UIController;
        }

        /// <summary>
        /// 清除特定的UI
        /// </summary>
        /// <param name="itemCtrl"></param>
        public virtual void RemoveItemUI(UIControllerBase itemCtrl)
        {
            // Holder is cleared before Dispose so that, when the pool hands this view out again,
            // CreateItemUIController sees a controller without a holder and replaces it.
            AssetManager.DeleteAsset(itemCtrl.Holder.gameObject);
            itemCtrl.Holder = null;
            itemCtrl.Dispose();
        }

        /// <summary>
        /// Starts at most one async load. The loaded instance is not kept but passed straight to
        /// DeleteAsset, and SetValues makes the real view on a later frame once HasPooledObject
        /// reports the prefab. A null result puts the name back at the end of the queue so it is
        /// retried, and every callback calls this method again to move on to the next name. Empty
        /// names are dropped.
        /// </summary>
        private void CheckPreloadItems()
        {
            if (!_isLoading && _preloadQueue.Count > 0)
            {
                string assetName = _preloadQueue.Dequeue();
                if (!string.IsNullOrEmpty(assetName))
                {
                    _isLoading = true;
                    AssetManager.LoadGameObjectPooledAsync(assetName, (go) => 
                    {
                        if (go != null)
                        {
                            AssetManager.DeleteAsset(go);
                        }
                        else
                        {
                            _preloadQueue.Enqueue(assetName);
                        }
                        _isLoading = false;
                        CheckPreloadItems();
                    });
                }
            }
        }

        public virtual void Update()
        {
            if (_moduleList != null)
            {
                SetValues();
            }

            //在Update中依次的更细每一个ItemUI
            if (_contentHeight != _anchor.GetComponent<RectTransform>().sizeDelta.y)
            {
                // Scroll requests wait for a height change, so they run after the list's content
                // has grown or shrunk rather than on the frame they were asked for.
                _contentHeight = _anchor.GetComponent<RectTransform>().sizeDelta.y;

                //对于新追加的对话滚动到底
                if (_needScrollToBottom.Count > 0)
                {
                    // At most one bottom and one top request is served per height change, e.g. two
                    // NeedScrollToBottom calls need two resizes; if both queues hold a request,
                    // the top scroll runs last and wins.
                    _needScrollToBottom.Dequeue();
                    ScrollToBottom();
                }
                if (_needScrollToTop.Count > 0)
                {
                    _needScrollToTop.Dequeue();
                    ScrollToTop();
                }
            }
        }

        public virtual void SetValues()
        {
            // List增加或减少
            if (_moduleList.Count != _uicontrollerList.Count)
            {
                //如果传入的数据比现有的View数量大
                if (_moduleList.Count > _uicontrollerList.Count)
                {
                    // Existing indexes get their view swapped when the prefab differs. Past the
                    // end, a view is appended only while i equals the view count, so views grow
                    // without gaps. With 2 views and 5 modules all pooled, i = 2, 3 and 4 each
                    // append. If module 2's prefab isn't pooled it is queued for preload, and
                    // modules 3 and 4 wait as well, since i no longer matches the count.
                    for (int i = 0; i < _moduleList.Count; i++)
                    {
                        // An empty ItemAssetName falls back to the list's asset name; if that is
                        // empty too, no view is made for this module.
                        string assetName = string.IsNullOrEmpty(_moduleList[i].ItemAssetName) ? _assetName : _moduleList[i].ItemAssetName;
                        if (!string.IsNullOrEmpty(assetName))
                        {
                            if (i < _uicontrollerList.Count)
                            {
                                if (assetName != _uicontrollerList[i].PrefabName)
                                {
                                    // A swap needs the new prefab in the pool; until it is there,
                                    // the old view stays at this index and is bound to this
                                    // module.
                                    if (AssetManager.HasPooledObject(assetName))
                                    {
                                        RemoveItemUI(_uicontrollerList[i]);
                                        _uicontrollerList[i] = CreateItemUIController(assetName, _anchor);
                                        _uicontrollerList[i].SetModule(_moduleList[i]);
                                    }
                                    else if (!_preloadList.Contains(assetName))
                                    {
                                        _preloadList.Add(assetName);
                                        _preloadQueue.Enqueue(assetName);
                                        CheckPreloadItems();
                                    }
                                }
                            }
                            else if (AssetManager.HasPooledObject(assetName) && i == _uicontrollerList.Count)
                            {
                                // The new view is bound in the loop after the resize, not here.
                                _uicontrollerList.Add(CreateItemUIController(assetName, _anchor));
                            }
                            else if (!_preloadList.Contains(assetName))
                            {
                                _preloadList.Add(assetName);
                                _preloadQueue.Enqueue(assetName);
                                CheckPreloadItems();
                            }
                        }
                    }
                }

                //如果传入的数据比现有的View数量小
                if (_moduleList.Count < _uicontrollerList.Count)
                {
                    for (int i = 0; i < _moduleList.Count; i++)
                    {
                        string assetName = string.IsNullOrEmpty(_moduleList[i].ItemAssetName) ? _assetName : _moduleList[i].ItemAssetName;
                        if (!string.IsNullOrEmpty(assetName))
                        {
                            if (assetName != _uicontrollerList[i].PrefabName)
                            {
                                if (AssetManager.HasPooledObject(assetName))
                                {
                                    RemoveItemUI(_uicontrollerList[i]);
                                    _uicontrollerList[i] = CreateItemUIController(assetName, _anchor);
                                    _uicontrollerList[i].SetModule(_moduleList[i]);
                                }
                                else if (!_preloadList.Contains(assetName))
                                {
                                    _preloadList.Add(assetName);
                                    _preloadQueue.Enqueue(assetName);
                                    CheckPreloadItems();
                                }
                            }
                        }
                            
                    }

                    // deleteCnt is read once before the loop because each pass shrinks the list;
                    // with 5 views and 3 modules it is 2, removing the views at index 4 and then
                    // 3.
                    for (int i = 0, deleteCnt = (_uicontrollerList.Count - _moduleList.Count); i < deleteCnt; i++)
                    {
                        RemoveItemUI(_uicontrollerList[_uicontrollerList.Count-1]);
                        _uicontrollerList.RemoveAt(_uicontrollerList.Count - 1);
                    }
                }

                // Runs over views, not modules, because appends may have stopped early and left
                // fewer views than modules.
                for (int i = 0; i < _uicontrollerList.Count; i++)
                {
                    _uicontrollerList[i].SetModule(_moduleList[i]);
                }
            }
            else
            {
                // With equal counts, a view with a mismatched, unpooled prefab starts a preload
                // here. It is swapped on a later frame once the pool holds that prefab.
                for (int i = 0; i < _uicontrollerList.Count; i++)
                {
                    string assetName = string.IsNullOrEmpty(_moduleList[i].ItemAssetName) ? _assetName : _moduleList[i].ItemAssetName;
                    if (assetName != _uicontrollerList[i].PrefabName)
                    {
                        if (AssetManager.HasPooledObject(assetName))
                        {
                            RemoveItemUI(_uicontrollerList[i]);
                            _uicontrollerList[i] = CreateItemUIController(assetName, _anchor);
                            _uicontrollerList[i].SetModule(_moduleList[i]);
                        }
                        else if (!_preloadList.Contains(assetName))
                        {
                            _preloadList.Add(assetName);
                            _preloadQueue.Enqueue(assetName);
                            CheckPreloadItems();
                        }
                    }
                }
            }

            //对每个UIController进行内部更新, 更新数据绑定
            for (int i = 0; i < _uicontrollerList.Count; i++)
            {
                // Index is kept equal to the view's place in the list for new and swapped views.
                if (_uicontrollerList[i].Index != i)
                {
                    _uicontrollerList[i].Index = i;
                }
                _uicontrollerList[i].Update();
            }
        }

        //使用一个队列，在 Content 改变之后再滚动
        public void NeedScrollToBottom()
        {
            _needScrollToBottom.Enqueue(0);
        }

        public void NeedScrollToTop()
        {
            _needScrollToTop.Enqueue(0);
        }

        /// <summary>
        /// The ScrollRect is looked up two levels above the anchor; normalizedPosition (0, 0) is
        /// the bottom and (0, 1) the top.
        /// </summary>
        public void ScrollToBottom()
        {
            if (_anchor != null && _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>() !=null )
            {
                _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition = new Vector2(0, 0);
            }
        }

        public void ScrollToTop()
        {
            if (_anchor != null && _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>() != null)
            {
                _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition = new Vector2(0, 1);
            }
        }

        /// <summary>
        /// Moves by frame time times speed on each call, e.g. about 0.0167 at 60 frames per second
        /// with speed 1, so when called every frame it crosses the whole content in about a second.
        /// </summary>
        public void ScrollDown(float speed = 1)
        {
            if (_anchor != null && _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>() != null)
            {
                if (_anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition.y > 0)
                {
                    _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition -= new Vector2(0, Time.deltaTime * speed);
                }
            }
        }

        /// <summary>
        /// Mirror of ScrollDown, raising y toward 1 while it is below 1.
        /// </summary>
        public void ScrollUp(float speed = 1)
        {
            if (_anchor != null && _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>() != null)
            {
                if (_anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition.y < 1)
                {
                    _anchor.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition += new Vector2(0, Time.deltaTime * speed);
                }
            }
        }

        /// <summary>
        /// Everything is cleared only when at least one view exists; with no views, pending scrolls
        /// and preload records are kept. Views are disposed but _moduleList stays set, so a later
        /// Update would build them again.
        /// </summary>
        public virtual void Close()
        {
            if (_uicontrollerList.Count > 0)
            {
                foreach (var controller in _uicontrollerList)
                {
                    controller.Dispose();
                }

                for (int i = 0; i < _preloadList.Count; i++)
                {
                    // Pools are emptied only for prefabs that went through preloading, not for
                    // ones already pooled when first used.
                    AssetManager.ClearObjectPool(_preloadList[i]);
                }

                _uicontrollerList.Clear();
                _needScrollToBottom.Clear();
                _needScrollToTop.Clear();
                _preloadList.Clear();
                _preloadQueue.Clear();
            }
        }

        public UIControllerBase this[int num]
        {
            get
            {
                return _uicontrollerList[num];
            }
        }

        /// <summary>
        /// Counts views, which can trail the module count while preloads are pending.
        /// </summary>
        public int Count
        {
            get 
            {
                return _uicontrollerList.Count;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Only marks the object disposed; views and pools are released by Close, not here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                }
                disposedValue = true;
            }
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入上面的 Dispose(bool disposing) 中。
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
