// Replacement for MsgPack.Cli (not served): the Packer that Summoner's MsgPackSerializer calls. It
// writes the MessagePack format through the MessagePack package; each call's bytes are in the stream
// at once.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
    public class Packer
    {
        private readonly Stream _stream;

        private Packer(Stream stream)
        {
            _stream = stream;
        }

        public static Packer Create(Stream stream)
        {
            return new Packer(stream);
        }

        /// <summary>Writes one value, by its runtime type, and hands its bytes to the stream.</summary>
        internal Packer Write(object value)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            WriteObject(ref writer, value);
            writer.Flush();
            _stream.Write(buffer.WrittenSpan);
            return this;
        }

        public Packer PackString(string value) { return Write(value); }
        public Packer Pack(short value) { return Write(value); }
        public Packer Pack(int value) { return Write(value); }
        public Packer Pack(long value) { return Write(value); }
        public Packer Pack(float value) { return Write(value); }
        public Packer Pack(double value) { return Write(value); }
        public Packer Pack(bool value) { return Write(value); }
        public Packer Pack(byte value) { return Write(value); }
        public Packer PackBinary(byte[] value) { return Write(value); }

        private static void WriteObject(ref MessagePackWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNil(); break;
                case string s: writer.Write(s); break;
                case bool b: writer.Write(b); break;
                case byte b: writer.Write(b); break;
                case short s: writer.Write(s); break;
                case int i: writer.Write(i); break;
                case long l: writer.Write(l); break;
                case float f: writer.Write(f); break;
                case double d: writer.Write(d); break;
                case byte[] bytes: writer.Write(bytes); break;
                case IDictionary map:
                    writer.WriteMapHeader(map.Count);
                    foreach (DictionaryEntry entry in map)
                    {
                        WriteObject(ref writer, entry.Key);
                        WriteObject(ref writer, entry.Value);
                    }
                    break;
                case ICollection items:
                    writer.WriteArrayHeader(items.Count);
                    foreach (object item in items) WriteObject(ref writer, item);
                    break;
                default:
                    MessagePackSerializer.Serialize(value.GetType(), ref writer, value, ContractlessStandardResolver.Options);
                    break;
            }
        }
    }

    public static class PackerExtensions
    {
        public static Packer PackArray<T>(this Packer packer, IEnumerable<T> items)
        {
            return packer.Write(new List<T>(items));
        }

        public static Packer PackMap<TKey, TValue>(this Packer packer, IDictionary<TKey, TValue> map)
        {
            return packer.Write(map);
        }

        public static Packer PackDictionary<TKey, TValue>(this Packer packer, IDictionary<TKey, TValue> map)
        {
            return packer.Write(map);
        }
    }
}
