/*
 * Loads protocol definitions on demand into a lazily created singleton. A config named "protocols"
 * lists further config names, and each of those is loaded synchronously through AssetManager,
 * parsed into a ProtocolFeature and stored under its listed name. The classes below give the JSON
 * shapes: ProtocolJson for the list, and ProtocolModule, ProtocolFormat and ProtocolData for each
 * definition, where SubType nests further types.
 */
using System;
using System.Collections.Generic;


namespace Summoner
{
  public class ProtocolManager
  {
    const string ProtoJsonName = "protocols";
    static ProtocolManager _instance = null;
    public static ProtocolManager instance
    {
      get 
      {
        // The instance is created on first access.
        if(_instance == null)
        {
          _instance = new ProtocolManager();
        }
        return _instance; 
      }
    }

    Dictionary<string, ProtocolFeature> _group2proto = null;
    public ProtocolManager()
    {
      _group2proto = new Dictionary<string, ProtocolFeature>();
    }

    public void Init()
    {
      var text = AssetManager.LoadConfigSync(ProtoJsonName);
      ProtocolJson content = JsonSerializer.UnpackJson<ProtocolJson>(text);
      foreach (var item in content.protocols)
      {
        var asset = AssetManager.LoadConfigSync(item);
        // Entries are keyed by the config name from the list, not by the group inside the file;
        // running Init again overwrites entries of the same name.
        _group2proto[item] = new ProtocolFeature(asset);
      }
    }

    public Dictionary<string, ProtocolFeature> Group2proto
    {
      get
      {
        // Loads on first access; if the list is empty, the map stays empty and every access loads
        // again.
        if(_group2proto.Count == 0)
        {
          Init();
        }
        return _group2proto;
      }
    }
  }

  public class ProtocolJson
  {
    public string[] protocols;
  }

  [Serializable]
  public class ProtocolModule
  {
    public string group;
    public int ver;
    public ProtocolFormat[] protocols;
  }

  [Serializable]
  public class ProtocolFormat
  {
    public int id;
    public string name;
    public bool secure;
    /// <summary>
    /// paramsc is read as the client format and paramss as the server format by ProtocolFeature.
    /// </summary>
    public List<ProtocolData> paramsc;
    public List<ProtocolData> paramss;

    public string dbpath_client;
    public List<string> dbparams_client;
    public string dbpath_server;
    public List<string> dbparams_server;
  }

  [Serializable]
  public class ProtocolData
  {
    public string name;
    public string type;
    public bool ignore = false;
    /// <summary>
    /// packinfo and subtype let a field describe nested fields, to any depth.
    /// </summary>
    public List<ProtocolData> packinfo;
    public SubType subtype;

    public string db_abspath;
    public List<string> dbparams;
  }

  public class SubType
  {
    public string type;
    public List<ProtocolData> packinfo;
    public SubType subtype;
  }

  ///<summary>系统通信信息常量定义文件
  ///</summary>
  public class CommonStatus
  {
    public int ver;
    public int groupId;
    public string groupName;
    public string[] status;
  }
}
