/*
 * Collects input from one pointer source (touch on mobile platforms, mouse elsewhere) and, when
 * the device has both a gyroscope and an accelerometer, from a gyro source. It re-raises every
 * source event as its own event, so game code subscribes in one place. Awake subscribes the
 * private On* forwarders to the chosen sources and then calls their OnInit. Update polls the same
 * sources each frame, so all events fire synchronously from inside Update. OnApplicationQuit
 * removes the same subscriptions and calls OnExit, and because all three methods repeat the same
 * platform tests, the source wired in Awake is the one polled and later released.
 */
using UnityEngine;

namespace Summoner {
    [AddComponentMenu("Summoner/Simple Input Manager")]
    public class MTGManager : MonoBehaviour {
        /// <summary>
        /// Cached by Instance and cleared in OnApplicationQuit; Awake does not set it, so it is
        /// filled only on the first access to Instance.
        /// </summary>
        private static MTGManager _instance;

        /// <summary>
        /// All three sources are created with the component, but only the pointer source chosen by
        /// Application.isMobilePlatform is wired and polled.
        /// </summary>
        private MouseInput _mouseInput = new MouseInput();
        private TouchInput _touchInput = new TouchInput();
        private GyroInput _gyroInput = new GyroInput();

        /// <summary>
        /// Reads and writes Unity's gyro switch directly, whether or not the gyro source was wired
        /// in Awake; on a device without both sensors, turning it on still produces no rotation
        /// events here.
        /// </summary>
        public bool GyroEnabled {
            get { return Input.gyro.enabled; }
            set { Input.gyro.enabled = value; }
        }

        public MouseInput mouseInput => _mouseInput;

        public TouchInput touchInput => _touchInput;

        public GyroInput gyroInput => _gyroInput;

        /// <summary>
        /// Uses the component already in the scene, or creates a GameObject named MTGManager
        /// carrying one when none exists; the result stays cached until OnApplicationQuit clears
        /// it. Adding the component runs its Awake at once, so a manager created here is wired
        /// before it is returned.
        /// </summary>
        public static MTGManager Instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<MTGManager>();
                }

                if (_instance == null) {
                    _instance = new GameObject("MTGManager").AddComponent<MTGManager>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Each event has the same signature as the source event it forwards, so subscribers get
        /// identical callbacks whether touch or mouse input drives them.
        /// </summary>
        public event System.Action BackButtonEvent;

        public event System.Action HomeButtonEvent;

        public event System.Action<Vector2> TouchCancelEvent;

        public event System.Action<Vector2> TouchDownEvent;

        public event System.Action<Vector2> TouchFlickDeltaEvent;

        public event System.Action<Vector2> TouchFlickEvent;

        /// <summary>
        /// The second argument is forwarded unchanged; from the touch source it is the seconds
        /// since the main finger went down, not a frame delta.
        /// </summary>
        public event System.Action<Vector2, float> TouchMoveAndTimeDeltaEvent;

        public event System.Action<Vector2> TouchMoveDeltaEvent;

        public event System.Action<Vector2> TouchMoveEvent;

        /// <summary>
        /// From the touch source this is the change in distance between the two fingers since the
        /// previous frame: positive when they spread, negative when they close.
        /// </summary>
        public event System.Action<float> TouchPinchEvent;

        public event System.Action<Vector2> TouchTapEvent;

        public event System.Action<Vector2> TouchUpEvent;

        public event System.Action<Vector2> DoubleTouchEvent;

        public event System.Action<Quaternion> RotationEvent;

        public event System.Action<Vector3> PitchYawRollEvent;

        public event System.Action<Vector3> UserAccEvent;

        /// <summary>
        /// Each On* forwarder raises the matching event only when it has subscribers; with none,
        /// the source event is dropped.
        /// </summary>
        private void OnTouchCancel(Vector2 pos) {
            if (TouchCancelEvent != null) {
                TouchCancelEvent(pos);
            }
        }

        private void OnTouchDown(Vector2 pos) {
            if (TouchDownEvent != null) {
                TouchDownEvent(pos);
            }
        }

        private void OnTouchFlickDelta(Vector2 delta) {
            if (TouchFlickDeltaEvent != null) {
                TouchFlickDeltaEvent(delta);
            }
        }

        private void OnTouchFlick(Vector2 pos) {
            if (TouchFlickEvent != null) {
                TouchFlickEvent(pos);
            }
        }

        private void OnTouchMoveAndTimeDelta(Vector2 pos, float delta) {
            if (TouchMoveAndTimeDeltaEvent != null) {
                TouchMoveAndTimeDeltaEvent(pos, delta);
            }
        }

        private void OnTouchMoveDelta(Vector2 pos) {
            if (TouchMoveDeltaEvent != null) {
                TouchMoveDeltaEvent(pos);
            }
        }

        private void OnTouchMove(Vector2 pos) {
            if (TouchMoveEvent != null) {
                TouchMoveEvent(pos);
            }
        }

        private void OnTouchPinch(float delta) {
            if (TouchPinchEvent != null) {
                TouchPinchEvent(delta);
            }
        }

        private void OnTouchTap(Vector2 pos) {
            if (TouchTapEvent != null) {
                TouchTapEvent(pos);
            }
        }

        private void OnTouchUp(Vector2 pos) {
            if (TouchUpEvent != null) {
                TouchUpEvent(pos);
            }
        }

        private void OnDoubleTouch(Vector2 pos) {
            if (DoubleTouchEvent != null) {
                DoubleTouchEvent(pos);
            }
        }

        private void OnBackButton() {
            if (BackButtonEvent != null) {
                BackButtonEvent();
            }
        }

        private void OnHomeButton() {
            if (HomeButtonEvent != null) {
                HomeButtonEvent();
            }
        }

        private void OnRotation(Quaternion qua) {
            if (RotationEvent != null) {
                RotationEvent(qua);
            }
        }

        private void OnPitchYawRoll(Vector3 pyr) {
            if (PitchYawRollEvent != null) {
                PitchYawRollEvent(pyr);
            }
        }

        private void OnUserAcc(Vector3 dir) {
            if (UserAccEvent != null) {
                UserAccEvent(dir);
            }
        }

        /// <summary>
        /// Renames the object so that its name matches the one Instance gives a manager it creates.
        /// </summary>
        private void Awake() {
            if (gameObject.name != "MTGManager") {
                gameObject.name = "MTGManager";
            }

            // The same thirteen forwarders are attached to whichever pointer source is chosen, and
            // that source's OnInit runs only after all of them are attached.
            if (Application.isMobilePlatform) {
                // それぞれのInputに対してのイベントを登録します。
                _touchInput.TouchCancelEvent += OnTouchCancel;
                _touchInput.TouchDownEvent += OnTouchDown;
                _touchInput.TouchFlickDeltaEvent += OnTouchFlickDelta;
                _touchInput.TouchFlickEvent += OnTouchFlick;
                _touchInput.TouchMoveAndTimeDeltaEvent += OnTouchMoveAndTimeDelta;
                _touchInput.TouchMoveDeltaEvent += OnTouchMoveDelta;
                _touchInput.TouchMoveEvent += OnTouchMove;
                _touchInput.TouchPinchEvent += OnTouchPinch;
                _touchInput.TouchTapEvent += OnTouchTap;
                _touchInput.TouchUpEvent += OnTouchUp;
                _touchInput.DoubleTouch += OnDoubleTouch;
                _touchInput.BackButtonEvent += OnBackButton;
                _touchInput.HomeButtonEvent += OnHomeButton;
                // Allocates the touch source's per-finger arrays, which must exist before the
                // first Update polls the source.
                _touchInput.OnInit();
            } else {
                _mouseInput.TouchCancelEvent += OnTouchCancel;
                _mouseInput.TouchDownEvent += OnTouchDown;
                _mouseInput.TouchFlickDeltaEvent += OnTouchFlickDelta;
                _mouseInput.TouchFlickEvent += OnTouchFlick;
                _mouseInput.TouchMoveAndTimeDeltaEvent += OnTouchMoveAndTimeDelta;
                _mouseInput.TouchMoveDeltaEvent += OnTouchMoveDelta;
                _mouseInput.TouchMoveEvent += OnTouchMove;
                _mouseInput.TouchPinchEvent += OnTouchPinch;
                _mouseInput.TouchTapEvent += OnTouchTap;
                _mouseInput.TouchUpEvent += OnTouchUp;
                _mouseInput.DoubleTouch += OnDoubleTouch;
                _mouseInput.BackButtonEvent += OnBackButton;
                _mouseInput.HomeButtonEvent += OnHomeButton;
                _mouseInput.OnInit();
            }

            // The gyro source is wired only when both sensors are present; the same test guards
            // its unsubscription, so on such devices it is never initialised or released.
            if (SystemInfo.supportsGyroscope && SystemInfo.supportsAccelerometer) {
                // それぞれのInputに対してのイベントを登録します。
                _gyroInput.RotationEvent += OnRotation;
                _gyroInput.PitchYawRollEvent += OnPitchYawRoll;
                _gyroInput.UserAccEvent += OnUserAcc;
                _gyroInput.OnInit();
            }
        }

        /// <summary>
        /// Undoes what Awake did under the same tests, then clears the cached instance so that a
        /// later Instance access searches the scene or creates a manager again.
        /// </summary>
        private void OnApplicationQuit() {
            if (Application.isMobilePlatform) {
                // それぞれのInputに対してのイベント登録を解除します。
                _touchInput.TouchCancelEvent -= OnTouchCancel;
                _touchInput.TouchDownEvent -= OnTouchDown;
                _touchInput.TouchFlickDeltaEvent -= OnTouchFlickDelta;
                _touchInput.TouchFlickEvent -= OnTouchFlick;
                _touchInput.TouchMoveAndTimeDeltaEvent -= OnTouchMoveAndTimeDelta;
                _touchInput.TouchMoveDeltaEvent -= OnTouchMoveDelta;
                _touchInput.TouchMoveEvent -= OnTouchMove;
                _touchInput.TouchPinchEvent -= OnTouchPinch;
                _touchInput.TouchTapEvent -= OnTouchTap;
                _touchInput.TouchUpEvent -= OnTouchUp;
                _touchInput.DoubleTouch -= OnDoubleTouch;
                _touchInput.BackButtonEvent -= OnBackButton;
                _touchInput.HomeButtonEvent -= OnHomeButton;
                _touchInput.OnExit();
            } else {
                _mouseInput.TouchCancelEvent -= OnTouchCancel;
                _mouseInput.TouchDownEvent -= OnTouchDown;
                _mouseInput.TouchFlickDeltaEvent -= OnTouchFlickDelta;
                _mouseInput.TouchFlickEvent -= OnTouchFlick;
                _mouseInput.TouchMoveAndTimeDeltaEvent -= OnTouchMoveAndTimeDelta;
                _mouseInput.TouchMoveDeltaEvent -= OnTouchMoveDelta;
                _mouseInput.TouchMoveEvent -= OnTouchMove;
                _mouseInput.TouchPinchEvent -= OnTouchPinch;
                _mouseInput.TouchTapEvent -= OnTouchTap;
                _mouseInput.TouchUpEvent -= OnTouchUp;
                _mouseInput.DoubleTouch -= OnDoubleTouch;
                _mouseInput.BackButtonEvent -= OnBackButton;
                _mouseInput.HomeButtonEvent -= OnHomeButton;
                _mouseInput.OnExit();
            }

            if (SystemInfo.supportsGyroscope && SystemInfo.supportsAccelerometer) {
                // それぞれのInputに対してのイベント登録を解除します。
                _gyroInput.RotationEvent -= OnRotation;
                _gyroInput.PitchYawRollEvent -= OnPitchYawRoll;
                _gyroInput.UserAccEvent -= OnUserAcc;
                _gyroInput.OnExit();
            }

            _instance = null;
        }

        /// <summary>
        /// The pointer source is polled before the gyro, so within one frame pointer events are
        /// raised before gyro events.
        /// </summary>
        private void Update() {
            if (Application.isMobilePlatform) {
                _touchInput.OnUpdate();
            } else {
                _mouseInput.OnUpdate();
            }

            // The gyro source is polled under the same test that wired it in Awake.
            if (SystemInfo.supportsGyroscope && SystemInfo.supportsAccelerometer) {
                _gyroInput.OnUpdate();
            }
        }
    }
}
