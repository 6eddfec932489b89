/*
 * Animates a cube created at runtime along an AnimationCurve and draws an IMGUI panel to tune it.
 * Each frame, Update advances a shared progress value _clamp according to tweenType and the chosen
 * speed multiplier. Every enabled channel (position, rotation, scale) then samples the same eased
 * value between its start and end and writes it to the selected axes. OnSetCurve swaps the curve
 * in use, and OnGUI edits the ranges, axis flags and speed that Update reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
    public class CurveDemo : MonoBehaviour
    {
        /// <summary>
        /// Every tween passes this curve to customEase; OnSetCurve replaces it.
        /// </summary>
        public AnimationCurve curve = new AnimationCurve();
        public float startpos = 0;
        public float endpos = 3;
        public float startrot = 0;
        public float endrot = 270;
        public float startsca = 1;
        public float endsca = 3;
        public MotionType tweenType = MotionType.Once;
        /// <summary>
        /// 0:Position 1:Rotation 2:Scale
        /// </summary>
        public bool[] typSw = new bool[] { true, false, false };
        /// <summary>
        /// Axis flags X, Y, Z for position; a true entry receives the eased value, and a false one
        /// keeps its current coordinate.
        /// </summary>
        public bool[] posSw = new bool[] { false, true, false };
        public bool[] scaSw = new bool[] { true, true, true };
        public bool[] rotSw = new bool[] { false, true, false };

        /// <summary>
        /// Index into _speedMulti, so it must stay within 0 to 2; OnGUI wraps it with a modulo.
        /// </summary>
        public int selectSpeed = 0;
        /// <summary>
        /// Last CurveData accepted by OnSetCurve; its Guid decides whether a new one replaces the
        /// curve.
        /// </summary>
        [HideInInspector]
        public CurveData holdCurve = null;
        [HideInInspector]
        public List<string> speedContent = new List<string> { "1x", "2x", "4x" };
        private List<int> _speedMulti = new List<int> { 1, 2, 4 };
        private GameObject _cube = null;
        /// <summary>
        /// Progress fed to customEase; PingPong keeps it near 0 to 1, Loop resets it after it
        /// reaches 1, and Once lets it keep growing.
        /// </summary>
        private float _clamp = 0;
        /// <summary>
        /// PingPong direction: true while _clamp rises.
        /// </summary>
        private bool _forward = true;
        // The angles last written: eulerAngles reads back Unity's normalized angles, which past 90
        // degrees on X turn Y and Z to 180.
        private Vector3 _rotation = Vector3.zero;

        private EaseFunction _easeFun = new EaseFunction();

        private void Awake()
        {
            // Every tween writes to this cube, so Update relies on Awake having run first.
            _cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        }

        /// <summary>
        /// Takes the curve only when nothing is held yet or the Guid differs, so passing the same
        /// entry again leaves curve untouched.
        /// </summary>
        public void OnSetCurve(CurveData curve)
        {
            if (holdCurve == null)
            {
                holdCurve = curve;
                this.curve = curve.Curve;
            }
            else if (holdCurve.Guid != curve.Guid)
            {
                holdCurve = curve;
                this.curve = curve.Curve;
            }
        }

        void UpdateClamp()
        {
            switch (tweenType)
            {
                case MotionType.Once:
                    // Once never resets, so after one pass the value keeps climbing past 1; at 1x
                    // it gains about 1 per second.
                    _clamp += Time.deltaTime * _speedMulti[selectSpeed];
                    break;
                case MotionType.Loop:
                    // On the frame after _clamp reaches 1 it drops to 0; at 2x with deltaTime
                    // 0.02, steps of 0.04 take 25 frames per pass.
                    if (_clamp < 1)
                        _clamp += Time.deltaTime * _speedMulti[selectSpeed];
                    else
                        _clamp = 0;
                    break;
                case MotionType.PingPong:
                    if(_forward)
                    {
                        if (_clamp < 1)
                            _clamp += Time.deltaTime * _speedMulti[selectSpeed];
                        else
                        {
                            // Snapping to 1 before reversing removes any overshoot from the last
                            // step, and the descent below mirrors it with a snap to 0.
                            _clamp = 1;
                            _forward = false;
                        }
                    }
                    else
                    {
                        if (_clamp > 0)
                            _clamp -= Time.deltaTime * _speedMulti[selectSpeed];
                        else
                        {
                            _clamp = 0;
                            _forward = true;
                        }
                    }
                    break;
            }
        }

        private void TweenPosition()
        {
            var dis = _easeFun.customEase(startpos, endpos, _clamp, curve);
            // Unselected axes take the cube's current world position, so they hold whatever value
            // they had.
            var x = posSw[0] ? dis : _cube.transform.position.x;
            var y = posSw[1] ? dis : _cube.transform.position.y;
            var z = posSw[2] ? dis : _cube.transform.position.z;
            _cube.transform.position = new Vector3(x, y, z);
        }

        private void TweenRotation()
        {
            var angle = _easeFun.customEase(startrot, endrot, _clamp, curve);
            // Unselected axes keep the angles written before, not the normalized read-back.
            var x = rotSw[0] ? angle : _rotation.x;
            var y = rotSw[1] ? angle : _rotation.y;
            var z = rotSw[2] ? angle : _rotation.z;
            _rotation = new Vector3(x, y, z);
            _cube.transform.eulerAngles = _rotation;
        }

        private void TweenScale()
        {
            var scale = _easeFun.customEase(startsca, endsca, _clamp, curve);
            // Scale works in local space; unselected axes keep their current local scale.
            var x = scaSw[0] ? scale : _cube.transform.localScale.x;
            var y = scaSw[1] ? scale : _cube.transform.localScale.y;
            var z = scaSw[2] ? scale : _cube.transform.localScale.z;
            _cube.transform.localScale = new Vector3(x, y, z);
        }

        void Update()
        {
            // The clamp advances once before the tweens, so all enabled channels sample the same
            // progress this frame.
            UpdateClamp();
            // Turning a channel off stops updating it; the cube keeps its last values for that
            // channel.
            if (typSw[0])
                TweenPosition();
            if (typSw[1])
                TweenRotation();
            if (typSw[2])
                TweenScale();
        }

        private void OnGUI()
        {
            // The unlabeled button cycles the multiplier: from index 2, 3 % 3 wraps back to 0, so
            // 4x returns to 1x.
            if (GUILayout.Button("", GUILayout.Width(100)))
            {
                selectSpeed++;
                selectSpeed = selectSpeed % _speedMulti.Count;
            }

            typSw[0] = GUILayout.Toggle(typSw[0], "Use Position");
            if (typSw[0])
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Start Offset: ", GUILayout.Width(100));
                // Sliders hold offsets between 0 and 10; the labels next to them echo the raw
                // float.
                startpos = GUILayout.HorizontalSlider(startpos, 0f, 10f, GUILayout.Width(200));
                GUILayout.Label(startpos.ToString());
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("End Offset: ", GUILayout.Width(100));
                endpos = GUILayout.HorizontalSlider(endpos, 0f, 10f, GUILayout.Width(200));
                GUILayout.Label(endpos.ToString());
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                posSw[0] = GUILayout.Toggle(posSw[0], "X", GUILayout.Width(50));
                posSw[1] = GUILayout.Toggle(posSw[1], "Y", GUILayout.Width(50));
                posSw[2] = GUILayout.Toggle(posSw[2], "Z", GUILayout.Width(50));
                GUILayout.EndHorizontal();
            }

            typSw[1] = GUILayout.Toggle(typSw[1], "Use Rotation");
            if (typSw[1])
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Start Angel: ", GUILayout.Width(100));
                // Angles range from 0 to 360 and pass straight to TweenRotation.
                startrot = GUILayout.HorizontalSlider(startrot, 0f, 360f, GUILayout.Width(200));
                GUILayout.Label(startrot.ToString());
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("End Angel: ", GUILayout.Width(100));
                endrot = GUILayout.HorizontalSlider(endrot, 0f, 360f, GUILayout.Width(200));
                GUILayout.Label(endrot.ToString());
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                rotSw[0] = GUILayout.Toggle(rotSw[0], "X", GUILayout.Width(50));
                rotSw[1] = GUILayout.Toggle(rotSw[1], "Y", GUILayout.Width(50));
                rotSw[2] = GUILayout.Toggle(rotSw[2], "Z", GUILayout.Width(50));
                GUILayout.EndHorizontal();
            }

            typSw[2] = GUILayout.Toggle(typSw[2], "Use Scale");
            if (typSw[2])
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("Start Size: ", GUILayout.Width(100));
                startsca = GUILayout.HorizontalSlider(startsca, 0f, 10f, GUILayout.Width(200));
                GUILayout.Label(startsca.ToString());
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("End Size: ", GUILayout.Width(100));
                endsca = GUILayout.HorizontalSlider(endsca, 0f, 10f, GUILayout.Width(200));
                GUILayout.Label(endsca.ToString());
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                scaSw[0] = GUILayout.Toggle(scaSw[0], "X", GUILayout.Width(50));
                scaSw[1] = GUILayout.Toggle(scaSw[1], "Y", GUILayout.Width(50));
                scaSw[2] = GUILayout.Toggle(scaSw[2], "Z", GUILayout.Width(50));
                GUILayout.EndHorizontal();
            }

            // Drawn at a fixed rect outside the layout flow, it shows the multiplier Update
            // currently uses.
            GUI.Label(new Rect(25, 0, 100, 50), "speed: " + _speedMulti[selectSpeed].ToString() + "x");
        }
    }
}
