/*
 * Serializable data types describing packaged assets: AssetVessel stores them as a Unity asset,
 * and GameConfigInfo is the shape the loader parses from the asset-info JSON into its name map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
[Serializable]
public class AssetVessel : ScriptableObject
{
    [SerializeField]
    public List<AssetInfo> assetList = new List<AssetInfo>();

    [SerializeField]
    public List<RepeatAsset> repeatList = new List<RepeatAsset>();

    public string version = "0.1";
}
[Serializable]
public class RepeatAsset
{
    public string assetName = "";
    public List<AssetInfo> repeats = new List<AssetInfo>();
}
[Serializable]
public class AssetInfo
{
    public string assetName = string.Empty;
    public string type = string.Empty;
    public string Name = string.Empty;
    public int RamSize = 0;
    public int FileSize = 0;
    /// <summary>
    /// Excluded from JSON, so entries parsed at runtime carry no object reference; only serialized
    /// Unity data can fill it.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public UnityEngine.Object asset = null;

    public string pathInEditor = string.Empty;

    public string Md5 = string.Empty;
}
[Serializable]
public class GameConfigInfo
{
    public string version = "0.1";
    public RuntimePlatform platform = RuntimePlatform.Android;
    public SystemLanguage language = SystemLanguage.Chinese;
    public DefinitionLv definition = DefinitionLv.HD;
    public List<AssetInfo> assets = null;
}
}
