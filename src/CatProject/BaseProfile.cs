/*
 * Holds an object's base numbers (ID, prefab name, level, experience, position) and sends every
 * property read and write through one PropertyCube, _selfCube. The constructor builds a
 * BuffFeature with two callbacks that call this object's virtual Attach and Detach. Any cube the
 * buff feature passes to those callbacks is therefore attached to or detached from _selfCube, the
 * same cube the getters read. Start, Update and End only forward to the buff feature, and Dispose
 * releases it once. SetProperties and Recalculate do nothing here and are left for subclasses.
 */
using Newtonsoft.Json;
using Summoner;
using System;
using UnityEngine;

namespace CatProject
{
    /// <summary>
    /// 基础配置结构
    /// </summary>
    public abstract class BaseProfile : IDisposable
    {
        /// <summary>
        /// 基础属性器
        /// </summary>
        [JsonIgnore]
        protected PropertyCube _selfCube;

        /// <summary>
        /// Buff功能
        /// </summary>
        [JsonIgnore]
        protected BuffFeature _buffFeature;

        /// <summary>
        /// 顺序
        /// </summary>
        [JsonIgnore]
        protected int _sort;

        /// <summary>
        /// 经验值
        /// </summary>
        [JsonIgnore]
        protected int _exp=0;

        /// <summary>
        /// 等级
        /// </summary>
        [JsonIgnore]
        protected int _level = 1;

        /// <summary>
        /// 坐标
        /// </summary>
        [JsonIgnore]
        protected Vector3 _position;

        /// <summary>
        /// 编号ID
        /// </summary>
        public int ID
        {
            get;
            set;
        }

        /// <summary>
        /// Mode预制资产
        /// </summary>
        public string Prefab
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseProfile(int id, int sort = -1)
        {
            ID = id;
            _sort = sort;
            // The cube is built with the same sort value that is stored in _sort. With the default
            // argument, both are -1.
            _selfCube = new PropertyCube(sort);
            // The buff feature calls these lambdas later, and they call the virtual Attach and
            // Detach on this instance. If a subclass overrides either one, the override is what
            // runs.
            _buffFeature = new BuffFeature(
                (cube) => { return Attach(cube); },
                (cube) => { return Detach(cube); });
        }

        /// <summary>
        /// 登记属性
        /// </summary>
        public virtual void RegisterProperty(PropertyEnum property, float srcValue, PropertyBlock.ValueAction action = PropertyBlock.ValueAction.Addon)
        {
            // The enum is cast to its int value. GetResult, SetSrcValue and the indexer use that
            // same int id, so a property registered here is read back by that cast value. The
            // action defaults to Addon.
            _selfCube.RegisterProperty((int)property, srcValue, action);
        }

        /// <summary>
        /// 添加Buffer
        /// </summary>
        public virtual void AddBuff(BuffDef buff)
        {
            // Sort is passed with every buff, so the buff feature gets the same order value this
            // profile's cube was built with.
            _buffFeature.AddBuffer(buff, Sort);
        }

        /// <summary>
        /// 附与Cube
        /// </summary>
        public virtual PropertyCube Attach(PropertyCube cube)
        {
            // Returns whatever _selfCube.Attach returns; BuffFeature reaches this method through
            // the constructor's callback.
            return _selfCube.Attach(cube);
        }

        /// <summary>
        /// 移出Cube
        /// </summary>
        public virtual PropertyCube Detach(PropertyCube cube)
        {
            // Mirror of Attach; BuffFeature calls it through the second constructor callback.
            return _selfCube.Detach(cube);
        }

        /// <summary>
        /// 全部脱离
        /// </summary>
        public virtual void DetachAll()
        {
            _selfCube.DetachAll();
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        public virtual float GetResult(int id)
        {
            // Returns the cube's computed value for the id. GetSrcValue, by contrast, returns the
            // stored base value.
            return _selfCube.GetResult(id);
        }

        /// <summary>
        /// 设置基础值
        /// </summary>
        public virtual void SetSrcValue(int id, float value)
        {
            _selfCube.SetSrcValue(id, value);
        }

        /// <summary>
        /// 获取基础值
        /// </summary>
        public virtual float GetSrcValue(int id)
        {
            return _selfCube.GetSrcValue(id);
        }

        /// <summary>
        /// 从DB刷新数据
        /// </summary>
        public virtual void SetProperties(int level, int exp, Vector3 position)
        {

        }

        /// <summary>
        /// 重新计算
        /// </summary>
        protected virtual void Recalculate()
        {

        }

        /// <summary>
        /// 开始
        /// </summary>
        public virtual void Start()
        {
            // Start, Update and End act only on the buffs here. An override that skips the base
            // call leaves the buff feature unstarted, un-updated or unended.
            _buffFeature.Start();
        }

        /// <summary>
        /// 帧
        /// </summary>
        public virtual void Update()
        {
            _buffFeature.Update();
        }

        /// <summary>
        /// 结束
        /// </summary>
        public virtual void End()
        {
            _buffFeature.End();
        }

        #region Property
        /// <summary>
        /// 坐标
        /// </summary>
        public virtual Vector3 Position
        {
            get
            {
                return _position;
            }
            set
            {
                // The value is stored as given, with no range check on position, and the same
                // holds for Exp and Level below. They are virtual so subclasses can react to
                // changes.
                _position = value;
            }
        }

        /// <summary>
        /// 经验
        /// </summary>
        public virtual int Exp
        {
            get
            {
                return _exp;
            }
            set
            {
                _exp = value;
            }
        }

        /// <summary>
        /// 等级
        /// </summary>
        public virtual int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        /// <summary>
        /// 索引 
        /// </summary>
        public virtual float this[PropertyEnum property]
        {
            get
            {
                // Reading through the indexer returns the computed result, while writing sets only
                // the source value. Because the two use different cube calls, reading back after a
                // write returns what the cube computes, which need not be the number written.
                return GetResult((int)property);
            }
            set
            {
                SetSrcValue((int)property, value);
            }
        }

        /// <summary>
        /// 属性Cube
        /// </summary>
        public PropertyCube SelfCube
        {
            // Hands out the cube itself, so callers can change it directly without going through
            // the virtual methods above.
            get { return _selfCube; }
        }

        /// <summary>
        /// 顺序
        /// </summary>
        public int Sort
        {
            get
            {
                return _sort;
            }
        }

        #endregion

        #region IDisposable Support
        protected virtual void Dispose(Boolean disposing)
        {
            // disposedValue makes any later Dispose call a no-op.
            if (!this.disposedValue)
            {
                // The buff feature is disposed only on the explicit Dispose path. A call with
                // false only marks the object as disposed.
                if (disposing)
                {
                    _buffFeature.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object once it has been disposed.
            GC.SuppressFinalize(this);
        }

        private Boolean disposedValue = false;

        #endregion
    }
}
