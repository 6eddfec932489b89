/*
 * Keeps one shared manager over two LiteDB files (config.txt and profile.txt under
 * LiteDBUnity.DBPath) and an in-memory BsonDocument cache. Init must run before any static
 * accessor: it creates the folder, seeds config.txt from an asset bundle when the file is absent,
 * opens both databases and creates the empty cache. Values are addressed by dotted paths such as
 * "table.id.field[2].name". The first segment picks a collection, the second the row _id (an int
 * for config, a string for profile), and the rest is walked inside the row by SetValue and
 * GetValue. Avro record types are routed by reflection to generic helpers that first tell
 * BsonMapper.Global to ignore their Schema property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using Avro;
using LiteDB;
using Newtonsoft.Json;
using UnityEngine;

namespace Summoner.DB
{
    /// <summary>
    /// Implements IDisposable so that both database handles are released together through Dispose.
    /// </summary>
    public class DBMgr:IDisposable
    {
        /// <summary>
        /// The instance that every static accessor uses. The constructor overwrites it, so
        /// constructing a second DBMgr redirects all static calls to the newest object.
        /// </summary>
        static DBMgr _instance = null;

        /// <summary>
        /// LiteDB's primary-key field name. Rows and nested records written here carry their id
        /// under this key.
        /// </summary>
        const string _IDtip = "_id";
        /// <summary>
        /// Config database handle, created in Init. Static accessors used before Init reach a null
        /// handle.
        /// </summary>
        LiteDBUnity _configdb = null;
        /// <summary>
        /// Profile database handle. No seed file is copied for it; InitDB is simply pointed at
        /// profile.txt.
        /// </summary>
        LiteDBUnity _profiledb = null;

        // 保存 config 数据和未保存到 profile 的数据暂存区
        BsonDocument _document = null;

        /// <summary>
        /// Avro types already registered with BsonMapper.Global, so the Schema-ignore rule is added
        /// only once per type for the life of the process.
        /// </summary>
        HashSet<Type> _typeset = new HashSet<Type>();

        /// <summary>
        /// Raised with the written path by the cache and profile setters; config setters never
        /// raise it.
        /// </summary>
        event Action<string> onValueChanged = null;
        bool disposedValue = false;

        #region Public Functions
        /// <summary>
        /// Only registers this object as the shared instance; no database is opened until Init
        /// runs.
        /// </summary>
        public DBMgr()
        {
            _instance = this;
        }
        
        /// <summary>
        /// Synchronous start-up. If the bundle yields no bytes, PrepareDB writes nothing and InitDB
        /// is still called on the config path.
        /// </summary>
        public void Init()
        {
            _configdb = new LiteDBUnity();
            _profiledb = new LiteDBUnity();

            if (!Directory.Exists(LiteDBUnity.DBPath))
                Directory.CreateDirectory(LiteDBUnity.DBPath);

            // The bundled copy is written only when no config.txt exists, so a config file already
            // on disk is kept as it is.
            if (!File.Exists(LiteDBUnity.DBPath + "/config.txt"))
            {
                PrepareDB("config");                
            }

            _configdb.InitDB(LiteDBUnity.DBPath + "/config.txt");
            _profiledb.InitDB(LiteDBUnity.DBPath + "/profile.txt");

            // The cache starts empty on every Init, dropping anything cached before.
            _document = new BsonDocument();
        }

        /// <summary>
        /// Asynchronous start-up. The callback gets false when the bundle bytes are null; in that
        /// case neither database is opened and _document is left unchanged. It gets true once both
        /// databases are open. When config.txt already exists, the callback runs before this method
        /// returns.
        /// </summary>
        public void Init(Action<bool> callback)
        {
            _configdb = new LiteDBUnity();
            _profiledb = new LiteDBUnity();

            ULogger.LogWarning(LiteDBUnity.DBPath);
            if (!Directory.Exists(LiteDBUnity.DBPath))
                Directory.CreateDirectory(LiteDBUnity.DBPath);

            if (!File.Exists(LiteDBUnity.DBPath + "/config.txt"))
            {                
                AssetManager.LoadDB("config", (bytes) =>
                {
                    if (bytes == null)
                    {
                        ULogger.LogError(string.Format("Load DB {0} file failed !", "config.txt"));
                        callback?.Invoke(false);
                    }
                    else
                    {
                        // FileMode.Create truncates any existing file, so the copy always starts
                        // from the bundle's bytes.
                        using (FileStream fs = new FileStream(LiteDBUnity.DBPath + "/config.txt", FileMode.Create))
                        {
                            BinaryWriter writer = new BinaryWriter(fs);
                            writer.Write(bytes);
                            writer.Close();
                            fs.Close();
                        }

                        _configdb.InitDB(LiteDBUnity.DBPath + "/config.txt");
                        _profiledb.InitDB(LiteDBUnity.DBPath + "/profile.txt");

                        _document = new BsonDocument();

                        callback?.Invoke(true);
                    }
                });
            }
            else
            {
                _configdb.InitDB(LiteDBUnity.DBPath + "/config.txt");
                _profiledb.InitDB(LiteDBUnity.DBPath + "/profile.txt");

                _document = new BsonDocument();
                callback?.Invoke(true);

            }
        }

        // 从受控的 AB 预拷贝一个 DB 数据库
        void PrepareDB(string name)
        {
            // The file is written as DBPath/name.txt, so the call Init makes with "config"
            // produces exactly the config.txt that InitDB then opens.
            byte[] bytes = AssetManager.LoadBytesSync(name);
            if (bytes == null)
                return; // 暂时不输出任何警告信息

            // FileMode.Create replaces any previous file of that name.
            using (FileStream fs = new FileStream(LiteDBUnity.DBPath + "/" + name + ".txt", FileMode.Create))
            {
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(bytes);
                writer.Close();
                fs.Close();
            }
        }

        // 从本地 Resources 预拷贝一个 DB 数据库
        void CopyDBFromResource(string binaryFile)
        {
            // Resources.Load returns null when no TextAsset has this name; the method then returns
            // without touching the disk. Otherwise the asset's raw bytes are written unchanged to
            // DBPath/binaryFile.txt.
            TextAsset asset = Resources.Load<TextAsset>(binaryFile);
            if (asset == null)
                return;     // 暂时不输出任何警告信息
            using (FileStream fs = new FileStream(LiteDBUnity.DBPath + "/" + binaryFile + ".txt", FileMode.Create))
            {
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(asset.bytes);
                writer.Close();
                fs.Close();
            }
        }

        // 注册值改变事件
        public static void RegisterValueChangedEvent(Action<string> callback)
        {
            // Goes through Instance, so subscribing before any DBMgr exists creates one lazily.
            Instance.onValueChanged += callback;
        }

        // 取消值改变事件
        public static void UnregisterValueChangedEvent(Action<string> callback)
        {
            Instance.onValueChanged -= callback;
        }

        static void CheckAvroType<T>() where T : Avro.Specific.ISpecificRecord
        {
            // 给 Avro 类型定义 LiteDB 数据映射关系的时候，忽略掉 Schema 字段
            if (!Instance._typeset.Contains(typeof(T)))
            {
                ParameterExpression param = Expression.Parameter(typeof(T), "x");                
                // Expression.Property looks up "Schema" by name on T. The ISpecificRecord
                // constraint guarantees that property exists.
                BsonMapper.Global.Entity<T>().Ignore(Expression.Lambda<Func<T, Avro.Schema>>(Expression.Property(param, "Schema"), param));
                Instance._typeset.Add(typeof(T));
            }
        }

        /// <summary>
        /// Reached only through reflection from SetCacheValue. Listeners are notified here and
        /// again by SetCacheValue after the reflective call returns.
        /// </summary>
        static void SetCacheAvroValue<T>(string fullpath, T value) where T : Avro.Specific.ISpecificRecord
        {
            CheckAvroType<T>();
            Instance.SetValue(Instance._document, fullpath, BsonMapper.Global.ToDocument<T>(value));
            Instance.onValueChanged?.Invoke(fullpath);
        }        

        /// <summary>
        /// Writes into the cache document by walking the whole path with SetValue, with no table or
        /// id split. Example: SetCacheValue("ui.volume", 3) on an empty cache yields
        /// {ui:{volume:3}}. Dispatch by T: non-Avro classes other than BsonValue and string go
        /// through Serialize; value types, string and BsonValue are wrapped directly.
        /// </summary>
        public static void SetCacheValue<T>(string fullpath, T value)
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                ULogger.LogError("path could not be empty !");
                return;
            }

            // 必须在运行时完成 AVro 的类型绑定，否则无法获得 Schema 类型信息！
            if (typeof(T).IsClass && !typeof(T).Equals(typeof(BsonValue)) && !typeof(T).Equals(typeof(string)))
            {
                // The interface is matched by its simple name only.
                if (typeof(T).GetInterface(typeof(Avro.Specific.ISpecificRecord).Name) != null)
                {
                    MethodInfo method = typeof(DBMgr).GetMethod("SetCacheAvroValue",BindingFlags.NonPublic|BindingFlags.Static | BindingFlags.Public);
                    MethodInfo genericMethod = method.MakeGenericMethod(typeof(T));
                    // Any exception thrown inside the target method surfaces from Invoke wrapped
                    // in a TargetInvocationException.
                    genericMethod.Invoke(null, new object[] { fullpath, value });
                }
                else
                    Instance.SetValue(Instance._document, fullpath, BsonMapper.Global.Serialize<T>(value));
            }
            else
                Instance.SetValue(Instance._document, fullpath, ((object)value as BsonValue ?? new BsonValue(value)));

            Instance.onValueChanged?.Invoke(fullpath);
        }

        /// <summary>
        /// Reads back a cached value. A missing path or key gives default(T). Documents map via
        /// ToObject, arrays via Deserialize, and scalars via Convert.ChangeType on RawValue, so an
        /// int stored by the setter can be read as a long.
        /// </summary>
        public static T GetCacheValue<T>(string fullpath)
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                ULogger.LogError("path could not be empty !");
                return default(T);
            }

            BsonValue value = Instance.GetValue(Instance._document, fullpath);
            if (value == null)
            {
                return default(T);
            }
            else if (value is BsonDocument)
            {
                return BsonMapper.Global.ToObject<T>(value as BsonDocument);
            }
            else if (value.IsArray)
            {
                return BsonMapper.Global.Deserialize<T>(value);
            }
            else
            {
                // The stored value is converted to T.
                return (T)Convert.ChangeType(value.RawValue, typeof(T));
            }
        }

        /// <summary>
        /// Empties the cache in place; neither database is touched.
        /// </summary>
        public static void ClearCache()
        {
            Instance._document.Clear();
        }

        /// <summary>
        /// Returns the typed collection of the config database. When the table is absent it logs
        /// and returns null, so callers must check the result.
        /// </summary>
        public static ILiteCollection<T> GetConfigTableCollection<T>(string tableName) where T : new()
        {         
            if (Instance._configdb.CollectionExists(tableName))
            {
                return Instance._configdb.GetCollection<T>(tableName);
            }
            else
            {
                ULogger.LogError(string.Format("table {0} is not exist !", tableName));
                return null;
            }
        }

        /// <summary>
        /// Same as the config variant, but against the profile database.
        /// </summary>
        public static ILiteCollection<T> GetProfileTableCollection<T>(string tableName) where T : new()
        {
            if (Instance._profiledb.CollectionExists(tableName))
            {
                return Instance._profiledb.GetCollection<T>(tableName);
            }
            else
            {
                ULogger.LogError(string.Format("table {0} is not exist !", tableName));
                return null;
            }
        }

        /// <summary>
        /// Reached by reflection from SetConfigValue; the Schema rule is registered before the
        /// record is converted to a document.
        /// </summary>
        static void SetConfigAvroValue<T>(string fullpath, T value) where T : Avro.Specific.ISpecificRecord
        {
            CheckAvroType<T>();

            Instance.SetConfigDBValue(Instance._configdb, fullpath, BsonMapper.Global.ToDocument<T>(value));
        }

        /// <summary>
        /// Same type dispatch as SetCacheValue, but the value is written into a config row and no
        /// change event is raised. Example: "item.3.price" addresses collection item, row _id 3,
        /// field price. The id segment must parse as an int.
        /// </summary>
        public static void SetConfigValue<T>(string fullpath, T value)
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                ULogger.LogError("path could not be empty !");
                return;
            }

            // 必须在运行时完成 AVro 的类型绑定，否则无法获得 Schema 类型信息！
            if (typeof(T).IsClass && !typeof(T).Equals(typeof(BsonValue)) && !typeof(T).Equals(typeof(string)))
            {
                if (typeof(T).GetInterface(typeof(Avro.Specific.ISpecificRecord).Name) != null)
                {
                    MethodInfo method = typeof(DBMgr).GetMethod("SetConfigAvroValue", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
                    MethodInfo genericMethod = method.MakeGenericMethod(typeof(T));
                    genericMethod.Invoke(null, new object[] { fullpath, value });
                }
                else
                    Instance.SetConfigDBValue(Instance._configdb, fullpath, BsonMapper.Global.Serialize<T>(value));
            }
            else
                Instance.SetConfigDBValue(Instance._configdb, fullpath, ((object)value as BsonValue ?? new BsonValue(value)));
        }

        /// <summary>
        /// Registers the Schema-ignore rule before mapping, so ToObject does not try to fill Schema
        /// from stored data.
        /// </summary>
        static T GetConfigAvroValue<T>(string fullpath) where T : Avro.Specific.ISpecificRecord
        {
            CheckAvroType<T>();
            return Instance.GetConfigDBValue<T>(Instance._configdb, fullpath);
        }

        /// <summary>
        /// Unlike the setter, there is no class check here: any T exposing an interface named
        /// ISpecificRecord goes through reflection, and the boxed result is cast back to T.
        /// </summary>
        public static T GetConfigValue<T>(string fullpath)
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                ULogger.LogError("path could not be empty !");
                return default(T);
            }

            if (typeof(T).GetInterface(typeof(Avro.Specific.ISpecificRecord).Name) != null)
            {
                MethodInfo method = typeof(DBMgr).GetMethod("GetConfigAvroValue", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
                MethodInfo genericMethod = method.MakeGenericMethod(typeof(T));
                return (T)genericMethod.Invoke(null, new object[] { fullpath });                
            }
            else
                return Instance.GetConfigDBValue<T>(Instance._configdb, fullpath);
        }

        // 通过 Avro 类型的 id 来获取特定的 config 数据
        public static T GetConfigTableValue<T>(string id) where T : Avro.Specific.ISpecificRecord
        {
            // An empty id logs and returns default(T) without reading the schema.
            if (string.IsNullOrEmpty(id))
            {
                ULogger.LogError("id could not be empty !");
                return default(T);
            }

            // 反射获取 Schema 内容
            FieldInfo fieldInfo = typeof(T).GetField("_SCHEMA", BindingFlags.Public | BindingFlags.Static);
            // Reads the generated record's public static _SCHEMA field and parses its JSON text
            // with Json.NET to reach the field list.
            Schema schema = (Schema)fieldInfo.GetValue(null);
            Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(schema.ToString());
            List<object> fieldlist = JsonConvert.DeserializeObject<List<object>>(dict["fields"].ToString());
            Dictionary<string, object> fieldatt = JsonConvert.DeserializeObject<Dictionary<string, object>>(fieldlist[0].ToString());
            // The default value of the schema's first field is used as the collection name.
            // Example: default "tbl" with id "12" becomes GetConfigValue<T>("tbl.12"), where "12"
            // is parsed as an int row id.
            string tablename = fieldatt["default"].ToString();

            return GetConfigValue<T>(tablename + "." + id);            
        }

        /// <summary>
        /// Needs at least three segments. The record's _id is set to the trimmed last segment, and
        /// the record is then stored at that nested path. Example: "bag.p1.items.sword" places a
        /// document with _id "sword" at items.sword in row p1 of bag. A two-segment path logs and
        /// writes nothing, yet the event below still fires.
        /// </summary>
        static void SetProfileAvroValue<T>(string fullpath, T value) where T : Avro.Specific.ISpecificRecord
        {
            if (fullpath.Contains("."))
            {
                string[] parts = fullpath.Split('.');
                if (parts.Length > 2)
                {
                    CheckAvroType<T>();

                    BsonDocument document = BsonMapper.Global.ToDocument<T>(value);
                    document[_IDtip] = parts[parts.Length - 1].Trim();

                    Instance.SetProfileDBValue(Instance._profiledb, fullpath, document);
                }
                else
                    ULogger.LogError("It is not a full path !");

                Instance.onValueChanged?.Invoke(fullpath);
            }
            else
                ULogger.LogError("It is not a path !");
        }

        /// <summary>
        /// Dispatch differs from the cache and config setters: string is not excluded from the
        /// class branch. Non-Avro class values need a dotted path. Value types and BsonValue itself
        /// are wrapped and written directly. Example: SetProfileValue("role.r1", obj) stamps _id
        /// "r1" on obj's document, and SetDBValue then stores it as the whole row.
        /// </summary>
        public static void SetProfileValue<T>(string fullpath, T value)
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                ULogger.LogError("Path could not be empty !");
                return;
            }

            // 必须在运行时完成 AVro 的类型绑定，否则无法获得 Schema 类型信息！
            if (typeof(T).IsClass && !typeof(T).Equals(typeof(BsonValue)))
            {
                if (typeof(T).GetInterface(typeof(Avro.Specific.ISpecificRecord).Name) != null)
                {
                    MethodInfo method = typeof(DBMgr).GetMethod("SetProfileAvroValue", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
                    MethodInfo genericMethod = method.MakeGenericMethod(typeof(T));
                    genericMethod.Invoke(null, new object[] { fullpath, value });
                }
                else if (fullpath.Contains("."))
                {
                    string[] parts = fullpath.Split('.');
                    // Split on '.' always yields at least two parts once the path contains '.', so
                    // this check never triggers. Listeners are notified at the end of this branch and again below.
                    if (parts.Length < 2)
                    {
                        ULogger.LogError("It is not a full path !");
                        return;
                    }

                    // Strings, lists and BsonValue subclasses such as BsonDocument are stored as
                    // plain values, without an _id stamp. An existing BsonValue is passed through
                    // unchanged.
                    if (value is string || value is System.Collections.IList || typeof(T).Equals(typeof(BsonValue)) || typeof(T).IsSubclassOf(typeof(BsonValue)))
                    {
                        Instance.SetProfileDBValue(Instance._profiledb, fullpath, ((object)value as BsonValue ?? BsonMapper.Global.Serialize<T>(value)));
                    }
                    else
                    {
                        BsonDocument document = BsonMapper.Global.ToDocument<T>(value);
                        // Stamping the last segment as _id makes a two-segment write target the
                        // same row id that SetProfileDBValue parses.
                        document[_IDtip] = parts[parts.Length - 1].Trim();
                        Instance.SetProfileDBValue(Instance._profiledb, fullpath, document);
                    }

                    Instance.onValueChanged?.Invoke(fullpath);
                }
                else
                    ULogger.LogError("It is not a path !");
            }
            else
                Instance.SetProfileDBValue(Instance._profiledb, fullpath, ((object)value as BsonValue ?? new BsonValue(value)));

            Instance.onValueChanged?.Invoke(fullpath);
        }

        /// <summary>
        /// Joins the parts into a dotted path; an empty path writes the whole row. An empty table
        /// name or id only logs.
        /// </summary>
        public static void SetProfileValue<T>(string tableName, string id, string path, T value)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                ULogger.LogError("Table name could not be empty !");
            }
            else if (string.IsNullOrEmpty(id))
            {
                ULogger.LogError("id could not be empty !");
            }
            else
            {
                if (string.IsNullOrEmpty(path))
                {
                    SetProfileValue<T>(tableName + "." + id, value);
                }
                else
                {
                    SetProfileValue<T>(tableName + "." + id + "." + path, value);
                }
            }
        }

        /// <summary>
        /// The id segment stays a string here, matching how SetProfileDBValue keys rows.
        /// </summary>
        public static T GetProfileValue<T>(string fullpath)
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                ULogger.LogError("path could not be empty !");
                return default(T);
            }

            return Instance.GetProfileDBValue<T>(Instance._profiledb, fullpath);
        }

        public static T GetProfileValue<T>(string tableName, string id, string path)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                ULogger.LogError("Table name could not be empty !");
                return default(T);
            }

            if(string.IsNullOrEmpty(id))
            {
                // The path then has a single segment, so GetProfileDBValue logs a warning and
                // returns default(T).
                return GetProfileValue<T>(tableName);
            }

            if (string.IsNullOrEmpty(path))
            {
                return GetProfileValue<T>(tableName + "." + id);
            }
            else
                return GetProfileValue<T>(tableName + "." + id + "." + path);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// int.Parse throws a FormatException when the id segment is not an integer; there is no
        /// TryParse fallback.
        /// </summary>
        void SetConfigDBValue(LiteDBUnity db, string fullpath, BsonValue value)
        {
            string[] parts = fullpath.Split('.');
            if (parts.Length < 2)
            {
                ULogger.LogError("it is not a full pathy !");
                return;
            }

            string tableName = parts[0].Trim();
            int id = int.Parse(parts[1].Trim());
            SetDBValue(db, tableName, id, parts, value);
        }

        void SetProfileDBValue(LiteDBUnity db, string fullpath, BsonValue value)
        {
            string[] parts = fullpath.Split('.');
            if (parts.Length < 2)
            {
                ULogger.LogError("it is not a full pathy !");
                return;
            }

            string tableName = parts[0].Trim();
            string id = parts[1].Trim();            
            SetDBValue(db, tableName, id, parts, value);
        }

        /// <summary>
        /// With exactly two parts, value is cast to BsonDocument and becomes the whole row. An
        /// existing row is replaced through Upsert, which matches by the _id inside value itself. A
        /// new row gets id stamped as its _id and is inserted. With more parts, the remaining
        /// segments are written into the row by SetValue, creating the row with that _id when it is
        /// absent.
        /// </summary>
        private void SetDBValue(LiteDBUnity db, string tableName, object id, string[] parts, BsonValue value)
        {
            ILiteCollection<BsonDocument> table = db.GetCollection(tableName);
            BsonDocument document = null;
            if (table != null)
            {
                document = table.FindById(new BsonValue(id));
            }

            if (parts.Length == 2)
            {
                if (document != null)
                {
                    // 如果直接 set 到列表，那么用upsert，直接指定路径
                    db.Upsert<BsonDocument>(tableName, (BsonDocument)value);
                }
                else
                {
                    (value as BsonDocument)[_IDtip] = new BsonValue(id);
                    db.Insert<BsonDocument>(tableName, (BsonDocument)value);
                }
            }
            else
            {
                // Rejoins parts[2..] with '.'. Example: ["bag","p1","items[2]","count"] gives
                // "items[2].count".
                string path = "";
                for (int i = 2; i < parts.Length; i++)
                {
                    if (i < (parts.Length - 1))
                    {
                        path += (parts[i] + ".");
                    }
                    else
                    {
                        path += parts[i];
                    }
                }

                if (document == null)
                {
                    document = new BsonDocument();
                    document[_IDtip] = new BsonValue(id);
                    SetValue(document, path, value);
                    db.Insert<BsonDocument>(tableName, document);
                }
                else
                {
                    SetValue(document, path, value);
                    // Update rewrites the whole row document, which includes the field just
                    // changed.
                    db.Update<BsonDocument>(tableName, document);
                }
            }
        }

        /// <summary>
        /// Fewer than two segments logs a warning; a missing collection logs an error. Both return
        /// default(T) before the id is parsed as an int.
        /// </summary>
        T GetConfigDBValue<T>(LiteDBUnity db,string path)
        {
            string[] parts = path.Split('.');
            
            if (parts.Length < 2)
            {
                ULogger.LogWarning(string.Format("you can not get table {0} clollection here!", path));
                return default(T);
            }

            string tableName = parts[0];
            if (!db.CollectionExists(tableName))
            {
                ULogger.LogError(string.Format("table {0} is not exist !", tableName));
                return default(T);
            }

            int id = int.Parse(parts[1]);

            return GetDBValue<T>(db, tableName, id, parts);
        }

        /// <summary>
        /// The profile counterpart of GetConfigDBValue; the row id is kept as a trimmed string.
        /// </summary>
        T GetProfileDBValue<T>(LiteDBUnity db, string path)
        {
            string[] parts = path.Split('.');

            if (parts.Length < 2)
            {
                ULogger.LogWarning(string.Format("you can not get table {0} clollection here!", path));
                return default(T);
            }

            string tableName = parts[0];
            if (!db.CollectionExists(tableName))
            {
                ULogger.LogError(string.Format("table {0} is not exist !", tableName));
                return default(T);
            }

            string id = parts[1].Trim();

            return GetDBValue<T>(db, tableName, id, parts);
        }

        /// <summary>
        /// With two parts, the whole row is mapped to T. With more, the row is fetched and the rest
        /// of the path is walked by GetValue, and the returned node is converted according to its
        /// kind.
        /// </summary>
        private T GetDBValue<T>(LiteDBUnity db, string tableName,object id, string[] parts)
        {
            if (parts.Length == 2)
            {
                ILiteCollection<BsonDocument> table = db.GetCollection(tableName);
                // FindById returns null for a missing row.
                BsonDocument document = table.FindById(new BsonValue(id));
                // A missing row yields default(T) rather than an exception.
                if (document == null)
                    return default(T);
                if (!(document.ContainsKey(_IDtip) || document.ContainsKey("id") || document.ContainsKey("ID")
                    || document.ContainsKey(typeof(T).Name + "id") || document.ContainsKey(typeof(T).Name + "ID") || document.ContainsKey(typeof(T).Name + _IDtip)))
                {
                    document.Remove(_IDtip);
                }

                T record = BsonMapper.Global.ToObject<T>(document);
                return record;
            }
            else
            {
                ILiteCollection<BsonDocument> table = db.GetCollection(tableName);
                string path = "";
                for (int i = 2; i < parts.Length; i++)
                {
                    if (i < (parts.Length - 1))
                    {
                        path += (parts[i] + ".");
                    }
                    else
                    {
                        path += parts[i];
                    }

                }
                BsonDocument document = table.FindById(new BsonValue(id));
                // A missing row and a missing key are treated alike: both lead to default(T).
                BsonValue bsonvalue = document == null ? null : GetValue(document, path);

                if (bsonvalue == null)
                {
                    return default(T);
                }
                else if (typeof(T).Equals(typeof(BsonValue)))
                {
                    // Asking for BsonValue returns the raw node with no conversion.
                    return (T)(object)bsonvalue;
                }
                else if (bsonvalue is BsonDocument)
                {
                    BsonDocument bsonDoc = (BsonDocument)bsonvalue;
                    if (bsonDoc.ContainsKey(_IDtip))
                    {
                        // Drops the _id that SetProfileValue stamps on nested records, so it is
                        // not mapped onto T.
                        bsonDoc.Remove(_IDtip);
                    }

                    return BsonMapper.Global.ToObject<T>(bsonDoc);
                }
                else if (bsonvalue.IsArray)
                {
                    return BsonMapper.Global.Deserialize<T>(bsonvalue);
                }
                else
                {
                    // The stored raw type (for example Int32) is converted to T (for example long).
                    return (T)Convert.ChangeType(bsonvalue.RawValue, typeof(T));
                }
            }
        }

        /// <summary>
        /// Segments are split on '.' with empty ones dropped, so "a..b" acts as "a.b". Missing
        /// intermediate plain keys are created as documents. A segment "name[k]" indexes an array
        /// when k is numeric and a document key otherwise. Example: "bag[2].n" = 5 on an empty
        /// document creates bag as [{},{},{n:5}]. A non-document found where the walk needs one
        /// logs and stops, leaving the value unwritten.
        /// </summary>
        private void SetValue(BsonDocument bson, string path, BsonValue value)
        {
            string[] parts = path.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            BsonDocument node = bson;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!parts[i].Contains("["))
                {
                    if (i == parts.Length - 1)
                    {
                        if (node == null || node.IsNull)
                            node = new BsonDocument();

                        node[parts[i]] = value;
                    }
                    else
                    {
                        if (node.ContainsKey(parts[i]))
                        {
                            if (!node[parts[i]].IsDocument)
                            {
                                ULogger.LogError(string.Format("No more property {0} here", parts[i + 1]));
                                break;
                            }
                            node = node[parts[i]].AsDocument;
                        }
                        else
                        {
                            node.Add(parts[i], new BsonDocument());
                            node = node[parts[i]].AsDocument;
                        }
                    }
                }
                else
                {
                    int idx = parts[i].IndexOf("[");
                    string nodename = parts[i].Substring(0, idx);
                    // A missing container is created, as missing plain keys are: an array for a
                    // numeric bracket, a document for a key.
                    if (!node.ContainsKey(nodename))
                        node[nodename] = int.TryParse(parts[i].Substring(idx + 1).TrimEnd(']'), out _) ? (BsonValue)new BsonArray() : new BsonDocument();
                    if (node.ContainsKey(nodename))
                    {
                        string str = parts[i].Substring(idx + 1);
                        str = str.TrimEnd(']');

                        int index = 0;
                        bool succeed = int.TryParse(str, out index);

                        if (succeed)
                        {
                            if (i == parts.Length - 1)
                            {
                                if (node[nodename].AsArray.Count <= index)
                                {
                                    // Pads up to and including index. Example: a 1-element array
                                    // with index 3 gives count = 3 - 0 = 3, so the length becomes
                                    // 4 and slot 3 is then assigned.
                                    int count = index - (node[nodename].AsArray.Count - 1);
                                    for (int j = 0; j < count; j++)
                                    {
                                        node[nodename].AsArray.Add(new BsonDocument());
                                    }
                                }

                                node[nodename].AsArray[index] = value;
                            }
                            else
                            {
                                // For an intermediate index the array is padded with empty
                                // documents until that slot exists, so the walk can descend into
                                // it.
                                while (node[nodename].AsArray.Count <= index)
                                    node[nodename].AsArray.Add(new BsonDocument());
                                if (!node[nodename].AsArray[index].IsDocument)
                                {
                                    ULogger.LogError(string.Format("No more item {0} here", parts[i + 1]));
                                    break;
                                }
                                node = node[nodename].AsArray[index].AsDocument;
                            }
                        }
                        else
                        {
                            if (i == parts.Length - 1)
                            {
                                // A keyed bracket such as "stats[hp]" writes key hp inside the
                                // document stats.
                                if (node[nodename].AsDocument.ContainsKey(str))
                                {
                                    node[nodename].AsDocument[str] = value;
                                }
                                else
                                {
                                    node[nodename].AsDocument.Add(str, value);
                                }
                            }
                            else
                            {
                                // A missing keyed container is created as an empty document before
                                // the walk descends into it.
                                if (!node[nodename].AsDocument.ContainsKey(str))
                                    node[nodename].AsDocument[str] = new BsonDocument();
                                if (!node[nodename].AsDocument[str].IsDocument)
                                {
                                    ULogger.LogError(string.Format("No more property {0} here", parts[i + 1]));
                                    break;
                                }
                                node = node[nodename].AsDocument[str].AsDocument;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Mirrors SetValue's path syntax but never creates anything. It returns C# null, not
        /// BsonValue.Null, for a missing key, container or row, which is what callers test.
        /// Example: "bag[1].n" on {bag:[{n:7},{n:9}]} returns 9. Out-of-range indexes and
        /// non-document intermediates are logged.
        /// </summary>
        private BsonValue GetValue(BsonDocument bson, string path)
        {
            string[] parts = path.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            BsonDocument node = bson;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!parts[i].Contains("["))
                {
                    // A missing plain key ends the lookup with null.
                    if (!node.ContainsKey(parts[i]))
                    {
                        return null;
                    }
                    else
                    {
                        if (i == parts.Length - 1)
                        {
                            return node[parts[i]];
                        }
                        else
                        {
                            if (!node[parts[i]].IsDocument)
                            {
                                ULogger.LogError(string.Format("No more property {0} here", parts[i + 1]));
                                return null;
                            }
                            node = node[parts[i]].AsDocument;
                        }
                    }
                }
                else
                {
                    int idx = parts[i].IndexOf("[");
                    string nodename = parts[i].Substring(0, idx);
                    if (node.ContainsKey(nodename))
                    {
                        string str = parts[i].Substring(idx + 1);
                        str = str.TrimEnd(']');

                        int index = 0;
                        bool succeed = int.TryParse(str, out index);

                        if (succeed)
                        {
                            if (i == parts.Length - 1)
                            {
                                // Negative indexes are not rejected here; only indexes at or past
                                // Count are.
                                if (index >= node[nodename].AsArray.Count)
                                {
                                    ULogger.LogError("Out of range " + index);
                                    return null;
                                }
                                return node[nodename].AsArray[index];
                            }
                            else
                            {
                                if (index >= node[nodename].AsArray.Count || !node[nodename].AsArray[index].IsDocument)
                                {
                                    ULogger.LogError(string.Format("No more item {0} here", parts[i + 1]));
                                    return null;
                                }
                                node = node[nodename].AsArray[index].AsDocument;
                            }
                        }
                        else
                        {
                            if (i == parts.Length - 1)
                            {
                                if (!node[nodename].AsDocument.ContainsKey(str))
                                {
                                    ULogger.LogError(nodename + " part do not contain " + str);
                                    return null;
                                }

                                return node[nodename].AsDocument[str];
                            }
                            else
                            {
                                if (!node[nodename].AsDocument[str].IsDocument)
                                {
                                    ULogger.LogError(string.Format("No more property {0} here", parts[i + 1]));
                                    return null;
                                }
                                node = node[nodename].AsDocument[str].AsDocument;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // Reached only when the path has no segments (empty or only dots), because every
            // iteration either returns or descends.
            return null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Lazily creates an instance without calling Init, so its database handles and cache stay
        /// null until Init runs.
        /// </summary>
        public static DBMgr Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DBMgr();

                return _instance;
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes both database handles; called only from Dispose(true).
        /// </summary>
        void End()
        {
            this._configdb.Dispose();
            this._profiledb.Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes any repeated Dispose a no-op, so the handles are disposed at
            // most once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // 释放托管状态(托管对象)
                    End();
                }

                disposedValue = true;
            }
        }
        
        public void Dispose()
        {
            // 不更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            // Tells the runtime that finalization is no longer needed for this object.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
