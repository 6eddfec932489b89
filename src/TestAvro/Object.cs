/*
 * A four-byte Avro fixed type. The constructor hands fixedSize to SpecificFixed, so the buffer
 * size, FixedSize and the schema's size all agree at 4.
 */
using System;
using Avro;
using Avro.Specific;

namespace TestAvro
{
    public class Object : SpecificFixed
    {
        public static Schema _SCHEMA = Avro.Schema.Parse("{\"type\":\"fixed\",\"name\":\"Object\",\"namespace\":\"TestAvro\",\"size\":4}");
        private static uint fixedSize = 4;
        public Object() : base(fixedSize)
        { }

        public override Schema Schema
        {
            get
            {
                return _SCHEMA;
            }
        }
        public static uint FixedSize
        {
            get
            {
                return fixedSize;
            }
        }
        
    }
}
