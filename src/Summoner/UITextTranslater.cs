/*
 * Keeps a UI Text showing the translation of one chosen sign and refreshes it when LocalizeUtil
 * raises its language-changed event. Awake finds the Text, subscribes, and asks LocalizeUtil to
 * switch to this component's language, which may fire the callback itself. SignList caches the
 * keys whose text has no {0} placeholder. Selected indexes into that list, and LocalWord
 * translates the selected sign. The cache is dropped on every language change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Summoner
{
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("Apple/UI Text Translater")]
    public class UITextTranslater : MonoBehaviour
    {
        [SerializeField]
        private Text _text = null;
        [SerializeField]
        private SystemLanguage _curLanuage = SystemLanguage.Unknown;
        [SerializeField]
        private int _selected = 0;
        private List<string> _signList = new List<string>();

        private void Awake()
        {
            if(_text == null)
            {
                _text = GetComponent<Text> ();
            }
            LocalizeUtil.Register (OnLanguageChanged);
            LocalizeUtil.ChangeLanguage(_curLanuage);
            // Refreshes directly because ChangeLanguage raises no event when the language is
            // already selected.
            if(Application.isPlaying)
            {
                OnLanguageChanged ();
            }
        }

        private void OnLanguageChanged()
        {
            // Dropping the cache forces SignList to re-read the new language's keys. An index past
            // the end of the new list falls back to the first sign; for example, Selected 7 with 5
            // signs becomes 0.
            _signList.Clear ();
            if(SignList.Count <= Selected)
            {
                _selected = 0;
            }
            if(_text != null)
            {
                _text.text = LocalWord;
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps the static singleton from calling into a destroyed component.
            LocalizeUtil.Unregister (OnLanguageChanged);
        }

        private void OnApplicationQuit()
        {
            LocalizeUtil.Unregister (OnLanguageChanged);
        }

        /// <summary>
        /// 所有标识
        /// </summary>
        public List<string> SignList
        {
            get
            {
                if(_signList.Count == 0)
                {
                    foreach(var entry in LocalizeUtil.Instance.Sign2Words)
                    {
                        // Keys whose text contains {0} are format templates, so they are left out
                        // of the selectable list.
                        if(!entry.Value.Contains("{0}"))
                        {
                            _signList.Add (entry.Key);
                        }
                    }
                }
                return _signList;
            }
        }

        /// <summary>
        /// 变更语言
        /// </summary>
        public SystemLanguage CurLanguage
        {
            get
            {
                return _curLanuage;
            }
            set
            {
                if(_curLanuage != value)
                {
                    _curLanuage = value;
                    // This changes the shared LocalizeUtil language, so every subscribed
                    // translater refreshes, not just this one.
                    LocalizeUtil.ChangeLanguage (value);
                }
            }
        }

        /// <summary>
        /// 变更标识
        /// </summary>
        public int Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if(_selected != value)
                {
                    _selected = value;
                    if(_text != null)
                    {
                        _text.text = LocalWord;
                    }
                }
            }
        }

        /// <summary>
        /// Empty while the language has no entries.
        /// </summary>
        public string Sign
        {
            get 
            {
                // With no entries, an empty string is returned instead of indexing an empty list.
                return SignList.Count == 0 ? string.Empty : SignList [Selected];
            }
        }

        public string LocalWord
        {
            get
            {
                return SignList.Count == 0 ? string.Empty : LocalizeUtil.Translate (Sign);
            }
        }
    }
}
