/*
 * Tests the MsgPack and JSON serializers: two scenes are played and their logs checked, then the
 * schema each scene's Start builds is read back and used to pack and unpack sample objects
 * directly. Schema packing takes a list of ProtocolData entries that name each field and its type,
 * with SubType describing list and map elements down to nested packs, and Unpack returns
 * dictionaries and object lists shaped by that schema. ConvertToDictionary turns an object's
 * fields into the SortedDictionary that Pack takes, while the schema-less Pack and Unpack<T>
 * round-trip a typed object.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Summoner;
using UnityEngine;
using Xunit;

public class SerializationTests
{
    private static string[] Logs(string output)
    {
        // Keeps only lines beginning with "[Log]", drops their first six characters (the tag and
        // the character after it) and trims a trailing carriage return.
        return output.Split('\n').Where(l => l.StartsWith("[Log]")).Select(l => l.Substring(6).TrimEnd('\r')).ToArray();
    }

    /// <summary>The schema the scene's Start builds.</summary>
    private static List<ProtocolData> SchemaOf<T>() where T : MonoBehaviour
    {
        // Starts from an empty scene, adds the component and runs one frame so its Start fills the
        // protocols field, which is then read by reflection whether it is public or not.
        Scene.New();
        T scene = new GameObject("scene").AddComponent<T>();
        Scene.Capture(() => Scene.Frames(1));
        return (List<ProtocolData>)typeof(T).GetField("protocols", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(scene);
    }

    private static FailClass[] Items()
    {
        // Builds new items on each call; the map test calls it three times and takes one element
        // from each.
        return new[] { new FailClass { str = "1", number = 1 }, new FailClass { str = "2", number = 2 }, new FailClass { str = "3", number = 3 } };
    }

    private static void AssertItem(object unpacked, string str, int number)
    {
        var item = (IDictionary<string, object>)unpacked;
        Assert.Equal(str, item["str"]);
        Assert.Equal(number, item["number"]);
    }

    [Fact]
    public void MsgPackTest_packs_and_unpacks_its_list_of_three_items()
    {
        string[] logs = Logs(Scene.Play("MsgPackTest", "--frames", "1"));
        Assert.Equal("1", logs[0]);
        // The middle log line must parse as a positive int, and the lines around it must both read
        // 1.
        Assert.True(int.Parse(logs[1]) > 0);
        Assert.Equal("1", logs[2]);

        List<ProtocolData> schema = SchemaOf<MsgPackTest>();
        // The object goes through ConvertToDictionary first because schema packing works on
        // dictionaries; the unpacked faillist is a list of dictionaries keyed by field name.
        byte[] bytes = MsgPackSerializer.Pack(MsgPackSerializer.ConvertToDictionary(new ArrayClass { faillist = Items() }), schema);
        var list = ((IList<IDictionary<string, object>>)MsgPackSerializer.Unpack(bytes, schema)["faillist"]).ToList();
        Assert.Equal(3, list.Count);
        for (int i = 0; i < 3; i++) AssertItem(list[i], (i + 1).ToString(), i + 1);
    }

    [Fact]
    public void MsgPackMapTest_packs_and_unpacks_its_map_of_three_items()
    {
        string[] logs = Logs(Scene.Play("MsgPackMapTest", "--frames", "1"));
        Assert.Equal("1", logs[0]);
        Assert.True(int.Parse(logs[1]) > 0);
        Assert.Equal("1", logs[2]);

        List<ProtocolData> schema = SchemaOf<MsgPackMapTest>();
        var map = new MapClass { dict = new Dictionary<string, FailClass> { { "one", Items()[0] }, { "two", Items()[1] }, { "three", Items()[2] } } };
        // The map comes back as a dictionary from each original key to that item's field
        // dictionary.
        var unpacked = (IDictionary<string, object>)MsgPackSerializer.Unpack(MsgPackSerializer.Pack(MsgPackSerializer.ConvertToDictionary(map), schema), schema)["dict"];
        Assert.Equal(3, unpacked.Count);
        AssertItem(unpacked["one"], "1", 1);
        AssertItem(unpacked["three"], "3", 3);
    }

    public class Hero
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public List<float> Stats { get; set; }
    }

    [Fact]
    public void MsgPackSerializer_round_trips_an_object()
    {
        var hero = new Hero { Name = "Ixla", Level = 3, Stats = new List<float> { 1.5f, 2f } };
        // With no schema, Pack and Unpack<T> carry the properties by themselves, including a
        // List<float>.
        Hero back = MsgPackSerializer.Unpack<Hero>(MsgPackSerializer.Pack(hero));
        Assert.Equal("Ixla", back.Name);
        Assert.Equal(3, back.Level);
        Assert.Equal(new List<float> { 1.5f, 2f }, back.Stats);
    }

    public class Badge
    {
        public string Name;
        public int Level;
    }

    [Fact]
    public void MsgPackSerializer_packs_nested_lists_and_maps_a_plain_pack_and_every_field_type()
    {
        // A nested schema with one int field, used for the pack elements inside maps; hero has no
        // packinfo and is given a Badge, whose public fields come back as a dictionary.
        var pack = new List<ProtocolData> { new ProtocolData { name = "v", type = "int" } };
        var schema = new List<ProtocolData>
        {
            new ProtocolData { name = "maps", type = "list", subtype = new SubType { type = "map", subtype = new SubType { type = "pack", packinfo = pack } } },
            new ProtocolData { name = "grid", type = "list", subtype = new SubType { type = "list", subtype = new SubType { type = "int" } } },
            new ProtocolData { name = "tags", type = "map", subtype = new SubType { type = "map", subtype = new SubType { type = "string" } } },
            new ProtocolData { name = "hero", type = "pack" },
            new ProtocolData { name = "b", type = "bool" },
            new ProtocolData { name = "d", type = "double" },
            new ProtocolData { name = "f", type = "float" },
            new ProtocolData { name = "l", type = "long" },
            new ProtocolData { name = "names", type = "list", subtype = new SubType { type = "string" } },
            new ProtocolData { name = "scores", type = "map", subtype = new SubType { type = "int" } },
            new ProtocolData { name = "y", type = "byte" },
        };
        var values = new Dictionary<string, object>
        {
            ["maps"] = new object[]
            {
                new Dictionary<string, object> { ["a"] = new Dictionary<string, object> { ["v"] = 1 } },
                new Dictionary<string, object> { ["b"] = new Dictionary<string, object> { ["v"] = 2 } },
            },
            ["b"] = true, ["d"] = 2.5, ["f"] = 1.25f, ["l"] = 1L << 40, ["y"] = (byte)9,
            ["names"] = new[] { "x", "y" },
            ["scores"] = new Dictionary<string, object> { ["p"] = 4 },
            ["grid"] = new object[] { new[] { 1, 2 }, new[] { 3 } },
            ["tags"] = new Dictionary<string, object> { ["t"] = new Dictionary<string, object> { ["k"] = "v" } },
            ["hero"] = new Badge { Name = "Ann", Level = 3 },
        };
        IDictionary<string, object> back = MsgPackSerializer.Unpack(MsgPackSerializer.Pack(values, schema), schema);
        var maps = (IList<object>)back["maps"];
        Assert.Equal(new[] { "a" }, ((IDictionary<string, object>)maps[0]).Keys);
        Assert.Equal(new[] { "b" }, ((IDictionary<string, object>)maps[1]).Keys);
        Assert.Equal(2, ((IDictionary<string, object>)((IDictionary<string, object>)maps[1])["b"])["v"]);
        Assert.Equal(true, back["b"]);
        Assert.Equal(2.5, back["d"]);
        Assert.Equal(1.25f, back["f"]);
        // 1L << 40 is 1,099,511,627,776, beyond the int range, so this checks the long field.
        Assert.Equal(1L << 40, back["l"]);
        Assert.Equal((byte)9, back["y"]);
        Assert.Equal(new object[] { "x", "y" }, (IList<object>)back["names"]);
        Assert.Equal(4, ((IDictionary<string, object>)back["scores"])["p"]);
        Assert.Equal(new object[] { 3 }, (IList<object>)((IList<object>)back["grid"])[1]);
        Assert.Equal("v", ((IDictionary<string, object>)((IDictionary<string, object>)back["tags"])["t"])["k"]);
        Assert.Equal("Ann", ((IDictionary<string, object>)back["hero"])["Name"].ToString());
    }

    public class Loadout
    {
        public Badge[] badges;
        public int[] levels;
        public Badge[] spare;
        public Dictionary<string, int> scores;
        public int z;
    }

    [Fact]
    public void MsgPackSerializer_converts_plain_arrays_and_maps_and_packs_lists_of_plain_packs()
    {
        var schema = new List<ProtocolData>
        {
            new ProtocolData { name = "badges", type = "list", subtype = new SubType { type = "pack" } },
            new ProtocolData { name = "levels", type = "list", subtype = new SubType { type = "int" } },
            new ProtocolData { name = "scores", type = "map", subtype = new SubType { type = "int" } },
            new ProtocolData { name = "z", type = "int" },
        };
        var loadout = new Loadout { badges = new[] { new Badge { Name = "Ann", Level = 3 } }, levels = new[] { 1, 2 }, scores = new Dictionary<string, int> { ["p"] = 4 }, z = 7 };
        SortedDictionary<string, object> values = MsgPackSerializer.ConvertToDictionary(loadout);
        // A null array field stays in the dictionary as null; spare has no schema entry, and
        // packing still succeeds with it present.
        Assert.Null(values["spare"]);
        IDictionary<string, object> back = MsgPackSerializer.Unpack(MsgPackSerializer.Pack(values, schema), schema);
        Assert.Equal("Ann", ((IDictionary<string, object>)((IList<object>)back["badges"])[0])["Name"].ToString());
        Assert.Equal(new object[] { 1, 2 }, (IList<object>)back["levels"]);
        Assert.Equal(4, ((IDictionary<string, object>)back["scores"])["p"]);
        Assert.Equal(7, back["z"]);
    }

    [Fact]
    public void MsgPackSerializer_reports_a_missing_property()
    {
        var schema = new List<ProtocolData> { new ProtocolData { name = "a", type = "int" }, new ProtocolData { name = "b", type = "string" } };
        // Packs with a schema that has only a, then unpacks with one that also expects b; the
        // error message must name 'b'.
        byte[] onlyA = MsgPackSerializer.Pack(new Dictionary<string, object> { ["a"] = 1 }, new List<ProtocolData> { schema[0] });
        var e = Assert.ThrowsAny<System.Exception>(() => MsgPackSerializer.Unpack(onlyA, schema));
        Assert.Contains("'b'", e.Message);
    }

    public class Settings
    {
        public string title;
        public int[] levels;
    }

    [Fact]
    public void JsonSerializer_packs_to_files_and_strips_comments()
    {
        // The text holds a block comment, a line comment and a string containing //, which must
        // survive, so comment stripping has to leave string contents alone.
        string text = "{ /* block */ \"title\": \"a // not a comment\", // line\n \"levels\": [1, 2] }";
        Settings parsed = Summoner.JsonSerializer.UnpackJson<Settings>(text);
        Assert.Equal("a // not a comment", parsed.title);
        Assert.Equal(new[] { 1, 2 }, parsed.levels);

        string dir = Path.Combine(Path.GetTempPath(), "summoner-json-" + System.Guid.NewGuid().ToString("N"));
        // Writes to a new temporary folder under the name settings and reads the file back;
        // comparing the two PackJson outputs checks the round trip without going field by field.
        Summoner.JsonSerializer.PackJsonToFile(dir, parsed, "settings");
        Settings back = Summoner.JsonSerializer.UnpackJsonFromFile<Settings>(dir, "settings");
        Assert.Equal(Summoner.JsonSerializer.PackJson(parsed), Summoner.JsonSerializer.PackJson(back));
        Directory.Delete(dir, true);
    }
}
