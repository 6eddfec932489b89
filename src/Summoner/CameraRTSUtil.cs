/*
 * Drives an RTS-style camera that sits CurValue away from a target, pitched down by XAngle,
 * keeping its own yaw, and eases toward the computed TargetPos every frame. Update runs
 * AdjustCamera, then the shake step, then the mode machine. The modes Free, Follow, Focus and
 * Shake decide which input events and per-frame work are live, and messages can switch the machine
 * to Wait. Follow refreshes TargetPos from the target's bounds each frame. Free lets drags shift
 * TargetPos directly. Focus pulls in to the tightest distance that fits the bounds, then returns
 * to the prior mode.
 */
using CatProject;
using System;
using UnityEngine;

namespace Summoner
{
    public class CameraRTSUtil : MonoBehaviour
    {
        [SerializeField]
        private Transform _Target;
        public Camera Curcam;
        public AnimationCurve ShakeCurve;
        /// <summary>
        /// Bounds for CurValue, applied by AdjustCamera each frame; the Target setter can raise
        /// MinValue so a large target still fits in view.
        /// </summary>
        public float MinValue = 2f;
        public float MaxValue = 30f;
        [SerializeField]
        private float _curValue = 10f;
        /// <summary>
        /// Lerp factors per second in smooth mode: MoveSpeed 5 at 0.02 s per frame closes 10% of
        /// the remaining gap each frame, so the camera eases in rather than moving at a fixed
        /// speed.
        /// </summary>
        public float MoveSpeed = 5f;
        public float RotateSpeed = 5f;
        /// <summary>
        /// At 3, UpdateShake covers ShakeCurve's 0 to 1 span in about a third of a second.
        /// </summary>
        public float ShakeSpeed = 3f;
        [SerializeField]
        public float XAngle = 30f;
        /// <summary>
        /// Pose captured by Shake; every jitter frame is offset from it, not from the previous
        /// jittered pose.
        /// </summary>
        Vector3 _OriginPos;
        Quaternion _OriginRot;
        private float _ShakeStep = 0f;
        private float _ShakeIntensity = 0f;
        private bool _LaunchShake = false;
        public bool Smooth = true;

        /// <summary>
        /// World position the camera moves toward; written by the Target setter, Follow, Focus and
        /// drag input.
        /// </summary>
        public Vector3 TargetPos;

        public Transform Target
        {
            get { return _Target; }
            // MinValue only ever grows here, so a later, smaller target keeps the larger floor;
            // TargetPos is set at once so the camera heads there before any Follow update. A null
            // target is stored but leaves TargetPos and MinValue as they were.
            set
            {
                _Target = value;

                if (value != null)
                {
                    if (MinValue < GetMinDistance(CameraMethod.CalculateBounds(value.gameObject)))
                    {
                        MinValue = GetMinDistance(CameraMethod.CalculateBounds(value.gameObject));
                    }

                    TargetPos = GetTargetPos(CameraMethod.CalculateBounds(value.gameObject));
                }
            }
        }

        public float CurValue { get
            {
                return _curValue;
            }
            set
            {
                // The event fires only on a real change, so clamping an in-range value in
                // AdjustCamera each frame raises nothing.
                if (_curValue != value)
                {
                    _curValue = value;
                    if (onDistanceChanged != null)
                        onDistanceChanged(value);
                }
            }
        }

        public event Action<float> onDistanceChanged = null;

        public event Action onFocused;

        private static CameraRTSUtil _instance = null;

        public static CameraRTSUtil Instance
        {
            // Looks for an existing component in the scene first and only creates a GameObject
            // named CameraRTS if none exists; Unity's overloaded null check makes a destroyed
            // instance count as missing.
            get
            {
                if (_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<CameraRTSUtil>();
                }

                if (_instance == null)
                {
                    _instance = new GameObject("CameraRTS").AddComponent<CameraRTSUtil>();
                }

                return _instance;
            }
        }

        bool _isFocusing = false;

        GameObject _defaultTarget = null;
        FsmLitFactory<CameraMode> _fsm = null;

        public void Start()
        {
            if(ShakeCurve == null)
            {
                // Fallback shake profile rising from 0 to 0.3 at the halfway point and back to 0.
                ShakeCurve = new AnimationCurve();
                ShakeCurve.AddKey(0, 0);
                ShakeCurve.AddKey(0.5f, 0.3f);
                ShakeCurve.AddKey(1, 0);
            }

            if (Curcam == null)
            {
                Curcam = Camera.main;
            }

            // A placeholder target keeps GetTargetPos and the focus code from working on a null
            // transform; OnDestroy destroys the placeholder, and leaves a caller's own target alone.
            if (Target == null)
            {
                _defaultTarget = new GameObject("Default Target");
                Target = _defaultTarget.transform;
            }

            // InitFsm starts in Follow, whose updates read Target, so the target is assigned
            // first.
            InitFsm();

            // These messages put the camera into Wait and back to the previous mode; OnDestroy and
            // OnApplicationQuit remove the same pair.
            MSG.AddListener(CameraMsgEnum.msg_enter_delay.ToString(), OnEnterDelay);
            MSG.AddListener(CameraMsgEnum.msg_exit_delay.ToString(), OnExitDelay);
        }

        void OnEnterDelay()
        {
            _fsm.ChangeState(CameraMode.Wait);
        }

        void OnExitDelay()
        {
            _fsm.ReturnToLastState();
        }

        void InitFsm()
        {
            // No handlers are set for Wait here, so in Wait the camera still eases toward
            // TargetPos in Update but Follow no longer refreshes it.
            _fsm = new FsmLitFactory<CameraMode>();

            _fsm[CameraMode.Free].onEnterAction = OnEnterFree;
            _fsm[CameraMode.Free].onExitAction = OnExitFree;

            _fsm[CameraMode.Follow].onEnterAction = OnEnterFollow;
            _fsm[CameraMode.Follow].onUpdateAction = OnUpdateFollow;
            _fsm[CameraMode.Follow].onExitAction = OnExitFollow;

            _fsm[CameraMode.Shake].onUpdateAction = OnUpdateShake;
            _fsm[CameraMode.Focus].onUpdateAction = OnUpdateFocus;

            _fsm.Start(CameraMode.Follow);
        }

        void OnEnterFree()
        {
            // Each += here is matched by a -= in OnExitFree under the same platform test, so
            // leaving Free leaves no handler behind and re-entering never doubles one.
            MTGManager.Instance.TouchMoveDeltaEvent += Move;
            if (!Application.isMobilePlatform)
                MTGManager.Instance.TouchPinchEvent += Zoom;
        }

        void OnExitFree()
        {
            MTGManager.Instance.TouchMoveDeltaEvent -= Move;
            if (!Application.isMobilePlatform)
                MTGManager.Instance.TouchPinchEvent -= Zoom;
        }

        void OnEnterFollow()
        {
            if (!Application.isMobilePlatform)
                MTGManager.Instance.TouchPinchEvent += Zoom;
        }

        void OnUpdateFollow()
        {
            if (Target != null)
            {
                TargetPos = GetTargetPos(CameraMethod.CalculateBounds(Target.gameObject));
            }
        }

        void OnExitFollow()
        {
            if (!Application.isMobilePlatform)
                MTGManager.Instance.TouchPinchEvent -= Zoom;
        }

        void OnUpdateShake()
        {
            UpdateShake();
        }

        void OnUpdateFocus()
        {
            // Focus runs every frame, so TargetPos keeps tracking a moving target; unlike Follow,
            // Target must not be null here. The arrival test uses Vector3 ==, which Unity treats
            // as equal within a small tolerance rather than exactly.
            Focus(CameraMethod.CalculateBounds(Target.gameObject));

            if(_isFocusing)
            {
                if(Curcam.transform.position == TargetPos)
                {
                    _isFocusing = false;
                    if (onFocused != null)
                        onFocused.Invoke();

                    // onFocused fires before the machine returns to the mode that was active when
                    // FocusTarget was called.
                    _fsm.ReturnToLastState();
                }
            }
        }

        void AdjustCamera()
        {
            // Values pushed out of range by Zoom or the inspector are pulled back here every
            // frame.
            CurValue = Mathf.Clamp(CurValue, MinValue, MaxValue);
            XAngle = Mathf.Clamp(XAngle, 0, 90);

            if (Smooth)
            {
                // The lerp factor is speed times frame time, so each step shrinks as the gap does;
                // rotation eases toward the set pitch, the camera's current yaw and zero roll.
                Curcam.transform.position = Vector3.Lerp(Curcam.transform.position, TargetPos, MoveSpeed * Time.deltaTime);
                Curcam.transform.rotation = Quaternion.Lerp(Curcam.transform.rotation, Quaternion.Euler(XAngle, Curcam.transform.eulerAngles.y, 0), RotateSpeed * Time.deltaTime);
            }
            else
            {
                // Snapping puts the camera exactly on TargetPos, so the Focus arrival test passes
                // on its next update.
                Curcam.transform.position = TargetPos;
                Curcam.transform.rotation = Quaternion.Euler(XAngle, Curcam.transform.eulerAngles.y, 0);
            }
        }

        void Move(Vector2 dir)
        {
            // Screen x maps to world x and screen y to world z, scaled by 1/10 and subtracted: a
            // delta of (20, -10) moves TargetPos by (-2, 0, 1). World axes are used, not the
            // camera's yaw.
            TargetPos -= new Vector3(dir.x, 0, dir.y) / 10f;
        }

        float WrapAngle(float a)
        {
            while (a < -180)
            {
                a += 360;
            }
            while (a > 180)
            {
                a -= 360;
            }
            return a;
        }

        float GetMinDistance(Bounds value)
        {
            // Treats the bounds as a sphere of half the box diagonal and returns the distance at
            // which it fits the narrower of the vertical FOV and the horizontal FOV derived from
            // aspect. Size (2,2,2), FOV 60, aspect 16:9: radius ≈ 1.732, horizontal FOV ≈ 91.5, so
            // 60 is used and 1.732 / sin 30 ≈ 3.46.
            float radius = value.size.magnitude / 2;
            float hFov = (2 * Mathf.Atan(Mathf.Tan(Curcam.fieldOfView * Mathf.Deg2Rad / 2) * Curcam.aspect) * Mathf.Rad2Deg);
            float fov = Mathf.Min(Curcam.fieldOfView, hFov);
            float minDis = radius / Mathf.Sin(fov * Mathf.Deg2Rad / 2);
            return minDis;
        }

        float GetMaxDistance(Bounds value)
        {
            float radius = Mathf.Min(value.size.x, value.size.y, value.size.z);
            float hFov = (2 * Mathf.Atan(Mathf.Tan(Curcam.fieldOfView * Mathf.Deg2Rad / 2) * Curcam.aspect) * Mathf.Rad2Deg);
            float fov = Mathf.Min(Curcam.fieldOfView, hFov);
            float maxDis = radius / Mathf.Sin(fov * Mathf.Deg2Rad / 2);
            return maxDis;
        }

        public void Reset()
        {
            // Stops a running shake and rewinds its progress without touching the camera pose;
            // Unity also calls a method of this name when the component is reset in the editor.
            _LaunchShake = false;
            _ShakeStep = 0f;
        }

        void Rotate(Vector2 dir)
        {
            XAngle -= dir.y / 10f;
            XAngle = WrapAngle(XAngle);
        }

        public void Shake()
        {
            // Calling this mid-shake recaptures the already jittered pose as the origin and keeps
            // the step where it was.
            _OriginPos = Curcam.transform.position;
            _OriginRot = Curcam.transform.rotation;
            _LaunchShake = true;
        }

        public void FocusTarget()
        {
            _fsm.ChangeState(CameraMode.Focus);
        }

        void CalculateShake()
        {
            // Each axis and each quaternion component gets its own offset of up to ±0.2 ×
            // intensity; at intensity 0.3 that is ±0.06.
            Curcam.transform.position = new Vector3(_OriginPos.x + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                 _OriginPos.y + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                 _OriginPos.z + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f);
            Curcam.transform.rotation = new Quaternion(_OriginRot.x + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                 _OriginRot.y + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                 _OriginRot.z + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f,
                 _OriginRot.w + UnityEngine.Random.Range(-_ShakeIntensity, _ShakeIntensity) * .2f);
        }

        void UpdateShake()
        {
            // While the step is below 1, intensity follows ShakeCurve clamped to 0.01..0.5; then
            // it decays at ShakeSpeed per second while still jittering; at zero or below the shake
            // stops. The 0.01 floor means the decay phase starts with a positive intensity even
            // though the default curve ends at 0.
            if (_LaunchShake)
            {
                if (_ShakeStep < 1)
                {
                    _ShakeIntensity = Mathf.Clamp(ShakeCurve.Evaluate(_ShakeStep), 0.01f, 0.5f);
                    CalculateShake();
                    _ShakeStep += Time.deltaTime * ShakeSpeed;
                }
                else if (_ShakeIntensity > 0)
                {
                    CalculateShake();
                    _ShakeIntensity -= Time.deltaTime * ShakeSpeed;
                }
                else
                {
                    _LaunchShake = false;
                    _ShakeStep = 0f;
                }
            }
        }

        void Zoom(float dist)
        {
            // A positive pinch value moves the camera in: dist 5 lowers CurValue by 0.5.
            CurValue -= dist / 10f;
        }

        void SetTerminalPos(Vector3 pos)
        {
            TargetPos = new Vector3(pos.x, Curcam.transform.position.y, pos.z);
        }

        void Focus(Bounds bounds)
        {
            _isFocusing = true;
            // A fit below MinValue is raised to it by GetTargetPos and by AdjustCamera's clamp.
            CurValue = GetMinDistance(bounds);
            TargetPos = GetTargetPos(bounds);
        }

        Vector3 GetTargetPos(Bounds bounds)
        {
            // Rotates a point the distance behind the origin by pitch and current yaw, then
            // offsets it from the bounds center: XAngle 30, yaw 0, distance 10 gives center + (0,
            // 5, -8.66), above and behind. MinValue is applied here because CurValue may not yet
            // be clamped.
            Quaternion rot = Quaternion.Euler(XAngle, Curcam.transform.eulerAngles.y, 0);
            float value = Mathf.Max(CurValue, MinValue);
            Vector3 dir = new Vector3(0, 0, -value);
            Vector3 targetPos = rot * dir + bounds.center;
            return targetPos;
        }

        void Update()
        {
            AdjustCamera();
            // Shake runs after AdjustCamera so its jittered pose is the one rendered; the next
            // AdjustCamera eases on from that pose.
            UpdateShake();

            // The null check covers the time before InitFsm has built the machine.
            if (_fsm != null)
                _fsm.Update();
        }

        /// <summary>
        /// The placeholder target is destroyed, and the message listeners and the mode's input
        /// events are let go, so a camera destroyed in play hears nothing more.
        /// </summary>
        void OnDestroy()
        {
            if (_defaultTarget != null)
            {
                Destroy(_defaultTarget);
            }
            MSG.RemoveListener(CameraMsgEnum.msg_enter_delay.ToString(), OnEnterDelay);
            MSG.RemoveListener(CameraMsgEnum.msg_exit_delay.ToString(), OnExitDelay);
            if (_fsm != null)
            {
                _fsm.End();
            }
        }

        public void OnApplicationQuit()
        {
            MSG.RemoveListener(CameraMsgEnum.msg_enter_delay.ToString(), OnEnterDelay);
            MSG.RemoveListener(CameraMsgEnum.msg_exit_delay.ToString(), OnExitDelay);

            // Takes off the same handlers InitFsm assigned before ending the machine.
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
