/*
 * Lets a UI element inside a scroll view be both tapped and scrolled. It raises its own
 * PointerDown and PointerUp events and passes every drag and scroll event on to the ScrollRect
 * that Util.FindComponentInParent finds above it in Start. _isDrag is set by the drag callbacks
 * and cleared when the drag ends, and PointerUp is skipped while it is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Summoner
{
    public class Click : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        private bool _isDrag = false;
        public UnityEvent PointerDown;
        public UnityEvent PointerUp;

        private ScrollRect _targetScrollRect;

        void Start()
        {
            _targetScrollRect = Util.FindComponentInParent<ScrollRect>(transform);
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (PointerDown != null)
                PointerDown.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (PointerUp != null && !_isDrag)
                PointerUp.Invoke();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _isDrag = true;
            _targetScrollRect.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_isDrag)
            {
                _isDrag = true;
            }

            _targetScrollRect.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDrag = false;

            _targetScrollRect.OnEndDrag(eventData);
        }

        public void OnScroll(PointerEventData eventData)
        {
            // Each scroll step is cut to a third before the ScrollRect sees it, e.g. a wheel delta
            // of (0, 3) arrives as (0, 1).
            eventData.scrollDelta = eventData.scrollDelta / 3;
            _targetScrollRect.OnScroll(eventData);
        }
    }
}
