/*
 * Reader and writer contracts that decode or encode a datum of type T against Avro schemas, plus
 * matching parameterless and one-argument delegates.
 */
using Avro.IO;

namespace Avro.Generic
{
    public interface DatumReader<T>
    {
        Schema ReaderSchema { get; }
        Schema WriterSchema { get; }

        T Read(T reuse, Decoder decoder);
    }
    public interface DatumWriter<T>
    {
        Schema Schema { get; }
        void Write(T datum, Encoder encoder);
    }
    public delegate T Reader<T>();
    public delegate void Writer<T>(T t);
}
