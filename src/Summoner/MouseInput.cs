using UnityEngine;

namespace Summoner {
    /// <summary>
    /// The desktop source of TouchInput's events, from the left mouse button: down, move and up,
    /// a tap (or, for a second tap close by in time and place, a double touch) when the button comes
    /// up within the tap radius, a flick when it comes up fast and far, and a cancel when it comes up
    /// off the screen. The wheel is the pinch; Escape and Home are the back and home buttons.
    /// </summary>
    public class MouseInput : IInput {
        public float flickCheckSpeed = 50.0f;
        public float flickCheckTime = 0.3f;
        public float tapRadiusPixel = 40.0f;
        public float doubleTapTime = 0.3f;
        /// <summary>
        /// Pixels of pinch per wheel notch.
        /// </summary>
        public float wheelPinchPixel = 10.0f;

        private bool pressed;
        private Vector2 downPos;
        private float downTime;
        private Vector2 lastPos;
        private float lastTime;
        private float lastTapTime;
        private Vector2 lastTapPos;

        public event System.Action<Vector2> TouchCancelEvent;

        public event System.Action<Vector2> TouchDownEvent;

        public event System.Action<Vector2> TouchFlickDeltaEvent;

        public event System.Action<Vector2> TouchFlickEvent;

        public event System.Action<Vector2, float> TouchMoveAndTimeDeltaEvent;

        public event System.Action<Vector2> TouchMoveDeltaEvent;

        public event System.Action<Vector2> TouchMoveEvent;

        public event System.Action<float> TouchPinchEvent;

        public event System.Action<Vector2> TouchTapEvent;

        public event System.Action<Vector2> TouchUpEvent;

        public event System.Action<Vector2> DoubleTouch;

        public event System.Action BackButtonEvent;

        public event System.Action HomeButtonEvent;

        public void OnInit() {
            pressed = false;
            downTime = 0;
            lastTapTime = float.NegativeInfinity;
        }

        public void OnExit() {
            pressed = false;
            downTime = 0;
        }

        public void OnUpdate() {
            Vector2 pos = Input.mousePosition;

            if (Input.GetMouseButtonDown(0)) {
                pressed = true;
                downPos = pos;
                lastPos = pos;
                downTime = Time.time;
                if (TouchDownEvent != null) {
                    TouchDownEvent(pos);
                }
            } else if (pressed && pos != lastPos) {
                // Moves while the button is held drag; the delta is from the last position seen.
                if (TouchMoveEvent != null) {
                    TouchMoveEvent(pos);
                }
                if (TouchMoveDeltaEvent != null) {
                    TouchMoveDeltaEvent(pos - lastPos);
                }
                if (TouchMoveAndTimeDeltaEvent != null) {
                    TouchMoveAndTimeDeltaEvent(pos - lastPos, Time.time - downTime);
                }
                lastPos = pos;
            }

            if (pressed && Input.GetMouseButtonUp(0)) {
                pressed = false;
                if (pos.x < 0 || pos.y < 0 || pos.x > Screen.width || pos.y > Screen.height) {
                    if (TouchCancelEvent != null) {
                        TouchCancelEvent(pos);
                    }
                    return;
                }
                if (Vector2.Distance(downPos, pos) <= tapRadiusPixel) {
                    if (Time.time - lastTapTime <= doubleTapTime && Vector2.Distance(lastTapPos, pos) <= tapRadiusPixel) {
                        lastTapTime = float.NegativeInfinity;
                        if (DoubleTouch != null) {
                            DoubleTouch(pos);
                        }
                    } else {
                        lastTapTime = Time.time;
                        lastTapPos = pos;
                        if (TouchTapEvent != null) {
                            TouchTapEvent(pos);
                        }
                    }
                } else if (Time.time - downTime <= flickCheckTime) {
                    Vector2 distance = pos - downPos;
                    float elapsed = Mathf.Max(Time.time - downTime, Time.deltaTime);
                    Vector2 speed = distance / elapsed;
                    if (Mathf.Abs(speed.x) >= flickCheckSpeed || Mathf.Abs(speed.y) >= flickCheckSpeed) {
                        if (TouchFlickEvent != null) {
                            TouchFlickEvent(speed);
                        }
                        if (TouchFlickDeltaEvent != null) {
                            TouchFlickDeltaEvent(distance);
                        }
                    }
                }
                if (TouchUpEvent != null) {
                    TouchUpEvent(pos);
                }
            }

            float wheel = Input.mouseScrollDelta.y;
            if (wheel != 0 && TouchPinchEvent != null) {
                TouchPinchEvent(wheel * wheelPinchPixel);
            }

            // A held key fires at most once per 0.2 s, as TouchInput's back and home buttons do.
            if (Input.GetKey(KeyCode.Escape) && lastTime + 0.2f < Time.time) {
                lastTime = Time.time;
                if (BackButtonEvent != null) {
                    BackButtonEvent();
                }
            }
            if (Input.GetKey(KeyCode.Home) && lastTime + 0.2f < Time.time) {
                lastTime = Time.time;
                if (HomeButtonEvent != null) {
                    HomeButtonEvent();
                }
            }
        }
    }
}
