/*
 * Base of the data objects that controllers bind through SetModule. It keeps the item asset name
 * given at construction, and its own Dispose only marks the object as disposed.
 */
using System;

namespace Summoner.UI
{
    public abstract class LogicModuleBase : IDisposable
    {
        private string _itemAssetName = string.Empty;

        public LogicModuleBase(string itemAssetName = "")
        {
            this._itemAssetName = itemAssetName;
        }

        public string ItemAssetName
        {
            get
            {
                return _itemAssetName;
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only the flag is set here. Derived types may override this to release their own
        /// resources, and UIControllerBase.Dispose calls it on the bound module.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
