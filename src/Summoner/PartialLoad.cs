using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Summoner
{
    /// <summary>
    /// One download of PartialLoadMgr's queue: the url is fetched into the temporary path, then
    /// moved to the documents path. The Md5 names the asset's version, so it keys the request past
    /// any cached copy; a bundle and its manifest share one. A failed download stops the queue
    /// there: onLoaded does not run, so the saved UpdateList stays for the next start to resume.
    /// </summary>
    public class PartialLoad
    {
        string _url;
        string _tmpPath;
        string _documentsPath;
        string _md5;
        Action _onLoaded;

        public PartialLoad(string url, string tmpPath, string documentsPath, string md5, Action onLoaded)
        {
            _url = url;
            _tmpPath = tmpPath;
            _documentsPath = documentsPath;
            _md5 = md5;
            _onLoaded = onLoaded;
        }

        public IEnumerator Download()
        {
            WWW www = new WWW(string.IsNullOrEmpty(_md5) ? _url : _url + "?v=" + _md5);
            while (!www.isDone)
                yield return null;
            if (!string.IsNullOrEmpty(www.error))
            {
                ULogger.LogError(string.Format("Download {0} failed: {1}", _url, www.error));
                www.Dispose();
                yield break;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_tmpPath));
            File.WriteAllBytes(_tmpPath, www.bytes);
            Directory.CreateDirectory(Path.GetDirectoryName(_documentsPath));
            File.Copy(_tmpPath, _documentsPath, true);
            File.Delete(_tmpPath);
            www.Dispose();
            if (_onLoaded != null)
                _onLoaded();
        }
    }
}
