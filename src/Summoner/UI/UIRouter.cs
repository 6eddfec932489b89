/*
 * Navigates between panels as a stack whose top is the current panel. InitPanel stores the parent
 * transform and pushes the default panel. Forward hides the top and pushes, OverLay pushes and
 * leaves the top visible, and Replace disposes the top and pushes. Backward and BackTo dispose
 * from the top and reactivate the panel they reach with ReStart, and Reset and ResetTo dispose
 * everything and rebuild from the default panel. Panels are loaded synchronously through
 * AssetManager and their controllers cast to UIPanelControllerBase. Each new UIRouter replaces the
 * static Instance, which UIPopupFeature reads for CanvasRect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Summoner.UI
{

    /// <summary>
    /// 界面之间的路由
    /// 对不同的界面之间进行跳转, 可以参考微信小程序的UI管理, 参考栈结构
    /// </summary>
    public class UIRouter : System.IDisposable
    {
        /// <summary>
        /// Asset name of the panel that InitPanel and Reset start from; ResetTo and a non-empty
        /// InitPanel argument overwrite it.
        /// </summary>
        private string _defaultPanel = "Login";
        /// <summary>
        /// Parent of every panel, set by InitPanel and also returned as CanvasRect.
        /// </summary>
        private Transform _anchor = null;

        //栈管理Stack
        private Stack<UIPanelControllerBase> _currentUIStack = new Stack<UIPanelControllerBase>();
        // 队列管理折叠界面
        private Queue<UIPanelControllerBase> _dialogueQueue = new Queue<UIPanelControllerBase>();

        private bool disposedValue = false;

        public UIRouter()
        {
            // Each new router becomes the shared instance, replacing any earlier one.
            _instance = this;
        }

        public void InitPanel(Transform parent, LogicModuleBase module = null, string defaultPanel = "")
        {
            _anchor = parent;

            // An empty argument keeps the current default, and an empty default pushes nothing.
            if (!string.IsNullOrEmpty(defaultPanel))
            {
                _defaultPanel = defaultPanel;
            }

            if (!string.IsNullOrEmpty(_defaultPanel))
            {
                CreateUIPanelController(_defaultPanel, parent, module);
            }
        }

        /// <summary>
        /// 创建UI控制器
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public UIControllerBase CreateUIController(string assetName, Transform parent)
        {
            // The controller is returned without being pushed onto the stack or given an Anchor.
            BindingHolder holder = AssetManager.LoadGameObjectSync(assetName).GetComponent<BindingHolder>();
            return holder.UIController;
        }

        /// <summary>
        /// 创建面板
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="parent"></param>
        /// <param name="module"></param>
        public void CreateUIPanelController(string assetName, Transform parent, LogicModuleBase module = null)
        {
            BindingHolder holder = AssetManager.LoadGameObjectSync(assetName).GetComponent<BindingHolder>();
            UIPanelControllerBase uiController = (UIPanelControllerBase)holder.UIController;
            if (uiController != null)
            {
                // Anchor is stored so Rollback can later parent the view under it.
                uiController.Anchor = parent;
                if (module != null)
                {
                    uiController.SetModule(module);
                }
                _currentUIStack.Push(uiController);
            }
        }

        /// <summary>
        /// 隐藏当前画面，进入新画面并记录入栈。
        /// </summary>
        /// <param name="assetName"></param>
        [UIFunction("Forward")]
        public void Forward(string assetName)
        {
            //隐藏当前UI
            CurrentUI.Holder.gameObject.SetActive(false);

            // The previous panel is only hidden, not disposed, so Backward can show it again; a
            // panel must already be on the stack.
            BindingHolder holder = AssetManager.LoadGameObjectSync(assetName).GetComponent<BindingHolder>();
            UIPanelControllerBase uiController = (UIPanelControllerBase)holder.UIController;
            uiController.Anchor = _anchor;

            if (uiController != null)
            {
                _currentUIStack.Push(uiController);
            }
        }

        /// <summary>
        /// 替换当前画面，并记录入栈。
        /// </summary>
        /// <param name="assetName"></param>
        [UIFunction("Replace")]
        public void Replace(string assetName)
        {
            //Destroy 当前栈顶ui
            _currentUIStack.Pop().Dispose();

            // Because the old top was disposed, Backward skips it: [Login, Shop] with
            // Replace("Bag") becomes [Login, Bag], and Backward then returns to Login.
            BindingHolder holder = AssetManager.LoadGameObjectSync(assetName).GetComponent<BindingHolder>();
            UIPanelControllerBase uiController = (UIPanelControllerBase)holder.UIController;
            uiController.Anchor = _anchor;

            if (uiController != null)
            {
                _currentUIStack.Push(uiController);
            }
        }


        [UIFunction("OverLay")]
        public void OverLay(string assetName)
        {
            // Unlike Forward, this leaves the current panel active, so the new panel shows on top
            // of it.
            BindingHolder holder = AssetManager.LoadGameObjectSync(assetName).GetComponent<BindingHolder>();
            UIPanelControllerBase uiController = (UIPanelControllerBase)holder.UIController;
            uiController.Anchor = _anchor;
            if (uiController != null)
            {
                _currentUIStack.Push(uiController);
            }
        }

        /// <summary>
        /// 返回上个画面。
        /// </summary>
        [UIFunction("Backward")]
        public void Backward(TransitionType transType = TransitionType.None)
        {
            // The bottom panel is never popped; with only one panel on the stack, a warning is
            // logged instead.
            if (_currentUIStack.Count == 1)
            {
                Debug.LogWarning("There are no panel to rollback !");
            }
            else
            {
                //Destroy 当前栈顶ui
                _currentUIStack.Pop().Dispose();

                //启用当前栈顶ui
                _currentUIStack.Peek().Holder.gameObject.SetActive(true);
                // ReStart runs whether the panel was hidden by Forward or left visible by OverLay.
                _currentUIStack.Peek().ReStart();
            }
        }

        /// <summary>
        /// 跳转至某个画面（删除中间所有界面）
        /// </summary>
        /// <param name="assetName"></param>
        [UIFunction("BackTo")]
        public void BackTo(string assetName)
        {
            bool isContain = false;

            // The whole stack is searched first, so nothing is disposed when the name isn't on it.
            foreach (var item in _currentUIStack.ToArray())
            {
                if (item.PrefabName.Equals(assetName))
                {
                    isContain = true;
                    break;
                }
            }

            if (isContain)
            {
                // Pops down to the topmost panel with that prefab name: [Login, Shop, Bag] with
                // BackTo("Shop") disposes Bag and reactivates Shop.
                while (_currentUIStack.Count > 0)
                {
                    if (_currentUIStack.Peek().PrefabName.Equals(assetName))
                    {
                        _currentUIStack.Peek().Holder.gameObject.SetActive(true);
                        _currentUIStack.Peek().ReStart();
                        break;
                    }
                    else
                    {
                        _currentUIStack.Pop().Dispose();
                    }
                }
            }
            else
            {
                Debug.LogWarning(string.Format("There is no panel {0} to roll back", assetName));
            }
        }

        /// <summary>
        /// 清空UI（销毁）
        /// </summary>
        private void Clear()
        {
            while (_currentUIStack.Count > 0)
            {
                _currentUIStack.Pop().Dispose();
            }
            _currentUIStack.Clear();
        }

        [UIFunction("Reset")]
        public void Reset()
        {
            // Depends on _anchor from InitPanel; the new default panel gets ReStart here because
            // CreateUIPanelController does not call it.
            Clear();
            CreateUIPanelController(_defaultPanel, _anchor);
            _currentUIStack.Peek().ReStart();
        }

        [UIFunction("ResetTo")]
        public void ResetTo(string assetName)
        {
            // An empty name changes nothing; otherwise it also becomes the default for later Reset
            // calls.
            if (!string.IsNullOrEmpty(assetName))
            {
                _defaultPanel = assetName;
                Clear();
                CreateUIPanelController(_defaultPanel, _anchor);
                _currentUIStack.Peek().ReStart();
            }
        }

        [UIFunction("Popup")]
        public void Popup(string assetName)
        {

        }

        /// <summary>
        /// 结束UI栈
        /// </summary>
        public void End()
        {
            // Disposes every panel from top to bottom, the same as Clear.
            while (_currentUIStack.Count > 0)
            {
                _currentUIStack.Pop().Dispose();
            }

            _currentUIStack.Clear();
        }

        public UIPanelControllerBase CurrentUI
        {
            get
            {
                UIPanelControllerBase result;

                // Returns null on an empty stack rather than throwing.
                if (_currentUIStack.Count > 0)
                {
                    result = _currentUIStack.Peek();
                }
                else
                {
                    result = null;
                }
                return result; 
            }
        }

        private static UIRouter _instance = null;
        public static UIRouter Instance
        {
            get 
            {
                // Made on first use if no router was constructed yet.
                if (_instance == null)
                {
                    _instance = new UIRouter();
                }
                return _instance;
            }
        }

        public RectTransform CanvasRect
        {
            get 
            {
                // The as cast gives null when _anchor is unset or is not a RectTransform.
                return _anchor as RectTransform;
            }
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            // End runs only on the first Dispose; later calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    End();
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
