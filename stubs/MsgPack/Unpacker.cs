// Replacement for MsgPack.Cli (not served): the Unpacker and MessagePackObject that Summoner's
// MsgPackSerializer calls, reading the MessagePack format through the MessagePack package.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MessagePack;

namespace MsgPack
{
    public class Unpacker
    {
        private readonly ReadOnlyMemory<byte> _data;
        private long _position;

        private Unpacker(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// This stub reads the whole stream into memory at creation, whereas MsgPack.Cli's Unpacker
        /// reads from the stream as items are requested.
        /// </summary>
        public static Unpacker Create(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new Unpacker(ms.ToArray());
        }

        /// <summary>Reads one value with the reader function; false at the end of data.</summary>
        private delegate T ReadFunc<T>(ref MessagePackReader reader);

        private bool Read<T>(ReadFunc<T> read, out T result)
        {
            var reader = new MessagePackReader(_data.Slice((int)_position));
            if (reader.End)
            {
                result = default(T);
                return false;
            }
            result = read(ref reader);
            _position += reader.Consumed;
            return true;
        }

        public bool ReadString(out string result) { return Read((ref MessagePackReader r) => r.ReadString(), out result); }
        public bool ReadInt16(out short result) { return Read((ref MessagePackReader r) => r.ReadInt16(), out result); }
        public bool ReadInt32(out int result) { return Read((ref MessagePackReader r) => r.ReadInt32(), out result); }
        public bool ReadInt64(out long result) { return Read((ref MessagePackReader r) => r.ReadInt64(), out result); }
        public bool ReadSingle(out float result) { return Read((ref MessagePackReader r) => r.ReadSingle(), out result); }
        public bool ReadDouble(out double result) { return Read((ref MessagePackReader r) => r.ReadDouble(), out result); }
        public bool ReadBoolean(out bool result) { return Read((ref MessagePackReader r) => r.ReadBoolean(), out result); }
        public bool ReadByte(out byte result) { return Read((ref MessagePackReader r) => r.ReadByte(), out result); }

        public bool ReadBinary(out byte[] result)
        {
            return Read((ref MessagePackReader r) => r.ReadBytes()?.ToArray(), out result);
        }

        /// <summary>Reads one whole item, with everything inside it.</summary>
        public MessagePackObject ReadItemData()
        {
            MessagePackObject item;
            if (!Read(MessagePackObject.Read, out item))
            {
                throw new InvalidOperationException("No more data to unpack.");
            }
            return item;
        }
    }

    /// <summary>One unpacked item: nil, a boolean, a number, a string, a binary, an array or a map.</summary>
    public struct MessagePackObject
    {
        private readonly object _value;

        private MessagePackObject(object value)
        {
            _value = value;
        }

        internal static MessagePackObject Read(ref MessagePackReader reader)
        {
            switch (reader.NextMessagePackType)
            {
                case MessagePackType.Nil:
                    reader.ReadNil();
                    return new MessagePackObject(null);
                case MessagePackType.Boolean:
                    return new MessagePackObject(reader.ReadBoolean());
                case MessagePackType.Integer:
                    return new MessagePackObject(reader.NextCode == MessagePackCode.UInt64 ? (object)reader.ReadUInt64() : reader.ReadInt64());
                case MessagePackType.Float:
                    return new MessagePackObject(reader.NextCode == MessagePackCode.Float32 ? (object)reader.ReadSingle() : reader.ReadDouble());
                case MessagePackType.String:
                    return new MessagePackObject(reader.ReadString());
                case MessagePackType.Binary:
                    return new MessagePackObject(reader.ReadBytes()?.ToArray());
                case MessagePackType.Array:
                    var items = new MessagePackObject[reader.ReadArrayHeader()];
                    for (int i = 0; i < items.Length; i++) items[i] = Read(ref reader);
                    return new MessagePackObject(items);
                case MessagePackType.Map:
                    int count = reader.ReadMapHeader();
                    var pairs = new List<KeyValuePair<MessagePackObject, MessagePackObject>>(count);
                    for (int i = 0; i < count; i++)
                    {
                        MessagePackObject key = Read(ref reader);
                        pairs.Add(new KeyValuePair<MessagePackObject, MessagePackObject>(key, Read(ref reader)));
                    }
                    return new MessagePackObject(pairs);
                // An extension item is skipped here and read as nil, whereas MsgPack.Cli keeps it
                // as an extended-type object.
                default:
                    reader.Skip();
                    return new MessagePackObject(null);
            }
        }

        public IEnumerable<MessagePackObject> AsEnumerable()
        {
            if (_value is MessagePackObject[] items) return items;
            throw new InvalidOperationException("Not an array: " + this);
        }

        public byte[] AsBinary()
        {
            if (_value is byte[] bytes) return bytes;
            if (_value is string text) return Encoding.UTF8.GetBytes(text);
            throw new InvalidOperationException("Not a binary: " + this);
        }

        /// <summary>
        /// This stub returns the map as a list of key-value pairs, which keeps duplicate keys and
        /// does no key lookup, whereas MsgPack.Cli returns a MessagePackObjectDictionary.
        /// </summary>
        public IList<KeyValuePair<MessagePackObject, MessagePackObject>> AsDictionary()
        {
            if (_value is List<KeyValuePair<MessagePackObject, MessagePackObject>> pairs) return pairs;
            throw new InvalidOperationException("Not a map: " + this);
        }

        public override string ToString()
        {
            switch (_value)
            {
                case null: return "null";
                case bool b: return b ? "True" : "False";
                case byte[] bytes: return Encoding.UTF8.GetString(bytes);
                case MessagePackObject[] items: return "[" + string.Join(", ", items) + "]";
                case List<KeyValuePair<MessagePackObject, MessagePackObject>> pairs:
                    var parts = new List<string>();
                    foreach (var pair in pairs) parts.Add(pair.Key + " : " + pair.Value);
                    return "{" + string.Join(", ", parts) + "}";
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                default: return _value.ToString();
            }
        }
    }
}
