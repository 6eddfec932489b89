/*
 * Parses one protocol definition JSON text into a ProtocolModule and indexes its protocols by
 * name. Every lookup by name reads the dictionary directly, so an unknown pname throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace Summoner
{
  public class ProtocolFeature
  {
    private ProtocolModule _module = null;
    private IDictionary<string, ProtocolFormat> _name2protocol = new SortedDictionary<string, ProtocolFormat>();
    public ProtocolFeature(string text)
    {
      if (!string.IsNullOrEmpty(text))
      {
        _module = JsonSerializer.UnpackJson<ProtocolModule>(text);
        foreach (var protocolInfo in _module.protocols)
        {
          // If a name is repeated, the last entry wins.
          _name2protocol[protocolInfo.name] = protocolInfo;
        }
      }
      else
      {
        // Empty or null text throws at once, so no instance exists without a parsed module.
        throw new Exception("the protocol file content is empty~");
      }
    }

    public List<ProtocolData> GetClientProtocolFormat(string pname)
    {
      return _name2protocol[pname].paramsc;
    }

    public List<ProtocolData> GetServerProtocolFormat(string pname)
    {
      return _name2protocol[pname].paramss;
    }

    public bool UseSecure(string pname)
    {
      return _name2protocol[pname].secure;
    }

    public string Group
    {
      // Group and Ver come from the parsed module as a whole, not from any single protocol.
      get { return _module.group; }
    }


    public int Ver
    {
      get { return _module.ver; }
    }

    public ProtocolFormat getProtocolFormat(string pname)
    {
      return _name2protocol[pname];
    }
  }
}
