/*
 * Runs a round trip in Start: a sample MapClass is converted to a dictionary, packed to bytes with
 * a hand-built protocol list, then unpacked with that same list, logging a count or length after
 * each step. The protocol list describes the object's dict field, and its values as a pack of str
 * and number fields; both Pack and Unpack read this.protocols, so they share one schema.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Summoner;

public class MsgPackMapTest : MonoBehaviour
{
    /// <summary>
    /// Unity doesn't serialize or show this field in the inspector; it stays null until Start fills
    /// it.
    /// </summary>
    [NonSerialized]
    public MapClass map = null;
    [NonSerialized]
    public List<ProtocolData> protocols = null;

    // Use this for initialization
    void Start()
    {
        // The schema mirrors MapClass: one "map" field named dict whose values, through subtype,
        // are a "pack" of FailClass's str and number fields.
        protocols = new List<ProtocolData>
        {
            new ProtocolData()
            {
                name = "dict",
                type = "map",
                subtype = new SubType()
                {
                    type = "pack",
                    packinfo = new List<ProtocolData>()
                    {
                        new ProtocolData()
                        {
                            name = "str",
                            type = "string"
                        },
                        new ProtocolData()
                        {
                            name = "number",
                            type = "int"
                        }
                    }
                }
            }
        };
        // Orders top-level fields by name; with the single "dict" entry here it changes nothing.
        protocols.Sort((ProtocolData s1, ProtocolData s2) => { return s1.name.CompareTo(s2.name); });

        // Three entries, each value's str and number matching its key.
        map = new MapClass()
        {
            dict = new Dictionary<string, FailClass>()
            {
                { "one",  new FailClass(){str = "1" ,number = 1} },
                { "two",  new FailClass(){str = "2" ,number = 2} },
                { "three",new FailClass(){str = "3" ,number = 3} },
            }
        };

        // Logs the entry count of the converted dictionary.
        var map_pack = MsgPackSerializer.ConvertToDictionary(map);
        Debug.Log(map_pack.Count);
        var map_datas = MsgPackSerializer.Pack(map_pack, this.protocols);
        Debug.Log(map_datas.Length);
        // Unpacks with the same protocols used to pack, so the logged count can be compared with
        // the first.
        var parsedMap = MsgPackSerializer.Unpack(map_datas, this.protocols);
        Debug.Log(parsedMap.Count);
    }

    // Update is called once per frame
    void Update()
    {
    }
}

public class MapClass
{
    /// <summary>
    /// Excluded from Unity's own serialization only.
    /// </summary>
    [NonSerialized]
    public Dictionary<string, FailClass> dict;
}
