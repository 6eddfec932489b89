/*
 * Runs a one-shot round trip in Unity's Start: an ArrayClass holding three FailClass items is
 * turned into a dictionary, packed against a protocol list that describes its faillist field, then
 * unpacked. The entry count, the packed byte length and the parsed count are logged at each step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Summoner;


public class MsgPackTest : MonoBehaviour
{
    [NonSerialized]
    ArrayClass array = null;
    [NonSerialized]
    List<ProtocolData> protocols = null;

    // Use this for initialization
    void Start()
    {
        // The entry names match the field names of ArrayClass and FailClass. A list reads its items
        // through subtype, here a "pack" of FailClass's fields.
        protocols = new List<ProtocolData>
        {
            new ProtocolData()
            {
                name = "faillist",
                type = "list",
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
        // Sorts entries by name with culture-sensitive string comparison; with the single
        // top-level entry here the order is unchanged.
        protocols.Sort((ProtocolData s1, ProtocolData s2) => { return s1.name.CompareTo(s2.name); });


        // Three items pair str "1" to "3" with number 1 to 3, filling both fields that the pack
        // subtype lists.
        array = new ArrayClass()
        {
            faillist = new FailClass[3] { new FailClass { str = "1", number = 1 }, new FailClass { str = "2", number = 2 }, new FailClass { str = "3", number = 3 }, }
        };

        var array_pack = MsgPackSerializer.ConvertToDictionary(array);
        Debug.Log(array_pack.Count);
        // The same sorted protocols list is passed to both Pack and Unpack.
        var array_datas = MsgPackSerializer.Pack(array_pack, this.protocols);
        Debug.Log(array_datas.Length);
        var parsedArray = MsgPackSerializer.Unpack(array_datas, this.protocols);
        Debug.Log(parsedArray.Count);
    }

    // Update is called once per frame
    void Update()
    {
    }
}

public class FailClass
{
    public string str;
    public int number;
}

public class ArrayClass
{
    [NonSerialized]
    public FailClass[] faillist;
}
