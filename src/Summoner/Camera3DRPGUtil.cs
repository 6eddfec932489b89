/*
 * Moves a camera to frame a target from a distance, pitch and yaw, switching among Free, Follow,
 * Shake and Focus modes through an FsmLitFactory wired up in InitFsm. Each frame Update clamps
 * distance and pitch, moves or lerps the camera toward TargetPos, applies any shake, then ticks
 * the state machine. Follow recomputes TargetPos from the target's renderer bounds; Focus also
 * fits the distance to the target and, once the camera arrives, raises onFocused. Free and Follow
 * add MTGManager input handlers on entering and remove them on exiting. Start records the defaults
 * Reset restores and builds the state machine.
 */
using System;
using UnityEngine;

namespace Summoner {
    public class Camera3DRPGUtil : MonoBehaviour {
        /// <summary>
        /// 聚焦完成时触发
        /// </summary>
        public event Action onFocused;

        /// <summary>
        /// 最近视野距离
        /// </summary>
        public float MinValue = 2.0f;

        /// <summary>
        /// 最远观察距离
        /// </summary>
        public float MaxValue = 30.0f;

        /// <summary>
        /// Distance kept from the target; Zoom and Focus change it, AdjustCamera clamps it to
        /// MinValue..MaxValue each frame, and GetTargetPos uses it no lower than MinValue.
        /// </summary>
        [SerializeField]
        private float _curValue = 10.0f;

        /// <summary>
        /// 移动速度
        /// </summary>
        public float MoveSpeed = 5.0f;

        /// <summary>
        /// 视角速度
        /// </summary>
        public float RotateSpeed = 5.0f;

        /// <summary>
        /// 摇晃速度
        /// </summary>
        public float ShakeSpeed = 3.0f;

        /// <summary>
        /// 摇晃曲线 <br />
        /// 横轴为时间(秒) 纵轴为强度(米)
        /// </summary>
        public AnimationCurve ShakeCurve;

        [SerializeField]
        public float XAngle = 30;
        /// <summary>
        /// Yaw in degrees that AdjustCamera turns the camera toward; Rotate keeps it within
        /// -180..180.
        /// </summary>
        private float _YAngle = 0;

        /// <summary>
        /// The distance and angles Start found, which Reset returns to.
        /// </summary>
        private float _defaultDist;
        private float _defaultXangle;
        private float _defaultYangle;

        /// <summary>
        /// Shake progress from 0 to 1, advancing ShakeSpeed per second, and the current random
        /// offset range read from ShakeCurve.
        /// </summary>
        private float _ShakeStep = 0;
        private float _ShakeIntensity = 0;

        /// <summary>
        /// Gates UpdateShake; Shake sets it together with the pose in _OriginPos and _OriginRot,
        /// around which every shaken frame is placed.
        /// </summary>
        private bool _LaunchShake = false;
        private Vector3 _OriginPos;
        private Quaternion _OriginRot;

        [SerializeField]
        private Transform _Target = null;

        public bool Smooth = true;

        public Camera Curcam;

        public Vector3 TargetPos;

        private GameObject _defaultTarget = null;

        //用于切换模式的状态机
        private FsmLitFactory<CameraMode> _fsm = null;
        //---------------------------------------启动项---------------------------------------
        public void Start()
        {
            // The distance and angles it starts with are what Reset returns to.
            _defaultDist = CurValue;
            _defaultXangle = XAngle;
            _defaultYangle = _YAngle;
            //如果shakeCurve没有值 则创建一个默认曲线
            if (ShakeCurve == null)
            {
                this.ShakeCurve = new AnimationCurve();
                ShakeCurve.AddKey(0, 0);
                ShakeCurve.AddKey(0.5f, 0.3f);
                ShakeCurve.AddKey(1, 0);
            }
            //如果没有主摄像机 则使用main摄像机
            if (Curcam == null)
            {
                // The camera is filled in before the target because the Target setter reads its
                // field of view and aspect.
                Curcam = Camera.main;
            }

            //如果没有目标 则让目标设置为原点
            if (Target == null)
            {
                // A placeholder at the origin so Target is never null after Start; OnDestroy
                // removes it, and leaves a caller's own target alone.
                _defaultTarget = new GameObject("Default Target");
                Target = _defaultTarget.transform;
            }
            // Built last, since its first Focus step needs both the camera and a target.
            InitFsm();
        }
        /// <summary>
        /// 初始化有限状态机
        /// </summary>
        private void InitFsm()
        {
            _fsm = new FsmLitFactory<CameraMode>();

            _fsm[CameraMode.Free].onEnterAction = OnEnterFree;
            _fsm[CameraMode.Free].onExitAction = OnExitFree;
            _fsm[CameraMode.Follow].onEnterAction = OnEnterFollow;
            _fsm[CameraMode.Follow].onUpdateAction = OnUpdateFollow;
            _fsm[CameraMode.Follow].onExitAction = OnExitFollow;
            _fsm[CameraMode.Shake].onUpdateAction = OnUpdateShake;
            _fsm[CameraMode.Focus].onUpdateAction = OnUpdateFocus;

            //初始化进入跟踪模式
            _fsm.Start(CameraMode.Follow);

            // Follow is started first so Focus, entered right after, has it as the state to go
            // back to.
            if (this.Target != null)
            {
                this.FocusTarget();
            }
        }
        //---------------------------------------------------------------------------------
        //FSM的一组方法
        //---------------------------------------------------------------------------------
        #region Methods For State FSM
        /// <summary>
        /// 获取或设置跟随目标
        /// </summary>
        public Transform Target
        {
            get { return _Target; }
            set
            {
                _Target = value;
                // Null only clears the field; otherwise MinValue is raised, never lowered, to the
                // distance at which the object's bounding sphere fits the view, and TargetPos
                // jumps to a framing position at once.
                if (value != null)
                {
                    //如果最小视距小于对象的长 则重设最小视距
                    if (MinValue < GetMinDistance(CameraMethod.CalculateBounds(value.gameObject)))
                    {
                        MinValue = GetMinDistance(CameraMethod.CalculateBounds(value.gameObject));
                    }
                    //设置相机位置为目标位置
                    TargetPos = GetTargetPos(CameraMethod.CalculateBounds(value.gameObject));
                }
            }
        }
        //--------------------------自由视角3DRPG模式--------------------------
        private void OnEnterFree()
        {
            // Free mode pans with drag deltas; each exit removes exactly what its enter added, so
            // repeated mode switches do not stack handlers.
            MTGManager.Instance.TouchMoveDeltaEvent += Move;
            //如果是移动平台则使用双指缩放 pc则使用滚轮缩放
            if (Application.isMobilePlatform == false)
            {
                MTGManager.Instance.TouchPinchEvent += Zoom;
            }
        }
        private void OnExitFree()
        {
            MTGManager.Instance.TouchMoveDeltaEvent -= Move;
            //如果是移动平台则使用双指缩放 否则使用滑轮
            if (Application.isMobilePlatform == false)
            {
                MTGManager.Instance.TouchPinchEvent -= Zoom;
            }
        }
        //--------------------------跟随3DRPG模式--------------------------
        private void OnEnterFollow()
        {
            //如果是移动平台则使用双指缩放 pc则使用滚轮缩放
            if (Application.isMobilePlatform == false)
            {
                // In Follow, drags rotate instead of pan; on mobile platforms Follow subscribes no
                // input at all.
                MTGManager.Instance.TouchPinchEvent += Zoom;
                MTGManager.Instance.TouchMoveDeltaEvent += Rotate;
            }
        }
        private void OnUpdateFollow()
        {
            if (_Target != null)
            {
                TargetPos = GetTargetPos(CameraMethod.CalculateBounds(_Target.gameObject));//更新TargetPos
            }
        }
        private void OnExitFollow()
        {
            //如果是移动平台则使用双指缩放 否则使用滑轮
            if (Application.isMobilePlatform == false)
            {
                MTGManager.Instance.TouchPinchEvent -= Zoom;
                MTGManager.Instance.TouchMoveDeltaEvent -= Rotate;
            }
        }
        //--------------------------摄像头震动模式--------------------------
        private void OnUpdateShake()
        {
            UpdateShake();
        }
        private void OnUpdateFocus()
        {
            // Focus re-measures the target every frame and sets _isFocusing, so the arrival check
            // below always runs; Target must not be null here.
            Focus(CameraMethod.CalculateBounds(Target.gameObject));
            if (_isFocusing)
            {
                // Arrival means within 0.01 units; with Smooth, the Lerp closes a fixed share of
                // the gap per frame, e.g. 5 × 1/60 ≈ 8%, so it takes several frames.
                if (Vector3.Distance(Curcam.transform.position, this.TargetPos) < 0.01f)
                {
                    _isFocusing = false;
                    if (onFocused != null)
                    {
                        onFocused();
                    }
                    ULogger.Log("Focused~");
                    _fsm.ReturnToLastState(); // 返回到上一个状态
                }
            }
        }
        #endregion

        //------------------------------------------------------------------------------
        //调整相机状态
        //------------------------------------------------------------------------------
        /// <summary>
        /// 将相机调整到正确显示的状态
        /// </summary>
        private void AdjustCamera()
        {


            //当前的澜头值是否小于最小值 是则等于最小值 否则等于最大值
            CurValue = Mathf.Clamp(CurValue, MinValue, MaxValue);

            //限制XAngle最大值
            XAngle = Mathf.Clamp(XAngle, 0f, 90f);
            //移动方式根据模式而定 平滑或不平滑
            if (Smooth) //正在跟随 将相机的位置慢慢逼近目标位置
            {
                //真正让相机运动的方法
                Curcam.transform.position = Vector3.Lerp(Curcam.transform.position, TargetPos, MoveSpeed * Time.deltaTime);
                // Pitch is XAngle, yaw _YAngle, with no roll; XAngle was clamped to 0..90 above,
                // so the camera never looks above level.
                Curcam.transform.rotation = Quaternion.Lerp(Curcam.transform.rotation, Quaternion.Euler(XAngle, this._YAngle, 0), RotateSpeed * Time.deltaTime);
            }
            else
            {
                Curcam.transform.position = TargetPos;//更新相机位置为目标位置
                Curcam.transform.rotation = Quaternion.Euler(XAngle, this._YAngle, 0);
            }
        }
        //------------------------------------------------------------------------------
        //摄像头移动
        //------------------------------------------------------------------------------
        /// <summary>
        /// 移动摄像头
        /// </summary>
        private void Move(Vector2 dir)
        {
            // Deltas are cut to a tenth and subtracted on the ground plane, screen y mapping to
            // world z; a drag of (20, 10) moves TargetPos by (-2, 0, -1).
            TargetPos = TargetPos - new Vector3(dir.x, 0, dir.y) / 10;
        }


        /// <summary>
        /// 获取最小移动距离
        /// </summary>
        private float GetMinDistance(Bounds value)
        {
            // Half the box diagonal is the radius of a sphere around it; horizontal FOV comes from
            // the vertical one and aspect, the narrower is used, and distance is radius / sin(half
            // angle). E.g. a 2×2×2 box (radius 1.73) at 60° and 16:9 gives 1.73 / 0.5 ≈ 3.46.
            float _objSize = value.size.magnitude / 2;
            float _cameraView = 2.0f * Mathf.Atan(Mathf.Tan(Curcam.fieldOfView * Mathf.Deg2Rad / 2.0f) * Curcam.aspect) * Mathf.Rad2Deg;
            float _fov = Mathf.Min(Curcam.fieldOfView, _cameraView);
            float _distance = _objSize / Mathf.Sin(_fov * Mathf.Deg2Rad / 2.0f);
            return _distance;
        }
        /// <summary>
        /// 允许观察的最大值
        /// </summary>
        private float GetMaxDistance(Bounds value)
        {
            // Same angle logic as GetMinDistance, but fed the box's smallest full side instead of
            // its half diagonal.
            float _objSize = Mathf.Min(value.size.x, value.size.y, value.size.z);
            float _cameraView = 2.0f * Mathf.Atan(Mathf.Tan(Curcam.fieldOfView * Mathf.Deg2Rad / 2.0f) * Curcam.aspect) * Mathf.Rad2Deg;
            float _fov = Mathf.Min(Curcam.fieldOfView, _cameraView);
            float _distance = _objSize / Mathf.Sin(_fov * Mathf.Deg2Rad / 2.0f);
            return _distance;
        }
        //------------------------------------------------------------------------------
        //基本方法
        //------------------------------------------------------------------------------
        #region Default Method
        /// <summary>
        /// 角度规约
        /// </summary>
        private float WrapAngle(float a)
        {
            // 将角度转换为-180 ~ 180度.
            while (a < -180)
                a += 360;
            // Loops handle any number of turns; e.g. 190 becomes -170 and 730 becomes 10.
            while (a > 180)
                a -= 360;
            return a;
        }
        /// <summary>
        /// 恢复相机视野到默认
        /// </summary>
        public void Reset()
        {
            // 隔断摇晃
            _LaunchShake = false;
            // Only stored values are restored; the camera moves back over later frames through
            // AdjustCamera, and CurValue raises onDistanceChanged if it differs.
            _ShakeStep = 0;
            // 并复原参数
            CurValue = _defaultDist;
            XAngle = _defaultXangle;
            _YAngle = _defaultYangle;
        }

        /// <summary>
        /// 旋转相机
        /// </summary>
        private void Rotate(Vector2 dir)
        {
            // Screen y pitches and screen x yaws at a tenth of the delta; a drag of (0, 50) lowers
            // XAngle from 30 to 25, and AdjustCamera later clamps it to 0..90.
            this.XAngle -= dir.y / 10;
            this._YAngle += dir.x / 10;

            XAngle = WrapAngle(XAngle);
            _YAngle = WrapAngle(_YAngle);
        }

        #endregion
        /// <summary>
        /// 启动摇晃
        /// </summary>
        public void Shake()
        {
            //获取当前摄像机位置和视距
            _OriginPos = this.Curcam.transform.position;
            // This pose is the fixed centre of the shake; moves made by AdjustCamera are
            // overwritten each shaken frame, since UpdateShake runs after it in Update.
            _OriginRot = this.Curcam.transform.rotation;
            _LaunchShake = true;
        }
        /// <summary>
        /// 当前视距,当大于最小值而小于最大值时有效
        /// </summary>
        public float CurValue
        {
            get { return _curValue; }
            set
            {
                // Only a real change raises onDistanceChanged; no clamping happens here,
                // AdjustCamera does that.
                if (_curValue != value)
                {
                    _curValue = value; //修改视距值
                    if (onDistanceChanged != null)
                    {
                        onDistanceChanged(value);
                    }
                }
            }
        }

        public event Action<float> onDistanceChanged = null;

        private bool _isFocusing = false;
        /// <summary>
        /// 相机运动到目标点
        /// </summary>
        public void FocusTarget()
        {
            // Follow updates stop while Focus is active, until it reaches its target.
            _fsm.ChangeState(CameraMode.Focus);
        }
        /// <summary>
        /// 计算摇晃
        /// </summary>
        private void CalculateShake()
        {
            // Each axis gets a random offset within ±0.2 × intensity, at most ±0.1 since intensity
            // is capped at 0.5; the four quaternion components are jittered the same way.
            this.Curcam.transform.position = new Vector3(_OriginPos.x + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                                                            _OriginPos.y + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                                                            _OriginPos.z + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f);
            this.Curcam.transform.rotation = new Quaternion(_OriginRot.x + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                                                                _OriginRot.y + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                                                                _OriginRot.z + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                                                                _OriginRot.w + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f);
        }
        /// <summary>
        /// 更新摇晃
        /// </summary>
        private void UpdateShake()
        {
            //如果摇晃开始 则先耗费时间进行计算摇晃
            if (_LaunchShake == true)
            {
                if (_ShakeStep < 1)
                {
                    // Rise phase: intensity follows ShakeCurve clamped to 0.01..0.5; at ShakeSpeed
                    // 3 the step passes 1 after about a third of a second.
                    this._ShakeIntensity = Mathf.Clamp(this.ShakeCurve.Evaluate(this._ShakeStep), 0.01f, 0.5f);
                    CalculateShake();
                    this._ShakeStep += Time.deltaTime * ShakeSpeed;
                }
                else //否则 在一定时间内把摇晃减小到0
                {
                    // Decay phase: intensity drops by ShakeSpeed per second from its last curve
                    // value, at least 0.01, so one or more shaken frames run before the shake
                    // ends.
                    if (_ShakeIntensity > 0)
                    {
                        CalculateShake();
                        this._ShakeIntensity -= Time.deltaTime * ShakeSpeed;
                    }
                    else
                    {
                        // The shake played over the current mode, which stays as it is.
                        _LaunchShake = false;//摇晃结束
                        _ShakeStep = 0;
                    }
                }
            }
        }
        //------------------------------------------------------------------------------
        //摄像头缩放
        //------------------------------------------------------------------------------

        /// <summary>
        /// 缩放摄像头的视距,当大于最小值而小于最大值时有效
        /// </summary>
        private void Zoom(float dist)
        {
            // A pinch of 10 lowers the distance by 1; the new value is clamped to
            // MinValue..MaxValue only on the next AdjustCamera.
            this.CurValue -= dist / 10;  //相机的澜头设置为该值来进行改变澜头的远近  
        }
        #region Camera Matrix
        private void SetTerminalPos(Vector3 pos)
        {
            TargetPos = new Vector3(pos.x, Curcam.transform.position.y, pos.z);
        }
        #endregion
        /// <summary>
        /// 使相机运动到目标点
        /// </summary>
        private void Focus(Bounds bounds)
        {
            _isFocusing = true;
            //获取目标的bonds
            CurValue = GetMinDistance(bounds);  // 当前最小距离为视距距离
            TargetPos = GetTargetPos(bounds);//改变相机的目标位置为目标位置偏移量
        }

        /// <summary>
        /// 获取相机目标位置
        /// </summary>
        private Vector3 GetTargetPos(Bounds bounds)
        {
            // The offset (0, 0, -distance) is turned by XAngle and the camera's current yaw, not
            // _YAngle, then added to the box centre; pitch 30, yaw 0, distance 10 puts the camera
            // 5 up and 8.66 back, looking down.
            Vector3 _vec = Quaternion.Euler(XAngle, Curcam.transform.eulerAngles.y, 0.0f) * new Vector3(0, 0, -Mathf.Max(CurValue, MinValue)) + bounds.center;
            return _vec;
        }
        /// <summary>
        /// 动态更新相机的绘制
        /// </summary>
        private void Update()
        {
            // Movement comes first and shake after, so a shaken frame's offset is what is
            // rendered; the state machine then updates TargetPos for the next frame.
            AdjustCamera(); //调整相机
            UpdateShake();//更新相机状态
            if (_fsm != null)
            {
                _fsm.Update();
            }
        }
        /// <summary>
        /// 单例实例
        /// </summary>
        private static Camera3DRPGUtil _instance = null;
        /// <summary>
        /// 可访问的3DRPG相机
        /// </summary>
        public static Camera3DRPGUtil Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<Camera3DRPGUtil>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject("Camera3DRPG").AddComponent<Camera3DRPGUtil>();
                }
                return _instance;
            }
        }
        private void OnDestroy()
        {
            if (_defaultTarget != null)
            {
                Destroy(_defaultTarget);
            }
            // Ending the state machine exits the current mode, which lets go of the input events.
            if (_fsm != null)
            {
                _fsm.End();
            }
        }
        
        /// <summary>
        /// 销毁状态机资源
        /// </summary>
        public void OnApplicationQuit()
        {
            // Needs _fsm, which is only created by InitFsm during Start.
            _fsm[CameraMode.Free].onEnterAction -= OnEnterFree;
            _fsm[CameraMode.Free].onExitAction -= OnExitFree;
            _fsm[CameraMode.Follow].onEnterAction -= OnEnterFollow;
            _fsm[CameraMode.Follow].onUpdateAction -= OnUpdateFollow;
            _fsm[CameraMode.Follow].onExitAction -= OnExitFollow;
            _fsm[CameraMode.Shake].onUpdateAction -= OnUpdateShake;
            _fsm[CameraMode.Focus].onUpdateAction -= OnUpdateFocus;
            _fsm.End();
        }
    }
}
