/*
 * Batches layout refreshes for responsive UI: enabling the component or resizing its RectTransform
 * only sets a flag, and the next Update calls the subclass's Refresh once, so several changes in
 * one frame cost a single refresh.
 */
using UnityEngine;

namespace SRF.UI
{
    [RequireComponent(typeof (RectTransform))]
    [ExecuteInEditMode]
    public abstract class ResponsiveBase : SRMonoBehaviour
    {
        bool _queueRefresh;

        /// <summary>
        /// Get the cached RectTransform.
        /// </summary>
        protected RectTransform RectTransform
        {
            get { return (RectTransform) CachedTransform; }
        }

        protected void OnEnable()
        {
            _queueRefresh = true;
        }

        protected void OnRectTransformDimensionsChange()
        {
            _queueRefresh = true;
        }

        protected void Update()
        {
            if (_queueRefresh)
            {
                Refresh();
                _queueRefresh = false;
            }
        }

        /// <summary>
        /// Refresh the layout
        /// </summary>
        protected abstract void Refresh();

        /// <summary>
        /// Editor context-menu entry that runs Refresh immediately, without waiting for the flag.
        /// </summary>
        [ContextMenu("Refresh")]
        void DoRefresh()
        {
            Refresh();
        }
    }
}
