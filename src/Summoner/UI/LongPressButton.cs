/*
 * Turns pointer down and up on a UI object into click, long-press, release and repeat UnityEvents,
 * timed in Update from the moment the pointer went down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Summoner.UI {
    public class LongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
        [Tooltip("How long must pointer be down on this object to trigger a long press")]
        public float durationThreshold = 1f;

        [Tooltip("How long to repeat invok time")]
        public float interval = 0.1f;

        /// <summary>
        /// In repeat mode, onRepeated fires while the pointer is held and a release raises nothing.
        /// Otherwise a release raises onClick before onLongPress has fired and onRelease after it.
        /// </summary>
        public bool repeat = false;

        public UnityEngine.Events.UnityEvent
            onClick = new UnityEngine.Events.UnityEvent();

        public UnityEngine.Events.UnityEvent
            onLongPress = new UnityEngine.Events.UnityEvent();

        public UnityEngine.Events.UnityEvent
            onRelease = new UnityEngine.Events.UnityEvent();

        public UnityEngine.Events.UnityEvent
            onRepeated = new UnityEngine.Events.UnityEvent();


        private bool _isPointerDown = false;
        private bool _longPressTriggered = false;
        private float _timePressStarted;


        private void Update() {
            if (_isPointerDown) {
                if (!repeat) {
                    // Example: with a threshold of 1, holding for 1.2 s raises onLongPress once,
                    // in the first frame past 1 s; the flag stops it from firing again.
                    if (_longPressTriggered == false && Time.time - _timePressStarted > this.durationThreshold) {
                        _longPressTriggered = true;
                        onLongPress.Invoke();
                    }
                } else {
                    // Resetting the start time restarts the interval, so with 0.1 the event fires
                    // roughly every 0.1 s, and never more than once a frame.
                    if (Time.time - _timePressStarted > this.interval) {
                        onRepeated.Invoke();
                        _timePressStarted = Time.time;
                    }
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            _timePressStarted = Time.time;
            this._isPointerDown = true;
            this._longPressTriggered = false;
        }

        public void OnPointerUp(PointerEventData eventData) {
            this._isPointerDown = false;

            if (!repeat) {
                if (!_longPressTriggered) {
                    this.onClick.Invoke();
                } else {
                    this.onRelease.Invoke();
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData) {
            // Leaving the object stops long-press and repeat timing without raising any event.
            this._isPointerDown = false;
        }
    }
}
