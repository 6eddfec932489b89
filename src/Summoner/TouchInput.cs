/*
 * Turns Unity touch data for fingers 0 and 1 into gesture events: down, move with three kinds of
 * delta, pinch, tap, double tap, flick, up and cancel. It also raises Back and Home key events
 * when no finger is down on a non-iPhone mobile platform. OnInit must run before OnUpdate, because
 * OnInit allocates the per-finger position arrays that OnUpdate indexes. OnUpdate is polled once a
 * frame and walks the current touches. It records where each tracked finger began and was last
 * seen, and keeps mainFingerId and subFingerId, which decide whether a move counts as a drag or as
 * a pinch.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Summoner {
    public class TouchInput : IInput {
        /// <summary>
        /// A flick needs at least this speed, in pixels per second, on either axis, and a release
        /// within flickCheckTime seconds of finger 0 going down. A release within tapRadiusPixel of
        /// the down point is a tap and is never tested as a flick.
        /// </summary>
        public float flickCheckSpeed = 50.0f;
        public float flickCheckTime = 0.3f;
        public float tapRadiusPixel = 40.0f;
        /// <summary>
        /// When true, touches over a UI object are skipped in every phase, release included; both
        /// finger ids are still reset once no finger is down.
        /// </summary>
        public bool ignoreUI = false;

        /// <summary>
        /// Indexed by fingerId; only slots 0 and 1 are ever written, because higher ids are
        /// skipped.
        /// </summary>
        private Vector2[] downPos;
        private float downTime;
        private Vector2[] lastPos;
        /// <summary>
        /// Time of the last Back or Home event; both keys share it, so either key blocks the other
        /// for 0.2 seconds.
        /// </summary>
        private float lastTime;
        /// <summary>
        /// Holds 0 while finger 0 is down and -1 otherwise; subFingerId holds 1 while finger 1 is
        /// down. A pinch needs both.
        /// </summary>
        private int mainFingerId = -1;
        private int subFingerId = -1;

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
            downPos = new Vector2[5];
            lastPos = new Vector2[5];
            downTime = 0;
            mainFingerId = -1;
            subFingerId = -1;
        }

        /// <summary>
        /// Resets the ids and the down time but keeps the arrays, so OnUpdate can still index them
        /// after OnExit.
        /// </summary>
        public void OnExit() {
            downTime = 0;
            mainFingerId = -1;
            subFingerId = -1;
        }

        public void OnUpdate() {
            int touchCount = Input.touchCount;

            if (touchCount == 0) // 何も触れていない状態
            {
                mainFingerId = -1;
                subFingerId = -1;

                //--AndroidのBackボタンが押された時
                if (Application.isMobilePlatform && Application.platform != RuntimePlatform.IPhonePlayer) {
                    if (Input.GetKey(KeyCode.Escape)) {
                        // Input.GetKey stays true while the key is held, so this gate turns a held
                        // key into repeated events at least 0.2 seconds apart.
                        if (lastTime + 0.2f < Time.time) {
                            lastTime = Time.time;

                            if (BackButtonEvent != null) {
                                BackButtonEvent();
                            }
                        }
                    }
                }

                if (Application.isMobilePlatform && Application.platform != RuntimePlatform.IPhonePlayer) {
                    if (Input.GetKey(KeyCode.Home)) {
                        if (lastTime + 0.2f < Time.time) {
                            lastTime = Time.time;

                            if (HomeButtonEvent != null) {
                                HomeButtonEvent();
                            }
                        }
                    }
                }
            } else {
                // One pinch a frame, however many of the two fingers moved.
                bool pinched = false;
                for (int i = 0; i < touchCount; ++i) {
                    Touch touch = Input.GetTouch(i);
                    int finger = touch.fingerId;

                    //--かつ、２本指までの制限
                    if (2 <= finger) {
                        // Only fingers 0 and 1 are tracked, which also keeps the indexes inside
                        // the five-slot arrays.
                        continue;
                    }

                    //-- UI上をタッチしてるかチェックする
                    if (ignoreUI) {
                        if (EventSystem.current.IsPointerOverGameObject(finger)) {
                            continue;
                        }
                    }

                    //-- 指が触れたとき
                    if (touch.phase == TouchPhase.Began) {
                        //--それぞれの座標を保持しておく

                        downPos[finger] = touch.position;
                        lastPos[finger] = touch.position;

                        //--aIndexはその指を見分けるために保存しておく
                        if (finger == 0) {
                            // Only finger 0 records the down time and raises TouchDown; finger 1
                            // just becomes the sub finger.
                            mainFingerId = finger;
                        } else {
                            subFingerId = finger;
                        }

                        if (finger == 0) {
                            downTime = Time.time;

                            if (TouchDownEvent != null) {
                                TouchDownEvent(touch.position);
                            }
                        }
                    }

                    //-- 指が動いたとき
                    else if (touch.phase == TouchPhase.Moved) {
                        //-- 指が2本触れていて、2本目が動いていたら
                        //-- ピンチイノパアクションの判定
                        if ((mainFingerId >= 0) && (subFingerId >= 0)) {
                            // Pinch handling replaces drag handling while both fingers are
                            // tracked, so no move events fire; lastPos still follows the finger,
                            // so a drag after the pinch starts from where the finger is.
                            lastPos[finger] = touch.position;
                            if (pinched) {
                                continue;
                            }
                            pinched = true;
                            // Finds both tracked fingers among the touches and compares their
                            // distance now with their distance one frame earlier, rebuilt by
                            // subtracting deltaPosition. Example: main at (0,0) with delta (-10,0)
                            // and sub at (100,0) with delta (10,0) give 100 now and 80 before, so
                            // the event gets +20.
                            Vector2 pos1 = Vector2.zero;
                            Vector2 pos2 = Vector2.zero;

                            Vector2 delta1 = Vector2.zero;
                            Vector2 delta2 = Vector2.zero;

                            int fcount = 0;

                            for (int j = 0; j < touchCount; j++) {
                                Touch t = Input.GetTouch(j);

                                if (mainFingerId == t.fingerId) {
                                    pos1 = t.position;
                                    delta1 = t.deltaPosition;

                                    fcount++;
                                } else if (subFingerId == t.fingerId) {
                                    pos2 = t.position;
                                    delta2 = t.deltaPosition;

                                    fcount++;
                                }
                            }

                            // The event needs both tracked fingers among this frame's touches;
                            // otherwise nothing is raised.
                            if (fcount == 2) //同時で無ければ。。
                            {
                                float distance = Vector2.Distance(pos1, pos2);
                                float lastDistance = Vector2.Distance(pos1 - delta1, pos2 - delta2);
                                float deltaDistance = distance - lastDistance;

                                if (TouchPinchEvent != null) {
                                    TouchPinchEvent(deltaDistance);
                                }
                            }
                        } else {
                            //-- 指が触れているIndexが１番の時は
                            //-- ドラッグアクションの判定
                            if (finger == 0) {
                                // Drags come only from finger 0 while it is tracked. The delta
                                // event measures from lastPos, so it gives movement since this
                                // finger was last seen moving; the time event passes Unity's frame
                                // deltaPosition together with the seconds since finger 0 went
                                // down.
                                if (mainFingerId >= 0) {
                                    if (TouchMoveEvent != null) {
                                        TouchMoveEvent(touch.position);
                                    }

                                    if (TouchMoveDeltaEvent != null) {
                                        var pos = touch.position - lastPos[finger];
                                        TouchMoveDeltaEvent(pos);
                                    }

                                    if (TouchMoveAndTimeDeltaEvent != null) {
                                        var time = Time.time - downTime;
                                        TouchMoveAndTimeDeltaEvent(touch.deltaPosition, time);
                                    }
                                }
                            }

                            //--最後のポジションを保存しておく
                            lastPos[finger] = touch.position;
                        }
                    }

                    //-- 指が離れたとき
                    else if (touch.phase == TouchPhase.Ended) {
                        //--指が触れているIndexが１番の時
                        if (finger == 0) {
                            // Lifting finger 0 clears both ids, so a finger 1 that is still down
                            // can no longer pinch.
                            mainFingerId = -1;
                            subFingerId = -1;
                        } else {
                            subFingerId = -1;
                        }

                        //--指が触れているIndexが1番の場合は
                        //--タップとフリックの判定

                        if (finger == 0) {
                            // A release within tapRadiusPixel of the down point is a tap, or a
                            // double tap when Unity counts it as the second tap; otherwise it may
                            // be a flick.
                            if (Vector2.Distance(downPos[finger], touch.position) <= tapRadiusPixel) {
                                if (touch.tapCount == 2) {
                                    if (DoubleTouch != null) {
                                        DoubleTouch(touch.position);
                                    }
                                } else if (TouchTapEvent != null) {
                                    TouchTapEvent(touch.position);
                                }
                            } else //--タッチダウンしてからの時間がflickCheckTime以下だったらフリック判定
                            {
                                // Example: a release 120 px right of the down point, 0.2 s after
                                // down, gives a speed of (600, 0), which is above 50; TouchFlick
                                // then gets (600, 0) and TouchFlickDelta gets (120, 0).
                                if (Time.time - downTime <= flickCheckTime) {
                                    //--フリックした距離
                                    Vector2 distance = touch.position - downPos[finger];

                                    //--フリックした時間(Pinchどうしとかで指を話す時間がずれた時に困るので、ここで計算する)
                                    float elapsed = Time.time - downTime;

                                    float speedX = distance.x / elapsed;
                                    float speedY = distance.y / elapsed;

                                    Vector2 speed = new Vector2(distance.x / elapsed, distance.y / elapsed);

                                    if (Mathf.Abs(speedX) >= flickCheckSpeed || Mathf.Abs(speedY) >= flickCheckSpeed) {
                                        if (TouchFlickEvent != null) {
                                            TouchFlickEvent(speed);
                                        }

                                        if (TouchFlickDeltaEvent != null) {
                                            TouchFlickDeltaEvent(distance);
                                        }
                                    }
                                }
                            }

                            // TouchUp follows the tap or flick check whatever the gesture; finger
                            // 1 raises no up event.
                            if (TouchUpEvent != null) {
                                TouchUpEvent(touch.position);
                            }
                        }
                    }

                    //-- キャンセルが呼ばれたとき
                    else if (touch.phase == TouchPhase.Canceled) {
                        // Cancel resets the ids like a release but runs no tap or flick test, and
                        // only finger 0 raises TouchCancel.
                        if (finger == 0) {
                            mainFingerId = -1;
                            subFingerId = -1;
                        } else {
                            subFingerId = -1;
                        }

                        //--指が触れているIndexが1番の場合はキャンセルイベント
                        if (finger == 0) {
                            if (TouchCancelEvent != null) {
                                TouchCancelEvent(touch.position);
                            }
                        }
                    }
                }
            }
        }
    }
}
