/*
 * Carries a Config row as an Avro specific record, an int ID paired with a list of strings,
 * exchanged by position through Get and Put in the order tableName, ID, Value.
 */
using System;
using System.Collections.Generic;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class ConfigDef : ISpecificRecord
		{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"ConfigDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"Config\",\"type\":\"string\"},{\"name\":\"ID\",\"type\":\"int\"},{\"name\":\"Value\",\"type\":{\"type\":\"array\",\"items\":\"string\"}}]}");
		private string _tableName;
		private int _ID;
		private IList<System.String> _Value;
		/// <summary>
		/// Value stays null until it is set, so code that reads it before Put must handle a null
		/// list.
		/// </summary>
		public ConfigDef()
		{
		}
		public virtual Schema Schema
		{
		get
		{
			return _SCHEMA;
		}
		}
		public string tableName
		{
		get
		{
			return this._tableName;
		}
		set
		{
			this._tableName = value;
		}
		}
		public int ID
		{
		get
		{
			return this._ID;
		}
		set
		{
			this._ID = value;
		}
		}
		public IList<System.String> Value
		{
		get
		{
			return this._Value;
		}
		set
		{
			this._Value = value;
		}
		}
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return ID;
		case 2: return Value;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: ID = (System.Int32)fieldValue; break;
		// The cast keeps the same list reference, so later changes to that list show through
		// Value. A value that is not an IList<string> throws InvalidCastException.
		case 2: Value = (IList<System.String>)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
	}
}
