/*
 * Shows short-lived popup views grouped by screen position: each TextAnchor gets one root that
 * fills the canvas and stacks its popups with a layout group. PopupMessage records the asset name,
 * makes the root on first use under UIRouter.Instance.CanvasRect and adds a PopupMessage. Update
 * counts every message's lifeTime down by frame time and ends it at zero or below. End returns
 * live views, destroys the roots and empties the pools of every asset used, and Dispose runs End
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Summoner.UI
{
    public class UIPopupFeature : IDisposable
    {
        /// <summary>
        /// Roots are made lazily and kept until End, so each anchor has at most one.
        /// </summary>
        private Dictionary<TextAnchor, RectTransform> _anchor2root = null;
        private List<PopupMessage> _msgList = null;
        /// <summary>
        /// Every asset name shown, without duplicates, so Clear can empty each one's pool.
        /// </summary>
        private List<string> _usedAssets = new List<string>();
        private bool disposedValue = false;

        public UIPopupFeature()
        {
            _anchor2root = new Dictionary<TextAnchor, RectTransform>();
            _msgList = new List<PopupMessage>();
        }

        private RectTransform CreateEmptyUI(string name, RectTransform canvasRect, TextAnchor anchor = TextAnchor.UpperLeft)
        {
            RectTransform emptyUI = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            emptyUI.sizeDelta = canvasRect.sizeDelta;
            emptyUI.SetParent(canvasRect);
            // Stretch anchors with zero offsets make the root follow the canvas size.
            emptyUI.anchorMin = Vector2.zero;
            emptyUI.anchorMax = Vector2.one;
            emptyUI.offsetMin = Vector2.zero;
            emptyUI.offsetMax = Vector2.zero;
            emptyUI.localScale = Vector3.one;

            // Upper and lower anchors stack popups in a column, and middle left and right stack
            // them in a row; the layout groups leave child sizes alone. MiddleCenter gets no
            // layout group, so its popups keep the position PopupMessage gives them and can
            // overlap.
            switch (anchor)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    VerticalLayoutGroup vLayoutGroup = emptyUI.gameObject.AddComponent<VerticalLayoutGroup>();
                    vLayoutGroup.childAlignment = anchor;
                    vLayoutGroup.childControlHeight = false;
                    vLayoutGroup.childControlWidth = false;
                    vLayoutGroup.childForceExpandHeight = false;
                    vLayoutGroup.childForceExpandWidth = false;
                    break;
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleRight:
                    HorizontalLayoutGroup hLayoutGroup = emptyUI.gameObject.AddComponent<HorizontalLayoutGroup>();
                    hLayoutGroup.childAlignment = anchor;
                    hLayoutGroup.childControlHeight = false;
                    hLayoutGroup.childControlWidth = false;
                    hLayoutGroup.childForceExpandHeight = false;
                    hLayoutGroup.childForceExpandWidth = false;
                    break;
                default:
                    break;
            }

            return emptyUI;
        }

        public void PopupMessage(string assetname, LogicModuleBase module, TextAnchor anchor = TextAnchor.UpperCenter, float lifetime = 1.0f)
        {
            if (!_usedAssets.Contains(assetname))
            {
                _usedAssets.Add(assetname);
            }

            if (!_anchor2root.ContainsKey(anchor))
            {
                // The root is named after the anchor, e.g. "UpperCenter"; CanvasRect is null until
                // UIRouter.InitPanel has been given a RectTransform.
                _anchor2root[anchor] = CreateEmptyUI(anchor.ToString(), UIRouter.Instance.CanvasRect,anchor);
            }
            _msgList.Add(new PopupMessage(assetname, module, lifetime, _anchor2root[anchor]));
        }

        public void Update()
        {
            if (_msgList.Count > 0)
            {
                for (int i = 0; i < _msgList.Count; i++)
                {
                    // E.g. the default lifetime of 1.0 lasts about 60 frames at 60 frames per
                    // second.
                    _msgList[i].lifeTime -= Time.deltaTime;

                    if ( _msgList[i].lifeTime <= 0)
                    {
                        _msgList[i].End();
                        _msgList.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the message that slid into slot i
                        // from being skipped.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// The asset list is kept, so a later call empties the same pools again.
        /// </summary>
        public void Clear()
        {
            if (_usedAssets.Count > 0)
            {
                for (int i = 0; i < _usedAssets.Count; i++) 
                {
                    AssetManager.ClearObjectPool(_usedAssets[i]);
                }
            }
        }

        public void End()
        {
            // Live messages give their views back before the roots and pools go.
            foreach (var msg in _msgList)
            {
                msg.End();
            }
            _msgList.Clear();
            var list = new List<TextAnchor>(_anchor2root.Keys);
            foreach (var key in list)
            {
                UnityEngine.Object.Destroy(_anchor2root[key].gameObject);
            }
            _anchor2root.Clear();

            Clear();
        }

        #region IDisposable Support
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

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入上面的 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
