/*
 * Keeps a list of buffs and, once per frame in Update, decides for each active buff whether to
 * apply it now, using its RuleType, its counters and a timer advanced by
 * UnityEngine.Time.deltaTime. Applying a buff means building a property cube from it and passing
 * that cube to the _onAttach callback. LimitationCheckAndFix then checks the cube the callback
 * returns, and may attach a correction cube and deactivate the buff. Every applied cube is
 * recorded in the buff's HoldCubeList, so RemoveAllBuff can hand each one to _onDetach. With no
 * _onAttach, no buff is applied or timed.
 */
using System;
using System.Collections.Generic;
using Summoner;

namespace CatProject
{
    public class BuffFeature : IDisposable
    {
        /// <summary>
        /// Buffs in the order they were added; Update walks it front to back. Only RemoveAllBuff
        /// and End remove entries.
        /// </summary>
        private List<BuffProfile> _buffList = null;

        /// <summary>
        /// Receives each cube to apply and returns a cube whose results LimitationCheckAndFix
        /// reads. If null, nothing is ever applied.
        /// </summary>
        private Func<PropertyCube, PropertyCube> _onAttach = null;

        /// <summary>
        /// Optional; receives each held cube when buffs are removed through RemoveAllBuff or
        /// RemovedIfDisactive.
        /// </summary>
        private Func<PropertyCube, PropertyCube> _onDetach = null;

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        public BuffFeature(Func<PropertyCube, PropertyCube> onAttach, Func<PropertyCube, PropertyCube> onDetach = null)
        {
            _buffList = new List<BuffProfile>();
            _onAttach = onAttach;
            _onDetach = onDetach;
        }

        /// <summary>
        /// Each call wraps the definition in a new profile, so adding the same BuffDef twice gives
        /// two separate buffs with their own counters and timers.
        /// </summary>
        public void AddBuffer(BuffDef buffer, int sort = -1)
        {
            _buffList.Add(new BuffProfile(buffer, sort));
        }

        /// <summary>
        /// Every buff in the list is added with the same sort.
        /// </summary>
        public void AddBuffers(List<BuffDef> buffers, int sort = -1)
        {
            for (int i = 0; i < buffers.Count; i++)
            {
                AddBuffer(buffers[i], sort);
            }
        }

        /// <summary>
        /// Detaches every cube any buff has applied, correction cubes included, and then empties
        /// both the held lists and the buff list. If _onDetach is null, the cubes are dropped
        /// without callbacks.
        /// </summary>
        public void RemoveAllBuff()
        {
            for (int i = 0; i < _buffList.Count; i++)
            {
                if (_onDetach != null)
                {
                    for (int j = 0; j < _buffList[i].HoldCubeList.Count; j++)
                    {
                        _onDetach(_buffList[i].HoldCubeList[j]);
                    }
                }
                _buffList[i].HoldCubeList.Clear();
            }
            _buffList.Clear();
        }

        public void Start()
        {

        }

        public void Update()
        {
            for (int i = 0; i < _buffList.Count; i++)
            {
                // Inactive buffs are neither timed nor applied again. If RemovedIfDisactive is
                // set, their held cubes are handed to _onDetach, while HoldCubeList and the buff
                // itself stay in the list.
                if (_buffList[i].IsActive == false)
                {
                    if (_buffList[i].RemovedIfDisactive)
                    {
                        if (_buffList[i].HoldCubeList.Count > 0)
                        {
                            if (_onDetach != null)
                            {
                                for (int j = 0; j < _buffList[i].HoldCubeList.Count; j++)
                                {
                                    _onDetach(_buffList[i].HoldCubeList[j]);
                                }
                            }
                        }
                    }
                    continue;
                }
                switch (_buffList[i].RuleType)
                {
                    // Once applies the buff a single time. ActiveCount equals SourceCount only
                    // before the first application, and decrementing it blocks a second one. With
                    // Duration 2 the buff stays active until TimeTill passes 2 seconds; with
                    // Duration 0 or less it deactivates in the same frame. A SourceCount of 0 or
                    // less leaves the buff active and untouched.
                    case RuleType.Once:
                        {
                            if (_buffList[i].SourceCount > 0)
                            {
                                if (_onAttach != null)
                                {
                                    if (_buffList[i].ActiveCount == _buffList[i].SourceCount)
                                    {
                                        _buffList[i].ActiveCount -= 1;
                                        // Reading Cube builds a new cube and adds it to
                                        // HoldCubeList, so each read is one recorded application.
                                        _onAttach(_buffList[i].Cube);
                                    }

                                    if (_buffList[i].Duration > 0)
                                    {
                                        if (_buffList[i].TimeTill < _buffList[i].Duration)
                                        {
                                            _buffList[i].TimeTill += UnityEngine.Time.deltaTime;
                                        }
                                        else
                                        {
                                            _buffList[i].IsActive = false;
                                            _buffList[i].TimeTill = 0;
                                        }
                                    }
                                    else
                                    {
                                        _buffList[i].IsActive = false;
                                    }
                                }
                            }
                            break;
                        }
                    // LoopNow applies once immediately and then once per elapsed Duration until
                    // ActiveCount reaches 0. Example with ActiveCount 3: the first frame applies
                    // and leaves 2, the timer passing Duration applies again and leaves 1, and the
                    // next pass applies a third time, leaves 0 and deactivates the buff.
                    case RuleType.LoopNow:
                        {
                            if (_buffList[i].ActiveCount > 0)
                            {
                                if (_onAttach != null)
                                {
                                    if (_buffList[i].ActiveCount == _buffList[i].SourceCount)
                                    {
                                        _buffList[i].ActiveCount -= 1;
                                        _onAttach(_buffList[i].Cube);
                                    }

                                    // With a starting ActiveCount of 1, the immediate application
                                    // is the only one.
                                    if (_buffList[i].ActiveCount == 0)
                                    {
                                        _buffList[i].IsActive = false;
                                    }
                                    else
                                    {
                                        // The timer counts up by frame time. The application
                                        // happens on the first frame after TimeTill reaches
                                        // Duration, and then the timer restarts from 0.
                                        if (_buffList[i].TimeTill < _buffList[i].Duration)
                                        {
                                            _buffList[i].TimeTill += UnityEngine.Time.deltaTime;
                                        }
                                        else
                                        {
                                            _buffList[i].ActiveCount--;
                                            PropertyCube cube = _onAttach(_buffList[i].Cube);
                                            _buffList[i].TimeTill = 0;
                                            // Every periodic application is checked, the final one too.
                                            LimitationCheckAndFix(cube, _buffList[i]);
                                            if (_buffList[i].ActiveCount == 0)
                                            {
                                                _buffList[i].IsActive = false;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // LoopNormal is LoopNow without the immediate application: ActiveCount 3 gives
                    // three applications, each after a full Duration wait.
                    case RuleType.LoopNormal:
                        {
                            if (_buffList[i].ActiveCount > 0)
                            {
                                if (_onAttach != null)
                                {
                                    if (_buffList[i].TimeTill < _buffList[i].Duration)
                                    {
                                        _buffList[i].TimeTill += UnityEngine.Time.deltaTime;
                                    }
                                    else
                                    {
                                        _buffList[i].ActiveCount--;
                                        PropertyCube cube = _onAttach(_buffList[i].Cube);
                                        _buffList[i].TimeTill = 0;
                                        LimitationCheckAndFix(cube, _buffList[i]);
                                        if (_buffList[i].ActiveCount == 0)
                                        {
                                            _buffList[i].IsActive = false;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // Complete has no count. It applies once per Duration for as long as the buff
                    // stays active, which ends only when LimitationCheckAndFix reaches a bound or
                    // IsActive is set from outside.
                    case RuleType.Complete:
                        {
                            if (_onAttach != null)
                            {
                                if (_buffList[i].TimeTill < _buffList[i].Duration)
                                {
                                    _buffList[i].TimeTill += UnityEngine.Time.deltaTime;
                                }
                                else
                                {
                                    PropertyCube cube = _onAttach(_buffList[i].Cube);
                                    _buffList[i].TimeTill = 0;
                                    LimitationCheckAndFix(cube, _buffList[i]);
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clamps the property the buff acts on, reading values from the cube _onAttach returned.
        /// The upper bound is MaxProperty's result, or the action property's GetSrcValue when
        /// MaxProperty is None. The lower bound is MinProperty's result, or 0. Reaching or crossing
        /// a bound deactivates the buff, and crossing it also attaches an Addon correction cube
        /// worth the difference. Both bounds are checked on every call.
        /// </summary>
        internal void LimitationCheckAndFix(PropertyCube cube, BuffProfile buff)
        {
            if (buff.MaxProperty != PropertyEnum.None)
            {
                if ( cube.GetResult((int)buff.ActionProperty) >= cube.GetResult((int)buff.MaxProperty))
                {
                    if (cube.GetResult((int)buff.MaxProperty) != cube.GetResult((int)buff.ActionProperty))
                    {
                        // Example: bound 100 and result 120 give f = -20, which brings the result
                        // back to the bound.
                        float f = cube.GetResult((int)buff.MaxProperty) - cube.GetResult((int)buff.ActionProperty);
                        // Correction cubes are held with the buff's own, so removal detaches them too.
                        PropertyCube cubeFix = new PropertyCube(buff.Sort);
                        cubeFix.RegisterProperty((int)buff.ActionProperty, f, PropertyBlock.ValueAction.Addon);
                        _onAttach(cubeFix);
                        buff.HoldCubeList.Add(cubeFix);
                    }
                    // Landing exactly on the bound attaches nothing but still ends the buff.
                    buff.IsActive = false;
                }
            }
            else
            {
                if (cube.GetResult((int)buff.ActionProperty) >= cube.GetSrcValue((int)buff.ActionProperty))
                {
                    if (cube.GetSrcValue((int)buff.ActionProperty) != cube.GetResult((int)buff.ActionProperty))
                    {
                        float f = cube.GetSrcValue((int)buff.ActionProperty) - cube.GetResult((int)buff.ActionProperty);
                        PropertyCube cubeFix = new PropertyCube(buff.Sort);
                        cubeFix.RegisterProperty((int)buff.ActionProperty, f, PropertyBlock.ValueAction.Addon);
                        _onAttach(cubeFix);
                        buff.HoldCubeList.Add(cubeFix);
                    }
                    buff.IsActive = false;
                }
            }

            if (buff.MinProperty != PropertyEnum.None)
            {
                // The lower bound is the result of MinProperty.
                if (cube.GetResult((int)buff.ActionProperty) <= cube.GetResult((int)buff.MinProperty))
                {
                    if (cube.GetResult((int)buff.MinProperty) != cube.GetResult((int)buff.ActionProperty))
                    {
                        float f = cube.GetResult((int)buff.MinProperty) - cube.GetResult((int)buff.ActionProperty);
                        PropertyCube cubeFix = new PropertyCube(buff.Sort);
                        cubeFix.RegisterProperty((int)buff.ActionProperty, f, PropertyBlock.ValueAction.Addon);
                        _onAttach(cubeFix);
                        buff.HoldCubeList.Add(cubeFix);
                    }
                    buff.IsActive = false;
                }
            }
            else
            {
                // Without MinProperty the lower bound is 0.
                if (cube.GetResult((int)buff.ActionProperty) <= 0)
                {
                    if (0 != cube.GetResult((int)buff.ActionProperty))
                    {
                        // Example: a result of -5 gives f = 5.
                        float f = 0 - cube.GetResult((int)buff.ActionProperty);
                        PropertyCube cubeFix = new PropertyCube(buff.Sort);
                        cubeFix.RegisterProperty((int)buff.ActionProperty, f, PropertyBlock.ValueAction.Addon);
                        _onAttach(cubeFix);
                        buff.HoldCubeList.Add(cubeFix);
                    }
                    buff.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Unlike RemoveAllBuff, this drops the buffs without passing their held cubes to
        /// _onDetach.
        /// </summary>
        public void End()
        {
            _buffList.Clear();
        }

        /// <summary>
        /// The disposing branch is empty. The flag only makes repeated calls no-ops, and the buff
        /// list is left as it is.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {

                }
                disposedValue = true;
            }
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
