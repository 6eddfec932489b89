/*
 * Turns pointer presses and drags on a UI element, or optionally the keyboard axes, into an
 * on-screen joystick whose handle follows the drag up to a fixed radius, with callbacks for press,
 * move, release and long press. Pointer events and CheckKeyboard both feed DoMoveController, which
 * places the handle relative to its resting position and fills the shared JoystickData. They also
 * feed DoStopController, which schedules the return to rest. Update drives that timed return and
 * the long-press timer each frame. Start caches the resting positions and canvas scale that the
 * other members read, so they rely on it having run.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Summoner.UI
{
    /// <summary>
    /// 摇杆脚本
    /// </summary>
    public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        /// <summary>
        /// 按下时候事件
        /// </summary>
        public System.Action onTouchDown;
        /// <summary>
        /// 摇杆移动事件
        /// </summary>
        public System.Action<JoystickData> onTouchMove;
        /// <summary>
        /// 抬起时候事件
        /// </summary>
        public System.Action onTouchUp;
        /// <summary>
        /// 开始长按事件
        /// </summary>
        public System.Action onStartLongPress;
        /// <summary>
        /// 长按事件
        /// </summary>
        public System.Action<float> onLongPress;
        /// <summary>
        /// 背景
        /// </summary>
        public RectTransform background;
        /// <summary>
        /// 摇杆
        /// </summary>
        public RectTransform controller;
        /// <summary>
        /// 控制半径
        /// </summary>
        public float controlRadius = 200;
        /// <summary>
        /// 归中时间
        /// </summary>
        public float resetTime = 0.1f;
        /// <summary>
        /// 按下时是否将摇杆移动到按下位置
        /// </summary>
        public bool resetTouchPosition = true;
        /// <summary>
        /// 响应点击和长按事件
        /// </summary>
        public bool responseClick = false;
        /// <summary>
        /// 使用键盘
        /// </summary>
        public bool useKeyboard = false;
        /// <summary>
        /// 数值
        /// </summary>
        public JoystickData data = new JoystickData();

        /// <summary>
        /// Screen-pixel position of the last press; OnDrag measures drags from it.
        /// </summary>
        private Vector3 _touchOrigin;
        /// <summary>
        /// Canvas scale factor, used to turn screen pixels into canvas units so drag distances
        /// compare with controlRadius.
        /// </summary>
        private float _scaleFactor;
        private RectTransform _self;
        private Vector3 _selfDefaultPosition;
        private Vector3 _ctrlDefaultLocalPos;
        /// <summary>
        /// Per-second velocities for the timed return to rest, set in DoStopController so each
        /// offset closes in resetTime seconds.
        /// </summary>
        private Vector3 selfReplaceSpd;
        private Vector3 ctrlReplaceSpd;
        private bool _isStarted = false;
        private bool _isDragged = false;
        private bool _isReset = false;
        private bool _isPressed = false;
        private bool _isLongpress = false;
        private bool _isCooldown = false;
        /// <summary>
        /// Seconds a press must be held before long-press callbacks start; _timeTill counts up
        /// toward it.
        /// </summary>
        private float _longPressTime = 0.3f;
        private float _timeTill = 0;
        /// <summary>
        /// Normalized direction of the last onTouchMove call, so an unchanged direction is not
        /// reported twice; zero after release.
        /// </summary>
        private Vector3 _lastDirection = Vector3.zero;

        /// <summary>
        /// 摇杆开关
        /// </summary>
        public bool enabled_ = true;
        /// <summary>
        /// 摇杆显示开关
        /// </summary>
        public bool visible_ = true;

        void Start()
        {
            // _self must be assigned before the Enabled setter below, because that setter calls
            // Reset, which moves _self.
            _self = background;
            _selfDefaultPosition = _self.position;
            Canvas parentCanvas = controller.GetComponentInParent<Canvas>();
            _scaleFactor = parentCanvas.scaleFactor;
            _ctrlDefaultLocalPos = controller.transform.localPosition;
            // Going through the setters applies the inspector values: Enabled snaps the joystick
            // to rest and Visible toggles both Images.
            Enabled = enabled_;
            Visible = visible_;
            _isStarted = true;
        }

        public void OnDisable()
        {
            // Reset is skipped until Start has cached the positions it restores.
            if (_isStarted)
            {
                Reset();
            }
        }

        float replaceCount = 0;
        private void Update()
        {
            if (!enabled_)
            {
                return;
            }

            // While pressed, _timeTill grows by frame time until it reaches _longPressTime. After
            // that, onStartLongPress fires once per press unless in cooldown, and onLongPress
            // fires every frame with that frame's duration.
            if (responseClick)
            {
                if (_isPressed)
                {
                    if (_timeTill < _longPressTime)
                    {
                        _timeTill += Time.deltaTime;
                    }
                    else
                    {
                        if (!_isLongpress && !IsCooldown)
                        {
                            _isLongpress = true;
                            if (onStartLongPress != null)
                            {
                                onStartLongPress();
                            }
                        }

                        if (onLongPress != null)
                        {
                            onLongPress(Time.deltaTime);
                        }
                    }
                }
            }

            // Moves both parts toward rest at the velocities from DoStopController; once resetTime
            // has passed they are set exactly to rest, removing any overshoot from the last frame
            // step.
            if (_isReset)
            {
                replaceCount += Time.deltaTime;
                if (replaceCount < resetTime)
                {
                    _self.position += selfReplaceSpd * Time.deltaTime;
                    controller.transform.localPosition += ctrlReplaceSpd * Time.deltaTime;
                }else
                {
                    _self.position = _selfDefaultPosition;
                    controller.transform.localPosition = _ctrlDefaultLocalPos;
                }
            }
            // Keyboard input is polled only while no pointer press is active, so a touch takes
            // priority.
            if (useKeyboard && !_touchdown)
            {
                CheckKeyboard();
            }
        }

        bool _keydown = false;
        bool _touchdown = false;

        void CheckKeyboard()
        {
            // _keydown makes the first frame with a nonzero axis send onTouchDown and the first
            // frame back at zero send the release, mirroring pointer down and up.
            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
            {
                if (!_keydown)
                {
                    //按下事件
                    _keydown = true;
                    if (onTouchDown != null)
                    {
                        onTouchDown();
                    }
                }
                //移动事件
                float x = Input.GetAxis("Horizontal");
                float y = Input.GetAxis("Vertical");
                Vector3 dirVec = new Vector2(x, y);
                // Keyboard input always uses the full radius, so power is 1 and only the direction
                // of the axes counts.
                DoMoveController(dirVec, controlRadius);
            }
            else
            {
                if (_keydown)
                {
                    _keydown = false;
                    //抬起事件
                    DoStopController();
                }
            }
        }

        void DoMoveController(Vector3 direction, float distance)
        {
            // Mathf.Atan2 gives radians in -π..π; the handle is placed at that angle and the given
            // distance from its resting local position.
            float angle = Mathf.Atan2(direction.y, direction.x);
            if (controller != null)
            {
                float dx = Mathf.Cos(angle) * distance;
                float dy = Mathf.Sin(angle) * distance;
                Vector3 localPos = _ctrlDefaultLocalPos;
                localPos.x += dx;
                localPos.y += dy;
                controller.transform.localPosition = localPos;
            }
            if (onTouchMove != null)
            {
                // The data fields are refreshed on every call, even when the event below is not
                // raised.
                data.power = distance / controlRadius;
                data.radians = angle;
                data.angle = angle * Mathf.Rad2Deg;
                data.angle360 = data.angle < 0 ? 360 + data.angle : data.angle;
                // The normalized direction is scaled by 1000 and truncated: input (1, 1)
                // normalizes to about (0.7071, 0.7071) and is stored as (707, 707, 0).
                data.direction = new Vector3(((int)(direction.normalized.x * 1000)), ((int)(direction.normalized.y * 1000)), 0);
                // onTouchMove is raised only for a new direction with power above 0.5. It also
                // needs the remainder of angle360 in 15-degree steps to be 0 or above 10. At 42
                // degrees ind15 is 2 and left is 12, so it fires; at 37 degrees left is 7, so it
                // does not.
                if (_lastDirection != direction.normalized && data.power > 0.5f)
                {
                    int ind15 = (int)data.angle360 / 15;
                    float left = data.angle360 - ind15 * 15;
                    if (left == 0 || (left > 10 && left < 20))
                    {
                        _lastDirection = direction.normalized;
                        onTouchMove(data);
                    }
                }
            }
        }

        void DoStopController()
        {
            _isDragged = false;
            _lastDirection = Vector3.zero;
            // With a positive resetTime the return is animated, with velocity equal to offset
            // divided by time: a 100-unit offset with resetTime 0.1 moves at 1000 units per
            // second. Otherwise the joystick snaps back.
            if (resetTime > 0)
            {
                _isReset = true;
                replaceCount = 0;
                selfReplaceSpd = (_selfDefaultPosition - _self.position) / resetTime;
                ctrlReplaceSpd = (_ctrlDefaultLocalPos - controller.transform.localPosition) / resetTime;
            }else
            {
                ReplaceImmediate();
            }
            // Clearing the press state ends the long-press loop in Update and restarts its timer
            // for the next press.
            if (responseClick)
            {
                _isPressed = false;
                _isLongpress = false;
                _timeTill = 0;
            }
            // Clearing _touchdown lets Update poll the keyboard again.
            if (_touchdown)
            {
                _touchdown = false;
            }
            if (onTouchUp != null)
            {
                onTouchUp();
            }
        }
        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Unlike DoStopController, this cancels any animated return, snaps straight to rest
            // and raises no callbacks.
            _isDragged = false;
            _isReset = false;
            ReplaceImmediate();
        }

        /// <summary>
        /// 立即复位
        /// </summary>
        public void ReplaceImmediate()
        {
            _self.position = _selfDefaultPosition;
            controller.transform.localPosition = _ctrlDefaultLocalPos;
        }

        public bool Enabled
        {
            get
            {
                return enabled_;
            }
            set
            {
                enabled_ = value;
                Reset();
            }
        }

        public bool Visible
        {
            get
            {
                return visible_;
            }
            set
            {
                visible_ = value;
                // Shows or hides the joystick by toggling the Image component on both the
                // background and the controller.
                _self.GetComponent<UnityEngine.UI.Image>().enabled = visible_;
                controller.GetComponent<UnityEngine.UI.Image>().enabled = visible_;
            }
        }


        /// <summary>
        /// While true, presses and drags are ignored and a held press raises no onStartLongPress.
        /// </summary>
        public bool IsCooldown
        {
            get
            {
                return _isCooldown;
            }
            set
            {
                _isCooldown = value;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // While in cooldown or switched off, presses and drags are ignored, but release still
            // fires onTouchUp.
            if (IsCooldown || !enabled_)
            {
                return;
            }
            Vector3 pos = eventData.position;
            // Clearing _isReset stops any return animation still running from the previous
            // release.
            _isReset = false;
            _touchOrigin = pos;
            if (resetTouchPosition)
            {
                // The background jumps to the press point, so the drag is visibly centred where
                // the pointer landed.
                _self.position = _touchOrigin;
            }

            if (responseClick)
            {
                if (!_isPressed)
                {
                    _isPressed = true;
                }
            }

            if (!_touchdown)
            {
                _touchdown = true;
            }

            if (onTouchDown != null)
            {
                onTouchDown();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (IsCooldown || !enabled_)
            {
                return;
            }

            // Both points are divided by the canvas scale so the distance is in canvas units, the
            // same units as controlRadius.
            Vector3 origin = _touchOrigin / _scaleFactor;
            Vector3 position = eventData.position / _scaleFactor;
            float distance = Vector3.Distance(position, origin);
            if (distance < 0.01f)
            {
                //为0不处理
                return;
            }
            _isDragged = true;
            Vector3 dirVec = position - origin;
            // Clamping keeps the handle inside the circle and power at most 1: a drag of 300 units
            // with radius 200 is reported as power 1.
            if (distance > controlRadius)
            {
                distance = controlRadius;
            }
            DoMoveController(dirVec, distance);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            DoStopController();
        }
    }

    /// <summary>
    /// Holds the values DoMoveController writes: angle in radians and in degrees as Atan2 gives it,
    /// angle360 in 0 to 360, power as distance over controlRadius, and direction scaled by 1000.
    /// One instance is reused for every onTouchMove call.
    /// </summary>
    public class JoystickData
    {
        public float radians;
        public float angle;
        public float angle360;
        public float power;
        public Vector3 direction;
    }
}
