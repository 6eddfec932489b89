// Replacement for MsgPack.Cli (not served): the object serializer and the exception helper that
// Summoner's MsgPackSerializer calls, over the MessagePack package (fields and properties by name).
using System;
using System.IO;
using System.Runtime.Serialization;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack.Serialization
{
    public class SerializationContext
    {
        public static SerializationContext Default { get; } = new SerializationContext();

        public MessagePackSerializer<T> GetSerializer<T>()
        {
            return new MessagePackSerializer<T>();
        }
    }

    public class MessagePackSerializer<T>
    {
        public void Pack(Stream stream, T objectTree)
        {
            MessagePackSerializer.Serialize(stream, objectTree, ContractlessStandardResolver.Options);
        }

        public T Unpack(Stream stream)
        {
            return MessagePackSerializer.Deserialize<T>(stream, ContractlessStandardResolver.Options);
        }
    }

    public static class SerializationExceptions
    {
        public static Exception NewMissingProperty(string name)
        {
            return new SerializationException("Property '" + name + "' is missing.");
        }
    }
}
