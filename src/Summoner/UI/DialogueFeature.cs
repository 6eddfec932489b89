/*
 * Queues dialogue messages and shows them one at a time under per-anchor container objects on the
 * UIRouter canvas. CreateDialogue builds the container for an anchor on first use, hooks the
 * module's onCallback to this feature and enqueues the message. Update, called by the owner each
 * frame, shows the next message when none is current and closes it once its lifeTime has elapsed.
 * A module callback closes the current message early, and End tears everything down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Summoner.UI {
    public class DialogueFeature : IDisposable {
        /// <summary>
        /// One layout root per anchor, created on first use and reused by every later message with
        /// that anchor.
        /// </summary>
        Dictionary<TextAnchor, RectTransform> _anchor2root = null;
        Queue<DialogueMessage> _msgQueue = null;

        /// <summary>
        /// Distinct item asset names passed to CreateDialogue, whose pools Clear empties; entries
        /// are never removed.
        /// </summary>
        List<string> _usedAssets = new List<string>();

        public DialogueFeature() {
            _anchor2root = new Dictionary<TextAnchor, RectTransform>();
            _msgQueue = new Queue<DialogueMessage>();
            _usedAssets = new List<string>();
        }
        
        /// <summary>
        /// Creates a child of canvasRect that fills it: anchors 0 to 1 with zero offsets stretch it
        /// to the canvas whatever its size. Upper and lower anchors get a vertical layout group,
        /// MiddleLeft and MiddleRight a horizontal one, both aligning children without resizing
        /// them. MiddleCenter gets no layout group.
        /// </summary>
        RectTransform CreateEmptyUI(string name, RectTransform canvasRect, TextAnchor anchor = TextAnchor.MiddleCenter) {
            RectTransform rectTransform = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rectTransform.sizeDelta = canvasRect.sizeDelta;
            rectTransform.SetParent(canvasRect);
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.localScale = Vector3.one;
            switch (anchor) {
                case TextAnchor.UpperLeft: 
                case TextAnchor.UpperCenter: 
                case TextAnchor.UpperRight: 
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    VerticalLayoutGroup verticalLayoutGroup = rectTransform.gameObject.AddComponent<VerticalLayoutGroup>();
                    verticalLayoutGroup.childAlignment = anchor;
                    verticalLayoutGroup.childControlHeight = false;
                    verticalLayoutGroup.childControlWidth = false;
                    verticalLayoutGroup.childForceExpandHeight = false;
                    verticalLayoutGroup.childForceExpandWidth = false;
                    break;

                case TextAnchor.MiddleLeft: 
                case TextAnchor.MiddleRight:
                    HorizontalLayoutGroup horizontalLayoutGroup = rectTransform.gameObject.AddComponent<HorizontalLayoutGroup>();
                    horizontalLayoutGroup.childAlignment = anchor;
                    horizontalLayoutGroup.childControlHeight = false;
                    horizontalLayoutGroup.childControlWidth = false;
                    horizontalLayoutGroup.childForceExpandHeight = false;
                    horizontalLayoutGroup.childForceExpandWidth = false;
                    break;
            }
            return rectTransform;
        }

        public void CreateDialogue(string itemAssetName, DialogueModuleBase module, Action<object> callback = null, TextAnchor anchor = TextAnchor.UpperCenter) {
            if (!_usedAssets.Contains(itemAssetName)) {
                _usedAssets.Add(itemAssetName);
            }
            if (!_anchor2root.ContainsKey(anchor)) {
                _anchor2root[anchor] = CreateEmptyUI(anchor.ToString(), UIRouter.Instance.CanvasRect, anchor);
            }
            // Plain assignment replaces any earlier handler on the module, leaving
            // OnDialogueCallback as its only listener.
            module.onCallback = OnDialogueCallback;
            _msgQueue.Enqueue(new DialogueMessage(itemAssetName, module, _anchor2root[anchor], callback));
        }

        /// <summary>
        /// Closes whichever message is current, not necessarily the module that called, and passes
        /// obj to the caller's callback; calls while nothing is current are ignored.
        /// </summary>
        private void OnDialogueCallback(object obj) {
            if (_curMsg != null) {
                ULogger.Log("Click Dialogue !");
                if (_curMsg.onCallback != null) {
                    _curMsg.onCallback(obj);
                }
                _curMsg.Module.onCallback -= OnDialogueCallback;
                _curMsg.Hide();
                _curMsg.Dispose();
                _curMsg = null;
            }
        }

        private DialogueMessage _curMsg = null;
        public void Update() {
            // A message is shown only after the previous one is gone, so messages appear strictly
            // in enqueue order.
            if (_msgQueue.Count > 0 && _curMsg == null) {
                _curMsg = _msgQueue.Dequeue();
                _curMsg.Show();
            }
            // A lifeTime of zero or less keeps the message until its module calls back. Example:
            // lifeTime 3 at 60 frames per second closes it after about 180 frames, and the
            // caller's callback receives null.
            if (_curMsg != null && _curMsg.Module.lifeTime > 0) {
                if (_curMsg.Module.timeTill < _curMsg.Module.lifeTime) {
                    _curMsg.Module.timeTill += Time.deltaTime;
                } else {
                    if (_curMsg.onCallback != null) {
                        _curMsg.onCallback(null);
                    }
                    _curMsg.Hide();
                    _curMsg.Dispose();
                    _curMsg = null;
                }
            }
        }

        /// <summary>
        /// Leaves queued messages and anchor roots in place.
        /// </summary>
        public void Clear()
        {
            if (_curMsg != null)
            {
                _curMsg.Hide();
                _curMsg.Dispose();
                _curMsg = null;
            }
            if (_usedAssets.Count > 0)
            {
                for (int i=0;i<_usedAssets.Count;i++)
                {
                    AssetManager.ClearObjectPool(_usedAssets[i]);
                }
            }
        }

        /// <summary>
        /// Destroys the anchor roots before Clear, and drops the messages still queued for them.
        /// </summary>
        public void End() {
            _msgQueue.Clear();
            List<TextAnchor> keys = new List<TextAnchor>(_anchor2root.Keys);
            foreach (TextAnchor key in keys) {
                GameObject.Destroy(_anchor2root[key].gameObject);
            }
            _anchor2root.Clear();
            this.Clear();
        }

        #region <<IDisposable Support>>
        private bool disposedValue = false;
        /// <summary>
        /// Only sets the disposed flag and releases nothing itself; the UI is removed by End.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                if (disposing) {
                }

                disposedValue = true;
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
