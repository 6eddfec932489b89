/*
 * Exercises DBMgr's cache, configuration and profile stores, the LiteDBUnity wrapper, the
 * generated Avro records and the localisation helpers that read the configuration tables. Most
 * tests start from OpenDatabase, which builds a World, installs a fresh global BsonMapper, clears
 * the DBMgr singleton by reflection and runs frames until the asynchronous Init callback reports
 * success. Persistence checks dispose the manager first, then create and initialise a new DBMgr
 * and read the values back. Every test that opens the database disposes DBMgr.Instance before its
 * World is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avro.IO;
using Avro.Specific;
using LiteDB;
using Summoner;
using Summoner.DB;
using TestAvro;
using Xunit;

public class DatabaseTests
{
    /// <summary>
    /// A plain class with two auto-properties, stored as a mapped value in the cache, in the
    /// profile and in a LiteDB collection.
    /// </summary>
    public class Pet
    {
        public string Name { get; set; }
        public int Age { get; set; }
    }

    /// <summary>A started world with the configuration database opened through DBMgr.</summary>
    internal static World OpenDatabase()
    {
        var world = new World();
        world.InitAssets();
        // The mapper is process-wide, and each test's DBMgr registers its Avro types on it anew.
        BsonMapper.Global = new BsonMapper();
        // Sets the private static _instance field to null so this test does not start from a
        // manager left by an earlier test; if that field is renamed, GetField returns null and
        // this line throws.
        typeof(DBMgr).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // Stays null until Init's callback runs, so the wait below can tell an unfinished open
        // apart from a false result.
        bool? opened = null;
        // Capture keeps the console output printed while the database opens out of the test
        // output.
        Scene.Capture(() =>
        {
            DBMgr.Instance.Init(ok => opened = ok);
            // Init reports through a callback, so frames are run until the callback has set
            // opened, with Scene.Until's ten-second limit as the bound.
            Scene.Until(() => opened != null);
        });
        Assert.True(opened);
        return world;
    }

    [Fact]
    public void DBMgr_opens_the_downloaded_configuration_and_the_profile()
    {
        using (var world = OpenDatabase())
        {
            // Opening leaves config.txt and profile.txt in the documents folder, and the Buff
            // table holds four rows.
            Assert.True(File.Exists(Path.Combine(AssetPath.DocumentsPath, "config.txt")));
            Assert.True(File.Exists(Path.Combine(AssetPath.DocumentsPath, "profile.txt")));
            Assert.Equal(4, DBMgr.GetConfigTableCollection<BuffDef>("Buff").Count());
            // The first manager is disposed before a second is created and initialised without a
            // callback, and that second manager still finds the Buff row with id "1".
            DBMgr.Instance.Dispose();

            new DBMgr().Init();
            Assert.Equal("Heal", DBMgr.GetConfigTableValue<BuffDef>("1").Name);
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void Cache_values_round_trip_on_paths_and_report_changes()
    {
        using (var world = OpenDatabase())
        {
            // Every SetCacheValue call reports its full path to the registered handler in call
            // order, including writes into an element of a list or document, as the final
            // assertion checks.
            var changed = new List<string>();
            DBMgr.RegisterValueChangedEvent(changed.Add);
            DBMgr.SetCacheValue("hero.1.name", "Ixla");
            DBMgr.SetCacheValue("hero.1.level", 7);
            DBMgr.SetCacheValue("hero.1.pet", new Pet { Name = "Tia", Age = 2 });
            // The containers are written first as BsonArray and BsonDocument so the bracket paths
            // below have something to write into.
            DBMgr.SetCacheValue<BsonValue>("hero.1.items", new BsonArray { 1, 2 });
            // Index 3 lies past the end of the two-element array, yet it reads back as 9 below, so
            // a write past the end grows the array.
            DBMgr.SetCacheValue("hero.1.items[3]", 9);
            DBMgr.SetCacheValue<BsonValue>("hero.1.bag", new BsonDocument());
            // For a document, the bracket holds a key rather than an index.
            DBMgr.SetCacheValue("hero.1.bag[gem]", 5);
            // A List<string> can be read back whole or one element at a time by index, as the
            // asserts below show.
            DBMgr.SetCacheValue("hero.1.tags", new List<string> { "brave", "quick" });

            Assert.Equal("Ixla", DBMgr.GetCacheValue<string>("hero.1.name"));
            Assert.Equal(7L, DBMgr.GetCacheValue<long>("hero.1.level"));
            Assert.Equal("Tia", DBMgr.GetCacheValue<Pet>("hero.1.pet").Name);
            Assert.Equal(9, DBMgr.GetCacheValue<int>("hero.1.items[3]"));
            Assert.Equal(5, DBMgr.GetCacheValue<int>("hero.1.bag[gem]"));
            Assert.Equal("quick", DBMgr.GetCacheValue<string>("hero.1.tags[1]"));
            Assert.Equal(new List<string> { "brave", "quick" }, DBMgr.GetCacheValue<List<string>>("hero.1.tags"));
            Assert.Equal(new[] { "hero.1.name", "hero.1.level", "hero.1.pet", "hero.1.items", "hero.1.items[3]", "hero.1.bag", "hero.1.bag[gem]", "hero.1.tags" }, changed);
            // Unregistering works with a new method-group delegate because delegates for the same
            // instance method on the same target compare equal.
            DBMgr.UnregisterValueChangedEvent(changed.Add);
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void Cache_paths_read_a_missing_step_as_default_and_build_missing_containers()
    {
        using (var world = OpenDatabase())
        {
            // Sets up a scalar at the root, a scalar under a, and a one-key document under a, so
            // the reads and writes below can step into each kind.
            DBMgr.SetCacheValue("top", 1);
            DBMgr.SetCacheValue("a.x", 2);
            DBMgr.SetCacheValue<BsonValue>("a.bag", new BsonDocument { ["gem"] = 5 });
            // A path through a missing key, or an index under a missing root, reads as the type's
            // default instead of throwing.
            Assert.Equal(0, DBMgr.GetCacheValue<int>("a.missing.top"));
            Assert.Equal(0, DBMgr.GetCacheValue<int>("nothing[1]"));
            // Stepping from the scalar stored at gem to a further name also reads as the default,
            // here null for string.
            Assert.Null(DBMgr.GetCacheValue<string>("a.bag[gem].name"));
            // The writes are captured so the error lines they print can be counted.
            string log = Scene.Capture(() =>
            {
                // This write and the one through a.bag[gem] try to descend below a scalar; they
                // are the two that log "[Error] No more property", and the asserts below show both
                // scalars unchanged.
                DBMgr.SetCacheValue("a.x.deeper", 3);
                // Writes under missing roots build the containers they need on the way, so these
                // three values read back below.
                DBMgr.SetCacheValue("nothing[1]", 4);
                DBMgr.SetCacheValue("a.bag[gem].deeper", 5);
                DBMgr.SetCacheValue("slots[2].gem", 6);
                DBMgr.SetCacheValue("box[lid].color", "red");
            });
            Assert.Equal(2, log.Split('\n').Count(l => l.StartsWith("[Error] No more property")));
            Assert.Equal(2, DBMgr.GetCacheValue<int>("a.x"));
            Assert.Equal(5, DBMgr.GetCacheValue<int>("a.bag[gem]"));
            Assert.Equal(4, DBMgr.GetCacheValue<int>("nothing[1]"));
            Assert.Equal(6, DBMgr.GetCacheValue<int>("slots[2].gem"));
            // Another index in the array built by the slots write reads as 0, the default.
            Assert.Equal(0, DBMgr.GetCacheValue<int>("slots[5].gem"));
            Assert.Equal("red", DBMgr.GetCacheValue<string>("box[lid].color"));
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void Config_values_read_and_write_by_table_id_and_field()
    {
        using (var world = OpenDatabase())
        {
            // A whole row comes back as the generated BuffDef by its id, and the same row can be
            // read one field at a time with a Table.id.Field path.
            BuffDef regen = DBMgr.GetConfigTableValue<BuffDef>("2");
            Assert.Equal("Regen", regen.Name);
            Assert.Equal(2, regen.Duration);
            Assert.Equal("Poison", DBMgr.GetConfigValue<string>("Buff.3.Name"));
            Assert.Equal(-10, DBMgr.GetConfigValue<int>("Buff.3.Amount"));
            // The same stored number converts to either int or long, as the caller asks.
            Assert.Equal(-10L, DBMgr.GetConfigValue<long>("Buff.3.Amount"));
            // A missing id gives null for a whole row and the default for a field.
            Assert.Null(DBMgr.GetConfigTableValue<BuffDef>("9"));
            Assert.Equal(0, DBMgr.GetConfigValue<int>("Buff.9.Amount"));
            Assert.Equal(new[] { "Heal", "Regen", "Poison", "Haste" }, DBMgr.GetConfigTableCollection<BuffDef>("Buff").FindAll().Select(b => b.Name));
            // Language tables follow the same pattern; row 4 of LanguageSCH carries the key
            // ui_welcome that the localisation test translates.
            Assert.Equal("Start", DBMgr.GetConfigValue<string>("LanguageEN.3.EN"));
            Assert.Equal("ui_welcome", DBMgr.GetConfigTableValue<LanguageSCHDef>("4").LanguageID);

            // A field write replaces one value in a row and is visible to the next read.
            DBMgr.SetConfigValue("Buff.3.Name", "Venom");
            DBMgr.SetConfigValue("Buff.3.Amount", -12);
            Assert.Equal("Venom", DBMgr.GetConfigValue<string>("Buff.3.Name"));
            Assert.Equal(-12, DBMgr.GetConfigValue<int>("Buff.3.Amount"));
            // A list can be written into a field and then read back one element at a time.
            DBMgr.SetConfigValue("Buff.3.Targets", new List<int> { 1, 2 });
            Assert.Equal(2, DBMgr.GetConfigValue<int>("Buff.3.Targets[1]"));
            // The whole row is written twice to the same path; the repeat does not throw, and the
            // row read back carries the edited Amount.
            regen.Amount = 6;
            DBMgr.SetConfigValue("Buff.2", regen);
            DBMgr.SetConfigValue("Buff.2", regen);
            Assert.Equal(6, DBMgr.GetConfigTableValue<BuffDef>("2").Amount);
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void Profile_values_survive_a_new_start()
    {
        using (var world = OpenDatabase())
        {
            // Profile writes accept plain classes, Avro records, strings, ints and lists, all
            // under one player.me path.
            DBMgr.SetProfileValue("player.me.pet", new Pet { Name = "Tia", Age = 2 });
            var tweet = new MyTestData { id = 5, username = "ixla", tweet = "hi", tweet_id = 1 };
            DBMgr.SetProfileValue("player.me.tweet", tweet);
            // Writing the Avro record a second time to an existing path must also succeed.
            DBMgr.SetProfileValue("player.me.tweet", tweet);
            DBMgr.SetProfileValue("player.me.title", "Captain");
            // The overload with separate segments writes to the same place as the dotted path
            // player.me.gold, which is where it is read back.
            DBMgr.SetProfileValue("player", "me", "gold", 120);
            DBMgr.SetProfileValue("player.me.bag", new List<int> { 3, 4 });
            // The values are read through a second, newly initialised manager, so they must have
            // been kept beyond the first one.
            DBMgr.Instance.Dispose();

            new DBMgr().Init();
            Assert.Equal(2, DBMgr.GetProfileValue<Pet>("player.me.pet").Age);
            // Reads also accept the separate-segment form.
            Assert.Equal("ixla", DBMgr.GetProfileValue<MyTestData>("player", "me", "tweet").username);
            Assert.Equal("Captain", DBMgr.GetProfileValue<string>("player.me.title"));
            Assert.Equal(120, DBMgr.GetProfileValue<int>("player.me.gold"));
            Assert.Equal(4, DBMgr.GetProfileValue<int>("player.me.bag[1]"));
            Assert.Equal(new List<int> { 3, 4 }, DBMgr.GetProfileValue<List<int>>("player.me.bag"));
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void LiteDBUnity_keeps_collections_indexes_and_files()
    {
        // Uses a temporary folder of its own; the finally block disposes the database before
        // deleting the folder.
        string dir = Path.Combine(Path.GetTempPath(), "summoner-lite-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var db = new LiteDBUnity();
        db.InitDB(Path.Combine(dir, "test.db"));
        try
        {
            db.Insert("pets", new Pet { Name = "Tia", Age = 2 });
            // Insert returns the new document's id, which Update uses below.
            BsonValue id = db.Insert("pets", new Pet { Name = "Rex", Age = 5 });
            // Upsert with the explicit id 99 inserts a third document.
            db.Upsert("pets", new BsonValue(99), new Pet { Name = "Ori", Age = 9 });
            Assert.True(db.Update("pets", id, new Pet { Name = "Rex", Age = 6 }));
            Assert.Equal(3, db.Count<Pet>("pets"));
            // After the update the ages are 2, 6 and 9, so two are above 5, Max gives 9 and Min
            // gives 2.
            Assert.Equal(2, db.Count<Pet>("pets", p => p.Age > 5));
            Assert.Equal(1, db.Count<Pet>("pets", Query.EQ("Name", "Tia")));
            Assert.Equal("Rex", db.FindOne<Pet>("pets", p => p.Age == 6).Name);
            // GT is strict, so the document aged 6 is excluded and only the one aged 9 is left.
            Assert.Equal(new[] { "Ori" }, db.Find<Pet>("pets", Query.GT("Age", 6)).Select(p => p.Name));
            Assert.Equal(9, db.Max<Pet>("pets", "Age").AsInt32);
            Assert.Equal(2, db.Min<Pet, int>("pets", p => p.Age).AsInt32);

            // GetIndexes returns BSON documents whose name field holds the indexed field; dropping
            // the index leaves the documents untouched, as the count shows.
            db.EnsureIndex<Pet>("pets", "Name");
            Assert.Contains("Name", db.GetIndexes<Pet>("pets").Select(i => i["name"].AsString));
            db.DropIndex<Pet>("pets", "Name");
            Assert.DoesNotContain("Name", db.GetIndexes<Pet>("pets").Select(i => i["name"].AsString));
            Assert.Equal(3, db.Count<Pet>("pets"));

            // Delete by predicate returns how many documents it removed.
            Assert.Equal(1, db.Delete<Pet>("pets", p => p.Name == "Tia"));
            Assert.Equal(2, db.Count<Pet>("pets"));

            // The two uploads have different id prefixes, so Find with "save/" returns only the
            // first.
            db.Upload("save/slot1", "slot1.bin", new MemoryStream(new byte[] { 1, 2, 3 }));
            db.Upload("other", "other.bin", new MemoryStream(new byte[] { 4 }));
            Assert.Equal(new[] { "save/slot1" }, db.Find("save/").Select(f => f.Id));
            // Download writes the stored bytes into the given stream, which is then compared
            // whole.
            var back = new MemoryStream();
            db.Download("save/slot1", back);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.ToArray());
            // After Delete returns true, the id no longer exists.
            Assert.True(db.Delete("save/slot1"));
            Assert.False(db.Exists("save/slot1"));
        }
        finally
        {
            db.Dispose();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void TestAvroData_writes_and_reads_back_its_record()
    {
        using (var world = new World())
        {
            // Plays the TestAvroData scene for 300 frames; the scene must exit with 0, write
            // test.avro under the data path and print a label naming the record's full type.
            string output = Scene.Play("TestAvroData", "--frames", "300");
            Assert.True(File.Exists(Path.Combine(UnityEngine.Application.dataPath, "test.avro")));
            Assert.True(output.Contains("Label \"TestAvro.MyTestData\""), output);
        }
    }

    [Fact]
    public void Avro_records_get_and_put_by_position_and_round_trip()
    {
        // The generated record is filled by field position, 0 to 3, with a long, two strings and
        // an int, the same values the round trip expects back in order.
        var data = new MyTestData();
        data.Put(0, 7L);
        data.Put(1, "ixla");
        data.Put(2, "hello");
        data.Put(3, 3);
        Assert.Equal("ixla", data.Get(1));
        Assert.Equal("MyTestData", data.Schema.Name);
        // Positions past the last field throw AvroRuntimeException, both for Get on MyTestData at
        // 4 and for Put on BuffDef at 13.
        Assert.Throws<Avro.AvroRuntimeException>(() => data.Get(4));
        Assert.Throws<Avro.AvroRuntimeException>(() => new BuffDef().Put(13, 1));

        var stream = new MemoryStream();
        // Encodes to binary with the record's own schema and decodes with that same schema as both
        // writer and reader schema; the stream must be rewound to 0 in between.
        new SpecificDatumWriter<MyTestData>(data.Schema).Write(data, new BinaryEncoder(stream));
        stream.Position = 0;
        MyTestData back = new SpecificDatumReader<MyTestData>(data.Schema, data.Schema).Read(null, new BinaryDecoder(stream));
        Assert.Equal(new object[] { 7L, "ixla", "hello", 3 }, Enumerable.Range(0, 4).Select(back.Get));
    }

    [Fact]
    public void LocalizeUtil_changes_language_translates_and_tells_listeners()
    {
        using (var world = OpenDatabase())
        {
            // Created for the constructor's effect; every later call in this test is static.
            new LocalizeUtil();
            int heard = 0;
            // Three language changes follow, the last repeating Chinese, and the listener is
            // expected to hear two of them.
            LocalizeUtil.Register(() => heard++);
            LocalizeUtil.ChangeLanguage(SystemLanguage.English);
            Assert.Equal("Start", LocalizeUtil.Translate("ui_start"));
            // The welcome translation is a format string with one placeholder.
            Assert.Equal("Welcome, Ixla!", string.Format(LocalizeUtil.Translate("ui_welcome"), "Ixla"));
            LocalizeUtil.ChangeLanguage(SystemLanguage.Chinese);
            Assert.Equal("开始", LocalizeUtil.Translate("ui_start"));
            LocalizeUtil.ChangeLanguage(SystemLanguage.Chinese);
            // An unknown key comes back as the key followed by " Not Exist !".
            Assert.Equal("nope Not Exist !", LocalizeUtil.Translate("nope"));
            Assert.Equal(2, heard);
            DBMgr.Instance.Dispose();
        }
    }

    [Fact]
    public void UITextTranslater_shows_its_sign_and_follows_the_language()
    {
        using (var world = OpenDatabase())
        {
            new LocalizeUtil();
            var go = new UnityEngine.GameObject("Title");
            // The object stays inactive while the component is added and its private _curLanuage
            // field is set, so the text shown on activation is already the English one.
            go.SetActive(false);
            var translater = go.AddComponent<UITextTranslater>();
            typeof(UITextTranslater).GetField("_curLanuage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(translater, SystemLanguage.English);
            go.SetActive(true);
            var text = go.GetComponent<UnityEngine.UI.Text>();
            // SignList holds three keys; the text shows the first of them before Selected is set,
            // and the third once Selected is 2.
            Assert.Equal(new[] { "ui_exit", "ui_settings", "ui_start" }, translater.SignList);
            Assert.Equal("Exit", text.text);
            translater.Selected = 2;
            Assert.Equal("Start", text.text);
            // Setting CurLanguage retranslates the current key at once.
            translater.CurLanguage = SystemLanguage.Chinese;
            Assert.Equal("开始", text.text);
            UnityEngine.Object.DestroyImmediate(go);
            // A translater added to an object whose Text already holds a value clears that text on
            // activation, leaving an empty string.
            var blank = new UnityEngine.GameObject("Blank");
            blank.SetActive(false);
            blank.AddComponent<UnityEngine.UI.Text>().text = "old";
            blank.AddComponent<UITextTranslater>();
            blank.SetActive(true);
            Assert.Equal("", blank.GetComponent<UnityEngine.UI.Text>().text);
            DBMgr.Instance.Dispose();
        }
    }
}
