/*
 * Holds a process-wide table that maps sign keys to text in the selected language, loaded from
 * configuration tables through DBMgr. ChangeLanguage clears the lookup dictionary, loads the rows
 * of the matching table into _transList as TransPair entries, and then raises onLangChanged.
 * Sign2Words rebuilds the dictionary from _transList lazily on its first read after a clear, and
 * Translate looks keys up in it. All static members go through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Summoner.DB;
using LiteDB;

namespace Summoner
{
    public class LocalizeUtil
    {
        [NonSerialized]
        private SystemLanguage _selectlanguage = SystemLanguage.Unknown;
        [SerializeField]
        private List<TransPair> _transList = null;
        [NonSerialized]
        private Dictionary<string, string> _sign2words = null;
        [SerializeField]
        private List<string> _signList = null;


        public LocalizeUtil()
        {
            // Every construction overwrites the static instance, so creating a second LocalizeUtil
            // replaces the one the static members use.
            _instance = this;
            _sign2words = new Dictionary<string, string> ();
            _transList = new List<TransPair> ();
            _signList = new List<string> ();
        }

        private event Action onLangChanged = null;

        /// <summary>
        /// 订阅改变语言事件
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void Register(Action callback)
        {
            // Going through Instance creates the singleton if it does not exist yet, so
            // subscribers can register before any language is loaded.
            Instance.onLangChanged += callback;
        }

        /// <summary>
        /// 取消订阅改变语言事件
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void Unregister(Action callback)
        {
            if(Instance.onLangChanged != null)
            {
                Instance.onLangChanged -= callback;
            }
        }

        /// <summary>
        /// 改变语言
        /// </summary>
        /// <param name="language">目标语言.</param>
        public static void ChangeLanguage(SystemLanguage language = SystemLanguage.ChineseSimplified)
        {
            // Selecting the current language again does nothing and raises no event; on a fresh
            // instance this also holds for Unknown.
            if(Instance._selectlanguage != language)
            {
                Instance._selectlanguage = language;
                // Clearing the dictionary is what makes Sign2Words rebuild from the new list on
                // its next read.
                Instance._sign2words.Clear ();
                Instance._transList.Clear ();
                switch (language) {
                case SystemLanguage.English:
                    ILiteCollection<LanguageENDef> en_collect = DBMgr.GetConfigTableCollection<LanguageENDef>("LanguageEN");

                    foreach (LanguageENDef entry in en_collect.FindAll())
                    {
                        Instance._transList.Add (new TransPair () { Name = entry.LanguageID, Local = entry.EN });
                    }

                    break;
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    ILiteCollection<LanguageSCHDef> sch_collect = DBMgr.GetConfigTableCollection<LanguageSCHDef>("LanguageSCH");

                    foreach (LanguageSCHDef entry in sch_collect.FindAll())
                    {
                        Instance._transList.Add (new TransPair () { Name = entry.LanguageID, Local = entry.SCH });
                    }

                    break;
                // Any language other than English or Chinese leaves both tables empty, so every
                // Translate then returns the not-found text.
                default:
                    break;
                }
                // Raised after the new rows are loaded, so subscribers that read Sign2Words see
                // the new language.
                if(Instance.onLangChanged != null)
                {
                    Instance.onLangChanged ();
                }
            }
        }

        /// <summary>
        /// 翻译
        /// </summary>
        /// <returns>The translate.</returns>
        /// <param name="sign">Sign.</param>
        public static string Translate(string sign)
        {
            if(Instance.Sign2Words.ContainsKey(sign))
            {
                return Instance.Sign2Words [sign];
            }
            // A missing key returns a visible marker instead of throwing; for example,
            // Translate("Title") gives "Title Not Exist !".
            return string.Format ("{0} Not Exist !", sign);
        }

        /// <summary>
        /// 终结化模块对象
        /// </summary>
        private void End()
        {
            Instance._sign2words.Clear ();
            Instance._signList.Clear ();
            Instance._transList.Clear ();
        }

        public Dictionary<string, string> Sign2Words
        {
            get
            {
                // Rebuilds only while the dictionary is empty, so an empty language repeats the
                // scan on every read. Rows that share a Name keep the last Local, because indexed
                // assignment overwrites.
                if(_sign2words.Count == 0)
                {
                    foreach(var entry in _transList)
                    {
                        _sign2words[entry.Name] = entry.Local;
                    }
                }
                return _sign2words;
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static LocalizeUtil Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new LocalizeUtil ();
                }
                return _instance;
            }
        }

        private static LocalizeUtil _instance = null;

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    End ();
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

    /// <summary>
    /// Trans pair.
    /// </summary>
    [Serializable]
    public class TransPair
    {
        /// <summary>
        /// Name is the sign used as the dictionary key; Local is the translated text.
        /// </summary>
        [SerializeField]
        public string Name { get; set; }
        [SerializeField]
        public string Local { get; set; }
    }

}
