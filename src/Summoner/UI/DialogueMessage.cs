/*
 * Shows one dialogue view from the pool under a given anchor and binds a DialogueModuleBase to its
 * controller. The constructor only stores the asset name, module, anchor and callback. Show loads
 * the view, and when the module's isModel is set it first places a stretched backdrop under the
 * same anchor. Hide zeroes the module's timeTill, returns the backdrop and closes the controller,
 * and Dispose returns any backdrop still held and disposes the controller. Show must run before
 * Hide or Dispose, because _controller is assigned only there.
 */
using System;
using UnityEngine;
namespace Summoner.UI
{
    public class DialogueMessage : IDisposable
    {
        private DialogueModuleBase _module;
        private UIControllerBase _controller;
        public Action<object> onCallback = null;
        private string _assetName = "";
        private RectTransform _anchor = null;
        private GameObject _modelPanel = null;
        /// <summary>
        /// Nothing is loaded here, so a message can be built ahead of time and shown later.
        /// </summary>
        public DialogueMessage(string assetName, DialogueModuleBase module, RectTransform anchor, Action<object> callback)
        {
            this._assetName = assetName;
            this._anchor = anchor;
            this.onCallback = callback;
            this._module = module;
        }
        public void Show()
        {
            // The backdrop is parented first and the dialogue view after it, so the view is the
            // later sibling and UGUI draws it on top.
            if (_module.isModel)
            {
                CreateModelPanelBG(_anchor);
            }
            _controller = CreateDialogueUI(_assetName, _anchor);
            _controller.SetModule(_module);
        }
        /// <summary>
        /// Anchors at 0 and 1 with zero offsets make the backdrop cover the anchor's rect exactly,
        /// at any anchor size.
        /// </summary>
        private void CreateModelPanelBG(RectTransform anchor)
        {
            _modelPanel = AssetManager.LoadGameObjectPooledSync("ModelPanelBG");
            var rect = _modelPanel.GetComponent<RectTransform>();
            rect.sizeDelta = anchor.sizeDelta;
            rect.SetParent(anchor);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            // SetParent keeps the world transform by default, which can leave a non-unit local
            // scale under a scaled canvas, so the scale is reset.
            rect.localScale = Vector3.one;
        }
        private UIControllerBase CreateDialogueUI(string assetName, RectTransform anchor)
        {
            BindingHolder holder = AssetManager.LoadGameObjectPooledSync(assetName).GetComponent<BindingHolder>();
            holder.transform.SetParent(anchor);
            holder.transform.localPosition = Vector3.zero;
            holder.GetComponent<RectTransform>().localScale = Vector3.one;
            // A view handed out again by the pool gets a new controller: the old one was disposed with it.
            if (holder.UIController.Holder == null)
            {
                holder.UIController = null;
            }
            return holder.UIController;
        }
        public void Hide()
        {

            // timeTill is zeroed on every Hide, whether or not a backdrop exists.
            _module.timeTill = 0;
            if (_module.isModel)
            {
                // Clearing _modelPanel after returning it means a later Hide or Dispose does not
                // return the same pooled object again.
                if (_modelPanel != null)
                {
                    AssetManager.DeleteAsset(_modelPanel);
                    _modelPanel = null;
                }
            }
            _controller.Close();
        }
        public DialogueModuleBase Module
        {
            get
            {
                return _module;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Disposing the controller also runs its Close, and a backdrop Hide has not returned is
        /// returned here, so calling Hide first is not required for cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_modelPanel != null)
                    {
                        AssetManager.DeleteAsset(_modelPanel);
                        _modelPanel = null;
                    }
                    _controller.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
