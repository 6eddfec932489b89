/*
 * Base for controllers that own an optional model and view. Start, Update and End each forward the
 * call to the model first and then to the view, and skip whichever is null. Subclasses set _model
 * and _view in their constructors and call these base methods from their overrides.
 */
using System;

namespace CatProject
{
    public abstract class BaseController : IController,IDisposable
    {
        protected IModel _model = null;
        protected IView _view = null;
        public BaseController() { }

        #region Method(Override)
        public virtual void Start()
        {
            if (_model != null)
            {
                _model.Start();
            }
            if (_view != null)
            {
                _view.Start();
            }
        }

        public virtual void Update()
        {
            if (_model != null)
            {
                _model.Update();
            }
            if (_view != null)
            {
                _view.Update();
            }
        }

        public virtual void End()
        {
            if (_model != null)
            {
                _model.End();
            }
            if (_view != null)
            {
                _view.End();
            }
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// The flag turns repeated calls into no-ops. The disposing branch is empty, so subclasses
        /// release their own resources and then call this.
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
