/*
 * Declares an internal parameterless delegate that returns a value of type T.
 */
namespace Avro
{
    internal delegate T Function<T>();
}
