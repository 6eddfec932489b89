/*
 * Keeps HUD views that track points in the world, each stored under a name with its controller and
 * its FollowHudModuleBase. Each Update call converts every module's world Position into canvas
 * coordinates through the camera and places the view there, with the module's Offset added. A
 * controller whose holder is gone is disposed and dropped during Update. End and Dispose remove
 * every HUD and then clear the pool of every asset name that was ever added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Summoner.UI
{
    public class FollowHudController : IDisposable
    {
        private Camera _camera;
        /// <summary>
        /// Names are only ever added here, so End can clear the pools even of assets whose HUDs
        /// were already removed.
        /// </summary>
        private List<string> _usedAssets = null;
        private RectTransform _canvasRect = null;

        /// <summary>
        /// These two maps share their keys, and Update positions views only while both hold the
        /// same number of entries.
        /// </summary>
        private Dictionary<string, UIControllerBase> _name2controller = null;
        private Dictionary<string, FollowHudModuleBase> _name2module = null;

        public FollowHudController(Camera camera)
        {
            _usedAssets = new List<string>();
            _camera = camera;
            _canvasRect = UIRouter.Instance.CanvasRect;

            _name2controller = new Dictionary<string, UIControllerBase>();
            _name2module = new Dictionary<string, FollowHudModuleBase>();
        }

        #region public methods

        /// <summary>
        /// A name already in use is ignored, so the first controller and module stay. The asset
        /// name is still recorded for End.
        /// </summary>
        public void AddFollowHud(string assetName, string name, FollowHudModuleBase module)
        {
            if (!_usedAssets.Contains(assetName))
            {
                _usedAssets.Add(assetName);
            }
            if (!_name2controller.ContainsKey(name))
            {
                _name2controller[name] = CreateHudUIController(assetName, _canvasRect);
                _name2module[name] = module;
                // Both map entries exist before SetModule runs, so Update sees a matching pair.
                _name2controller[name].SetModule(module);
            }
        }

        //create ui to canvas
        private UIControllerBase CreateHudUIController(string assetName, Transform anchor)
        {
            BindingHolder holder = AssetManager.LoadGameObjectPooledSync(assetName).GetComponent<BindingHolder>();
            // No local position is set here, because Update overwrites anchoredPosition on every
            // call.
            holder.transform.SetParent(anchor);
            holder.GetComponent<RectTransform>().localScale = Vector3.one;
            // A view handed out again by the pool gets a new controller: the old one was disposed with it.
            if (holder.UIController.Holder == null)
            {
                holder.UIController = null;
            }
            return holder.UIController;
        }

        /// <summary>
        /// The module entry is removed first; disposing the controller returns its pooled object
        /// once.
        /// </summary>
        public void RemoveFollowHud(string name)
        {
            if (_name2controller.ContainsKey(name))
            {
                _name2module.Remove(name);
                _name2controller[name].Dispose();
                _name2controller.Remove(name);
            }

        }

        /// <summary>
        /// Only the controller's module is replaced. _name2module keeps the module given to
        /// AddFollowHud, so positioning still reads Position and Offset from that one.
        /// </summary>
        public void SetFollowHudModule(string name, LogicModuleBase module)
        {
            if (_name2controller.ContainsKey(name))
            {
                _name2controller[name].SetModule(module);
            }
        }

        public void Update()
        {
            if (_name2controller.Count > 0 && _name2controller.Count == _name2module.Count)
            {
                // The keys are copied because the loop may remove entries, and changing a
                // Dictionary while enumerating it throws.
                var names = new List<string>(_name2controller.Keys);
                for (int i = 0; i < names.Count; i++)
                {
                    if (_name2controller[names[i]].Holder != null)
                    {
                        _name2controller[names[i]].Holder.GetComponent<RectTransform>().anchoredPosition = GetPosOnScreen(_name2module[names[i]].Position) + _name2module[names[i]].Offset;
                    }
                    else
                    {
                        // A controller whose holder is gone is dropped here, with its module entry.
                        _name2controller[names[i]].Dispose();
                        _name2controller.Remove(names[i]);
                        _name2module.Remove(names[i]);
                    }
                }
            }
        }

        private Vector2 GetPosOnScreen(Vector3 position)
        {
            // Viewport coordinates run from 0 to 1. For a 1920x1080 canvas and a viewport point of
            // (0.75, 0.5), the result is (0.75*1920-960, 0.5*1080-540) = (480, 0), measured from
            // the canvas centre.
            Vector2 posScreen = _camera.WorldToViewportPoint(position);
            return new Vector2(posScreen.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x * 0.5f, posScreen.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f);

        }

        /// <summary>
        /// The offset is written into the module that is stored for the name, so it applies from
        /// the next Update.
        /// </summary>
        public void SetOffset(string name, Vector2 offset)
        {
            if (_name2module.ContainsKey(name))
            {
                _name2module[name].Offset = offset;
            }
        }

        public bool HasHudAlready(string name)
        {
            return _name2controller.ContainsKey(name);
        }

        /// <summary>
        /// Pools are cleared only when at least one HUD still exists. With an empty map, End leaves
        /// the pools untouched.
        /// </summary>
        public void End()
        {
            if (_name2controller.Count > 0)
            {
                var names = new List<string>(_name2controller.Keys);
                for (int i = 0; i < names.Count; i++)
                {
                    RemoveFollowHud(names[i]);
                }
                for (int i = 0; i < _usedAssets.Count; i++)
                {
                    AssetManager.ClearObjectPool(_usedAssets[i]);
                }
            }
        }

        #endregion
        #region IDisposable Support
        /// <summary>
        /// Makes a second Dispose do nothing, so End runs at most once through Dispose.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    End();
                }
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
