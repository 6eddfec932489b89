/*
 * Holds one table row, a name plus five integers, and lets the Avro specific reader and writer
 * reach the fields by position. The schema string lists the fields in the same order that Get and
 * Put switch on, so position 0 is tableName and position 5 is Value. When a reader resolves data
 * whose schema lacks tableName, the schema's default fills it with "Achievement".
 */
using System;
using Avro;
using Avro.Specific;
namespace Summoner
{
	public class AchievementDef : ISpecificRecord
	{
		/// <summary>
		/// Parsed once when the class is first used; its field order must stay in step with the
		/// case numbers in Get and Put.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"AchievementDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"Achievement\",\"type\":\"string\"},{\"name\":\"ID\",\"type\":\"int\"},{\"name\":\"Key\",\"type\":\"int\"},{\"name\":\"Class\",\"type\":\"int\"},{\"name\":\"Type1\",\"type\":\"int\"},{\"name\":\"Value\",\"type\":\"int\"}]}");
		private string _tableName;
		private int _ID;
		private int _Key;
		private int _Class;
		private int _Type1;
		private int _Value;
		public virtual Schema Schema
		{
			get
			{
				return AchievementDef._SCHEMA;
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
		public int Key
		{
			get
			{
				return this._Key;
			}
			set
			{
				this._Key = value;
			}
		}
		public int Class
		{
			get
			{
				return this._Class;
			}
			set
			{
				this._Class = value;
			}
		}
		public int Type1
		{
			get
			{
				return this._Type1;
			}
			set
			{
				this._Type1 = value;
			}
		}
		public int Value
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
			case 0: return this.tableName;
			case 1: return this.ID;
			case 2: return this.Key;
			case 3: return this.Class;
			case 4: return this.Type1;
			case 5: return this.Value;
			// Any position outside 0 to 5 throws.
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			// Each case unboxes to the exact field type, so a boxed long passed for an int field,
			// or null for any int field, throws rather than converting.
			case 0: this.tableName = (System.String)fieldValue; break;
			case 1: this.ID = (System.Int32)fieldValue; break;
			case 2: this.Key = (System.Int32)fieldValue; break;
			case 3: this.Class = (System.Int32)fieldValue; break;
			case 4: this.Type1 = (System.Int32)fieldValue; break;
			case 5: this.Value = (System.Int32)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
