using System;

namespace Avro.Specific
{
    /// <summary> Generated specific classes, which implement this interface,
    /// should always provide a no-arg public constructor. This constructor is
    /// used to create instances of generated classes. Further, getter and setter
    /// methods on generated classes use this interface, speeding up performance
    /// as they avoid reflection-based method look ups.
    /// </summary>
    public interface ISpecificRecord
    {
        /// <summary>
        /// Get and Put take a field's position in this schema, counted from 0. Put accepts Object,
        /// so the value's type is not checked at compile time.
        /// </summary>
        Schema Schema { get; }
        
        /// <summary>
        /// Get the value of a field given its position in the schema.
        /// </summary>
        /// <param name="fieldPos">Position of the field whose value is to be retrieved.</param>
        /// <returns>The value at the given position.</returns>
        Object Get( int fieldPos );
        
        /// <summary>
        /// Set the value of a field given its position in the schema.
        /// </summary>
        /// <param name="fieldPos">Position of the field whose value is to be set.</param>
        /// <param name="fieldValue">Value to be set.</param>
        void Put( int fieldPos, Object fieldValue );
    }
}
