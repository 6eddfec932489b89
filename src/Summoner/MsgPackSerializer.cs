/*
 * Turns values into MessagePack bytes and back. It either uses the MsgPack library's own per-type
 * serializers or follows a list of ProtocolData entries, each giving a field's name, type string,
 * element subtype and nested field list. In the protocol path, Pack and Unpack sort the entries by
 * ordinal name, then write or read one value per entry in that order. No keys go on the wire, so
 * both sides must hold the same entries. PackInDeed and UnpackInDeed dispatch on the type string
 * and recurse for lists, maps and nested packs, putting each nested item into its own stream whose
 * bytes travel as a binary value. ConvertToDictionary feeds this path by turning an object's
 * public fields into a name-to-value dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MsgPack;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace Summoner
{
    public class MsgPackSerializer
    {
        #region Basic

        /// <summary>
        /// Serializes with the serializer that the default SerializationContext supplies for T,
        /// into a fresh MemoryStream, and returns the stream's whole content. No ProtocolData
        /// ordering is involved here.
        /// </summary>
        public static byte[] Pack<T>(T obj)
        {
            var serializer = SerializationContext.Default.GetSerializer<T>();
            using (var ms = new MemoryStream())
            {
                serializer.Pack(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reverse of Pack&lt;T&gt;: reads one T from the start of the given bytes with the default
        /// context's serializer for T.
        /// </summary>
        public static T Unpack<T>(byte[] bytes)
        {
            var serializer = SerializationContext.Default.GetSerializer<T>();
            using (var ms = new MemoryStream(bytes))
            {
                return serializer.Unpack(ms);
            }
        }

        #endregion

        #region Pack & Unpack by protocol format

        /// <summary>
        /// Writes property2value[name] for each entry in the order of formats, so callers sort
        /// formats first. Keys are not written, and an entry whose name is missing from the
        /// dictionary makes the indexer throw KeyNotFoundException. Returns the same packer it was
        /// given.
        /// </summary>
        private static Packer DoPack(IDictionary<string, object> property2value, Packer packer,
            List<ProtocolData> formats)
        {
            foreach (var format in formats)
            {
                PackInDeed(property2value[format.name], packer, format);
            }
            return packer;
        }

        /// <summary>
        /// Writes one value according to format.type. Scalars are unboxed with a direct cast, so
        /// the boxed value must be of exactly that type: an int boxed as object and declared
        /// "short" throws InvalidCastException. Only the string case converts, through ToString. A
        /// type string matching no case writes nothing.
        /// </summary>
        private static void PackInDeed(object value, Packer packer, ProtocolData format)
        {
            switch (format.type)
            {
                case T_STRING:
                    packer.PackString(value.ToString());
                    break;
                case T_SHORT:
                    packer.Pack((short)value);
                    break;
                case T_INT:
                    packer.Pack((int)value);
                    break;
                case T_LONG:
                    packer.Pack((long)value);
                    break;
                case T_FLOAT:
                    packer.Pack((float)value);
                    break;
                case T_DOUBLE:
                    packer.Pack((double)value);
                    break;
                case T_BOOL:
                    packer.Pack((bool)value);
                    break;
                case T_BYTE:
                    packer.Pack((byte)value);
                    break;
                case T_LIST:
                    // For nested subtypes value must be an object[]; for scalar subtypes
                    // SetPrimaryList expects an array of exactly the element type. A list entry
                    // with no subtype writes nothing.
                    if (format.subtype != null)
                    {
                        // A pack without packinfo takes the generic branch below, as a plain pack.
                        if (format.subtype.type == T_PACK && format.subtype.packinfo?.Count > 0)
                        {
                            // Each item dictionary is packed field by field into its own stream,
                            // and the list is written as an array of those byte arrays, which
                            // UnpackInDeed reads back per element with AsBinary.
                            var byteArrList = new List<byte[]>();
                            foreach (var item in (object[])value)
                            {
                                var ms = new MemoryStream();
                                var itemPacker = Packer.Create(ms);
                                // Sorted before use so the field order matches the sort done in
                                // UnpackInDeed's list branch; the sort reorders the shared
                                // packinfo list itself.
                                format.subtype.packinfo.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                                DoPack((IDictionary<string, object>)item, itemPacker, format.subtype.packinfo);
                                byteArrList.Add(ms.ToArray());
                            }
                            packer.PackArray(byteArrList.ToArray());
                        }
                        else
                        {
                            // Each item is packed by a recursive call with a ProtocolData shifted
                            // one level down: its type is this subtype and its subtype is the
                            // subtype's subtype. For a list of lists of int, each inner int[] goes
                            // through SetPrimaryList into its own byte array.
                            if (format.subtype.type == T_LIST || format.subtype.type == T_MAP ||
                                format.subtype.type == T_PACK)
                            {
                                var byteArrList = new List<byte[]>();
                                foreach (var item in (object[])value)
                                {
                                    // Each item gets its own stream, as in the "pack" branch above.
                                    var ms = new MemoryStream();
                                    var itemPacker = Packer.Create(ms);
                                    // packinfo may be null here. The null-conditional then skips
                                    // the sort, and the recursive call packs a pack item as a
                                    // plain dictionary.
                                    format.subtype.packinfo?.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                                    PackInDeed(item, itemPacker,
                                        new ProtocolData
                                        {
                                            type = format.subtype.type,
                                            subtype = format.subtype.subtype,
                                            packinfo = format.subtype.packinfo
                                        });
                                    byteArrList.Add(ms.ToArray());
                                }
                                packer.PackArray(byteArrList.ToArray());
                            }
                            else
                            {
                                // Scalar element types go out in place as one MessagePack array,
                                // with no per-item binary wrapping; UnpackInDeed turns each
                                // element back with Convert.
                                SetPrimaryList(packer, format.subtype.type, value);
                            }
                        }
                    }
                    break;
                case T_MAP:
                    // Mirrors the list case with string-keyed maps: value must be an
                    // IDictionary<string, object>, and each nested entry becomes a packed byte
                    // array stored under its original key.
                    if (format.subtype != null)
                    {
                        // A pack without packinfo takes the generic branch below, as a plain pack.
                        if (format.subtype.type == T_PACK && format.subtype.packinfo?.Count > 0)
                        {
                            var byteDic = new Dictionary<string, byte[]>();
                            foreach (var item in (IDictionary<string, object>)value)
                            {
                                var ms = new MemoryStream();
                                var itemPacker = Packer.Create(ms);
                                format.subtype.packinfo.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                                DoPack((IDictionary<string, object>)item.Value, itemPacker, format.subtype.packinfo);
                                byteDic[item.Key] = ms.ToArray();
                            }
                            // Written as a map of string keys to byte arrays; the inner bytes hold
                            // the fields in sorted packinfo order.
                            packer.PackMap(byteDic);
                        }
                        else
                        {
                            if (format.subtype.type == T_LIST || format.subtype.type == T_MAP ||
                                format.subtype.type == T_PACK)
                            {
                                var dataDic = new Dictionary<string, object>();
                                foreach (var item in (IDictionary<string, object>)value)
                                {
                                    // Each item gets its own stream, as in the "pack" branch above.
                                    var ms = new MemoryStream();
                                    var itemPacker = Packer.Create(ms);
                                    format.subtype.packinfo?.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                                    PackInDeed(item.Value, itemPacker,
                                        new ProtocolData
                                        {
                                            type = format.subtype.type,
                                            subtype = format.subtype.subtype,
                                            packinfo = format.subtype.packinfo
                                        });
                                    dataDic[item.Key] = ms.ToArray();
                                }
                                packer.PackMap(dataDic);
                            }
                            else
                            {
                                // SetPrimaryDict unboxes each value to the declared type and
                                // writes one flat map.
                                SetPrimaryDict(packer, format.subtype.type, value);
                            }
                        }
                    }
                    break;
                case T_PACK:
                    // With a field list, value is reflected over by ConvertToDictionary rather
                    // than used as a dictionary, so its public field names must match the packinfo
                    // names. The fields are written in sorted order into a separate stream and
                    // embedded as one binary value, which UnpackInDeed reads with ReadBinary.
                    if (format.packinfo != null && format.packinfo.Count > 0)
                    {
                        var ms = new MemoryStream();
                        var itemPacker = Packer.Create(ms);
                        var converted = ConvertToDictionary(value);
                        format.packinfo.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                        DoPack(converted, itemPacker, format.packinfo);
                        packer.PackBinary(ms.ToArray());
                    }
                    else
                    {
                        // Without a field list the value is written as a map that carries its
                        // keys: a dictionary is used as it is, and any other object is first
                        // turned into a field-name dictionary.
                        packer.PackDictionary(value as IDictionary<string, object> ?? ConvertToDictionary(value));
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies a string-keyed map into a map with typed values so the packer writes typed
        /// values. Except in the string case, each value is unboxed with a direct cast and must be
        /// boxed as exactly that type. A type outside the eight scalar names writes nothing.
        /// </summary>
        static void SetPrimaryDict(Packer packer, string type, object value)
        {
            switch (type)
            {
                case T_STRING:
                    var stringMap = new Dictionary<string, string>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        stringMap[item.Key] = item.Value.ToString();
                    }
                    packer.PackMap(stringMap);
                    break;
                case T_SHORT:
                    var shortMap = new Dictionary<string, short>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        shortMap[item.Key] = (short)item.Value;
                    }
                    packer.PackMap(shortMap);
                    break;
                case T_INT:
                    var intMap = new Dictionary<string, int>();
                    foreach (var item in (IDictionary<string, object>) value)
                    {
                        intMap[item.Key] = (int) item.Value;
                    }
                    packer.PackMap(intMap);
                    break;
                case T_LONG:
                    var longMap = new Dictionary<string, long>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        longMap[item.Key] = (long)item.Value;
                    }
                    packer.PackMap(longMap);
                    break;
                case T_FLOAT:
                    var floatMap = new Dictionary<string, float>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        floatMap[item.Key] = (float)item.Value;
                    }
                    packer.PackMap(floatMap);
                    break;
                case T_DOUBLE:
                    var doubleMap = new Dictionary<string, double>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        doubleMap[item.Key] = (double)item.Value;
                    }
                    packer.PackMap(doubleMap);
                    break;
                case T_BOOL:
                    var boolMap = new Dictionary<string, bool>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        boolMap[item.Key] = (bool)item.Value;
                    }
                    packer.PackMap(boolMap);
                    break;
                case T_BYTE:
                    var byteMap = new Dictionary<string, byte>();
                    foreach (var item in (IDictionary<string, object>)value)
                    {
                        byteMap[item.Key] = (byte)item.Value;
                    }
                    packer.PackMap(byteMap);
                    break;
            }

        }

        /// <summary>
        /// Casts value to an array of exactly the declared element type, copies it through a List
        /// and writes it as one array; an int[] declared "long" throws InvalidCastException.
        /// ConvertToDictionary keeps arrays of primitive and string elements as they are, so such
        /// fields satisfy these casts.
        /// </summary>
        static void SetPrimaryList(Packer packer, string type, object value)
        {
            switch (type)
            {
                case T_STRING:
                    var stringList = new List<string>();
                    foreach (var item in (string[])value)
                    {
                        stringList.Add(item);
                    }
                    packer.PackArray(stringList.ToArray());
                    break;
                case T_SHORT:
                    var shortList = new List<short>();
                    foreach (var item in (short[])value)
                    {
                        shortList.Add(item);
                    }
                    packer.PackArray(shortList.ToArray());
                    break;
                case T_INT:
                    var intList = new List<int>();
                    foreach (var item in (int[])value)
                    {
                        intList.Add(item);
                    }
                    packer.PackArray(intList.ToArray());
                    break;
                case T_LONG:
                    var longList = new List<long>();
                    foreach (var item in (long[])value)
                    {
                        longList.Add(item);
                    }
                    packer.PackArray(longList.ToArray());
                    break;
                case T_FLOAT:
                    var floatList = new List<float>();
                    foreach (var item in (float[])value)
                    {
                        floatList.Add(item);
                    }
                    packer.PackArray(floatList.ToArray());
                    break;
                case T_DOUBLE:
                    var doubleList = new List<double>();
                    foreach (var item in (double[])value)
                    {
                        doubleList.Add(item);
                    }
                    packer.PackArray(doubleList.ToArray());
                    break;
                case T_BOOL:
                    var boolList = new List<bool>();
                    foreach (var item in (bool[])value)
                    {
                        boolList.Add(item);
                    }
                    packer.PackArray(boolList.ToArray());
                    break;
                case T_BYTE:
                    var byteList = new List<byte>();
                    foreach (var item in (byte[])value)
                    {
                        byteList.Add(item);
                    }
                    packer.PackArray(byteList.ToArray());
                    break;
            }
        }

        /// <summary>
        /// Sorts formats in place by ordinal name, so the caller's list is reordered, then writes
        /// each property's value in that order. For fields "b" and "a" the bytes hold a's value
        /// then b's, and Unpack must be given the same entries to read them back.
        /// </summary>
        public static byte[] Pack(IDictionary<string, object> property2value, List<ProtocolData> formats)
        {
            var ms = new MemoryStream();
            var packer = Packer.Create(ms);
            formats.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
            DoPack(property2value, packer, formats);
            return ms.ToArray();
        }

        /// <summary>
        /// Reads one value per entry, in the order of formats, into a new dictionary keyed by entry
        /// name. The order must match the one used when packing, since the stream holds no names. A
        /// later entry with a name already seen overwrites the earlier result.
        /// </summary>
        static IDictionary<string, object> DoUnpack(Unpacker unpacker, List<ProtocolData> formats)
        {
            var resMap = new Dictionary<string, object>();
            foreach (var format in formats)
            {
                resMap[format.name] = UnpackInDeed(unpacker, format);
            }
            return resMap;
        }

        /// <summary>
        /// Reads one value for format from the unpacker's current position and returns it boxed. A
        /// scalar throws the MissingProperty serialization exception, naming the entry, when its
        /// Read call returns false. Lists and maps with no subtype, and unknown type strings,
        /// return null without reading.
        /// </summary>
        static object UnpackInDeed(Unpacker unpacker, ProtocolData format)
        {
            switch (format.type)
            {
                case T_STRING:
                    string sval;
                    if (unpacker.ReadString(out sval))
                    {
                        return sval;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_SHORT:
                    short shortVal;
                    if (unpacker.ReadInt16(out shortVal))
                    {
                        return shortVal;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_INT:
                    int iVal;
                    if (unpacker.ReadInt32(out iVal))
                    {
                        return iVal;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_LONG:
                    long lVal;
                    if (unpacker.ReadInt64(out lVal))
                    {
                        return lVal;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_FLOAT:
                    float flt;
                    if (unpacker.ReadSingle(out flt))
                    {
                        return flt;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_DOUBLE:
                    double dVal;
                    if (unpacker.ReadDouble(out dVal))
                    {
                        return dVal;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_BOOL:
                    bool boolVal;
                    if (unpacker.ReadBoolean(out boolVal))
                    {
                        return boolVal;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_BYTE:
                    byte byteVal;
                    if (unpacker.ReadByte(out byteVal))
                    {
                        return byteVal;
                    }
                    throw SerializationExceptions.NewMissingProperty(format.name);
                case T_LIST:
                    if (format.subtype != null)
                    {
                        // A pack without packinfo takes the generic branch below, as a plain pack.
                        if (format.subtype.type == T_PACK && format.subtype.packinfo?.Count > 0)
                        {
                            // Each array element is a binary value holding one packed item, read
                            // with its own unpacker against the sorted packinfo. The result is a
                            // List of dictionaries, not the object[] that PackInDeed takes, so a
                            // round trip changes the collection type.
                            var itemData = unpacker.ReadItemData();
                            IList<IDictionary<string, object>> resList = new List<IDictionary<string, object>>();
                            foreach (var item in itemData.AsEnumerable())
                            {
                                var itemStream = new MemoryStream(item.AsBinary());
                                var itemUnpacker = Unpacker.Create(itemStream);
                                format.subtype.packinfo.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                                resList.Add(DoUnpack(itemUnpacker, format.subtype.packinfo));
                            }
                            return resList;
                        }
                        else
                        {
                            // The whole array is read as MessagePackObject items first. Nested
                            // kinds are then unpacked from each item's binary bytes, and scalar
                            // items go through Convert.
                            var itemData = unpacker.ReadItemData();
                            IList<object> resList = new List<object>();
                            foreach (var item in itemData.AsEnumerable())
                            {
                                if (format.subtype.type == T_LIST || format.subtype.type == T_MAP ||
                                    format.subtype.type == T_PACK)
                                {
                                    var itemStream = new MemoryStream(item.AsBinary());
                                    var itemUnpacker = Unpacker.Create(itemStream);
                                    resList.Add(UnpackInDeed(itemUnpacker,
                                        new ProtocolData
                                        {
                                            type = format.subtype.type,
                                            subtype = format.subtype.subtype,
                                            packinfo = format.subtype.packinfo
                                        }));
                                    continue;
                                }
                                // Convert goes through the item's text form, so an element packed
                                // as int 5 becomes "5" and is parsed back as 5.
                                resList.Add(Convert(item, format.subtype.type));
                            }
                            return resList;
                        }
                    }
                    break;
                case T_MAP:
                    if (format.subtype != null)
                    {
                        // A pack without packinfo takes the generic branch below, as a plain pack.
                        if (format.subtype.type == T_PACK && format.subtype.packinfo?.Count > 0)
                        {
                            // Keys come back as strings through ToString; each value is a binary
                            // holding one packed item.
                            var itemData = unpacker.ReadItemData();
                            var resMap = new Dictionary<string, object>();

                            foreach (var item in itemData.AsDictionary())
                            {
                                var itemStream = new MemoryStream(item.Value.AsBinary());
                                var itemUnpacker = Unpacker.Create(itemStream);
                                format.subtype.packinfo.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                                resMap[item.Key.ToString()] = DoUnpack(itemUnpacker, format.subtype.packinfo);
                            }
                            return resMap;
                        }
                        else
                        {
                            var itemData = unpacker.ReadItemData();
                            var resMap = new Dictionary<string, object>();

                            foreach (var item in itemData.AsDictionary())
                            {

                                if (format.subtype.type == T_LIST || format.subtype.type == T_MAP ||
                                       format.subtype.type == T_PACK)
                                {
                                    var itemStream = new MemoryStream(item.Value.AsBinary());
                                    var itemUnpacker = Unpacker.Create(itemStream);
                                    resMap[item.Key.ToString()] = UnpackInDeed(itemUnpacker,
                                        new ProtocolData
                                        {
                                            type = format.subtype.type,
                                            subtype = format.subtype.subtype,
                                            packinfo = format.subtype.packinfo
                                        });
                                    continue;
                                }

                                // Scalar map values are parsed back by Convert, just as list
                                // elements are.
                                resMap[item.Key.ToString()] = Convert(item.Value, format.subtype.type);
                            }
                            return resMap;

                        }
                    }
                    break;
                case T_PACK:
                    // Matches the field-list form written by PackInDeed: one binary value,
                    // unpacked with its own unpacker after sorting packinfo into the same order.
                    // If no binary can be read, a plain Exception is thrown.
                    if (format.packinfo != null && format.packinfo.Count > 0)
                    {
                        byte[] buffers;
                        if (!unpacker.ReadBinary(out buffers))
                        {
                            throw new Exception("can not get pack byte array");
                        }
                        var itemStream = new MemoryStream(buffers);
                        var itemUnpacker = Unpacker.Create(itemStream);
                        format.packinfo.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
                        return DoUnpack(itemUnpacker, format.packinfo);
                    }
                    // Without a field list, the map written by PackDictionary is read back whole;
                    // the values stay as MessagePackObject items and are neither converted nor
                    // recursed into.
                    var packMap = new Dictionary<string, object>();
                    foreach (var item in unpacker.ReadItemData().AsDictionary())
                    {
                        packMap[item.Key.ToString()] = item.Value;
                    }
                    return packMap;
            }
            return null;
        }

        /// <summary>
        /// Type names are matched exactly and case-sensitively against ProtocolData type strings.
        /// Any other name writes nothing when packing and reads as null in UnpackInDeed.
        /// </summary>
        private const string T_STRING = "string";
        private const string T_SHORT = "short";
        private const string T_INT = "int";
        private const string T_LONG = "long";
        private const string T_FLOAT = "float";
        private const string T_DOUBLE = "double";
        private const string T_BOOL = "bool";
        private const string T_BYTE = "byte";
        private const string T_LIST = "list";
        private const string T_MAP = "map";
        private const string T_PACK = "pack";

        /// <summary>
        /// Turns a MessagePackObject scalar into the declared CLR type by parsing its ToString
        /// text, so text that does not fit the type throws FormatException or OverflowException: an
        /// item holding 300 declared "byte" overflows. Other type names return the item unchanged.
        /// </summary>
        private static object Convert(object obj, string type)
        {
            switch (type)
            {
                case T_STRING:
                    return obj.ToString();
                case T_SHORT:
                    return short.Parse(obj.ToString());
                case T_INT:
                    return int.Parse(obj.ToString());
                case T_LONG:
                    return long.Parse(obj.ToString());
                case T_FLOAT:
                    return float.Parse(obj.ToString());
                case T_DOUBLE:
                    return double.Parse(obj.ToString());
                case T_BOOL:
                    return bool.Parse(obj.ToString());
                case T_BYTE:
                    return byte.Parse(obj.ToString());
                default:
                    return obj;
            }
        }

        /// <summary>
        /// Reads from the stream's current position and leaves the stream open. formats is sorted
        /// in place, the same way Pack sorts it, before reading.
        /// </summary>
        public static IDictionary<string, object> Unpack(Stream stream, List<ProtocolData> formats)
        {
            var unpacker = Unpacker.Create(stream);
            formats.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
            return DoUnpack(unpacker, formats);
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream that is disposed after reading; property2type is the
        /// same kind of entry list that the stream overload calls formats.
        /// </summary>
        public static IDictionary<string, object> Unpack(byte[] bytes, List<ProtocolData> property2type)
        {
            using (var ms = new MemoryStream(bytes))
            {
                return Unpack(ms, property2type);
            }
        }
        #endregion

        /// <summary>
        /// Maps each public field, instance or static, to its value by name in a SortedDictionary;
        /// properties are ignored. Arrays of non-plain elements become arrays of nested field
        /// dictionaries, and any IDictionary becomes a Dictionary with string keys and nested
        /// objects converted. Every other field keeps its value. A null obj throws
        /// NullReferenceException at GetType.
        /// </summary>
        public static SortedDictionary<string, object> ConvertToDictionary(object obj)
        {
            var fieldInfos = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
            var dic = new SortedDictionary<string, object>();
            foreach (var fieldInfo in fieldInfos)
            {
                // Strings, numbers and null stay as they are: only objects become dictionaries.
                if (fieldInfo.FieldType.IsArray && fieldInfo.GetValue(obj) != null && !IsPlain(fieldInfo.FieldType.GetElementType()))
                {
                    var structList = new List<SortedDictionary<string, object>>();
                    foreach (var item in (object[])fieldInfo.GetValue(obj))
                    {
                        structList.Add(ConvertToDictionary(item));
                    }
                    // Stored as a SortedDictionary<string, object>[], which is an object[], so the
                    // list branch of PackInDeed can cast it and treat each element as an
                    // IDictionary<string, object>.
                    dic[fieldInfo.Name] = structList.ToArray();
                }
                else if (typeof(IDictionary).IsAssignableFrom(fieldInfo.FieldType) && fieldInfo.GetValue(obj) != null)
                {
                    var structMap = new Dictionary<string, object>();
                    var idic = (IDictionary)fieldInfo.GetValue(obj);
                    foreach (var key in idic.Keys)
                    {
                        // Keys are stringified, so an int key 1 becomes "1", and two keys with the
                        // same text collapse into the last one seen.
                        structMap[key.ToString()] = idic[key] == null || IsPlain(idic[key].GetType()) ? idic[key] : ConvertToDictionary(idic[key]);
                    }
                    dic[fieldInfo.Name] = structMap;
                }
                else
                {
                    dic[fieldInfo.Name] = fieldInfo.GetValue(obj);
                }
            }
            return dic;
        }

        /// <summary>
        /// True for CLR primitive types such as int, bool, byte, char and double, and for string.
        /// Decimal, enums and other structs count as not plain, so they are reflected over.
        /// </summary>
        static bool IsPlain(Type type)
        {
            return type.IsPrimitive || type == typeof(string);
        }
    }
}
