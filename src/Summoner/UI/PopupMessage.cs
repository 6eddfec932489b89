/*
 * Owns one popup view for UIPopupFeature. The constructor takes an instance of the prefab from the
 * object pool, parents it to the given anchor at its origin with unit scale, and binds the module
 * to the view's controller. lifeTime is a countdown that UIPopupFeature.Update lowers each frame,
 * and End hands the view back to AssetManager.DeleteAsset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Summoner.UI
{
    public class PopupMessage
    {
        private LogicModuleBase _module;
        private float _lifeTime;
        private UIControllerBase _controller;
         
        public PopupMessage(string assetName, LogicModuleBase module, float lifeTime, RectTransform anchor)
        {
            _module = module;
            _lifeTime = lifeTime;

            _controller = CreateNotificationBan(assetName, anchor);
            _controller.SetModule(module);
        }


        private UIControllerBase CreateNotificationBan(string assetName, RectTransform anchor)
        {
            BindingHolder holder = AssetManager.LoadGameObjectPooledSync(assetName).GetComponent<BindingHolder>();
            holder.transform.SetParent(anchor);
            // SetParent keeps the world position, so local position and scale are reset to place
            // the view at the anchor's origin at its designed size.
            holder.transform.localPosition = Vector3.zero;
            holder.transform.GetComponent<RectTransform>().localScale = Vector3.one;
            // A view handed out again by the pool gets a new controller: the old one was disposed with it.
            if (holder.UIController.Holder == null)
            {
                holder.UIController = null;
            }

            return holder.UIController;
        }

        internal void End()
        {
            AssetManager.DeleteAsset(_controller.Holder.gameObject);
        }

        public float lifeTime
        {
            get
            {
                return _lifeTime;
            }
            set
            {
                _lifeTime = value;
            }
        }
    }
}
