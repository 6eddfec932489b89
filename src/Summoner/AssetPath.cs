/*
 * Central table of static paths, URLs, config names and mode flags that the loaders consult to
 * decide where and how assets come from. The path getters are computed from Application values on
 * each read, while NetPath and UpdatePath can be set at runtime.
 */
#region Nameplace
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
#endregion
namespace Summoner
{
public class AssetPath
{
    static string _loadablepath = string.Empty;
    static string _readablepath = string.Empty;
    static string _buildpath = string.Empty;
    static string _netpath = "http://192.168.7.101:7888";

    static string _updatepath = "http://127.0.0.1:8080";
    public static bool UseResources = false;
    /// <summary>
    /// Captured once when the class is first used; UseResources is a plain flag that callers may
    /// set to switch loading to Resources.
    /// </summary>
    public static bool IsEditor = Application.isEditor;
    public static string LoadAsyncPath
    {
        get
        {
            // Builds an Android jar URL into the packaged assets folder; the shared field is
            // overwritten on each read, as LoadSyncPath also does.
            _loadablepath = "jar:file://" + Application.dataPath + "!/assets";
            return _loadablepath;
        }
    }

    public static string LoadSyncPath
    {
        get
        {
            _loadablepath = Application.dataPath + "!assets";
            return _loadablepath;
        }
    }
    public static string DocumentsPath
    {
        get
        {
            // Writable per-install folder; GetConfigLoadPath checks it first for config overrides.
            _readablepath = Application.persistentDataPath + "/Documents";
            return _readablepath;
        }
    }

    public static string TemporaryCachePath
    {
        get
        {
            return Application.temporaryCachePath;
        }
    }

    public static string NetPath
    {
        get
        {
            return _netpath;
        }
        set
        {
            _netpath = value;
        }
    }
    public static string UpdatePath
    {
        get
        {
            return _updatepath;
        }
        set
        {
            _updatepath = value;
        }
    }

    public static string AssetConfigName
    {
        get
        {
            return "AssetInfos";
        }
    }
    public static string StreamFolderName
    {
        get
        {
            return "StreamingAssets";
        }
    }
    public static string UIConfigName
    {
        get
        {
            return "UIConfigInfo";
        }
    }
    public static string PublishPath
    {
        get
        {
            // Takes the parent of the Assets folder and appends StreamingAssets, so /proj/Assets
            // gives /proj/StreamingAssets; backslashes become forward slashes so Windows paths
            // match.
            return Path.Combine(Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/')), StreamFolderName).Replace("\\", "/");
        }
    }
    public static string ConfigPath
    {
        get
        {
            return Path.Combine(Application.dataPath, "AssetConfig").Replace("\\", "/");
        }
    }
    public static string ResourcesPath
    {
        get
        {
            return Path.Combine(Application.dataPath, "Resources").Replace("\\", "/");
        }
    }

    public static string AssetVesselPath
    {
        get
        {
            return "Assets/AssetConfig/AssetVessel.asset";
        }
    }
    public static string CachePath
    {
        get
        {
            return Path.Combine(Application.dataPath, "CacheAssets").Replace("\\", "/");
        }
    }
    public static string StreamingAssetsPath
    {
        get
        {
            return Application.streamingAssetsPath;
        }
    }
}
}
