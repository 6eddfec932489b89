/*
 * Holds one message: its group, ver, pname, secure flag, payload dictionary and a callback that
 * takes a string and a dictionary.
 */
using System;
using System.Collections.Generic;

namespace Summoner
{
  public class MsgPacket
  {
    public int orderIndex = 0;
    public string group = "";
    public int ver = 0;
    public string pname = "";
    public bool secure = false;
    public IDictionary<string, object> data = null;

    public Action<string, IDictionary<string, object>> callback = null;
  }
}
