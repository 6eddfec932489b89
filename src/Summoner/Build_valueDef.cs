/*
 * Stores a Build_value row as an Avro specific record: tableName, ID, Type, Level, the integer Exp
 * and the text Effect, read and written by position through Get and Put in schema order. Two
 * derived views sit on top of these fields. EffectInfo parses Effect into an integer pair, and
 * BuildType reinterprets the raw Type number as the BuildType enum.
 */
using System;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class Build_valueDef : ISpecificRecord
		{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"Build_valueDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"Build_value\",\"type\":\"string\"},{\"name\":\"ID\",\"type\":\"int\"},{\"name\":\"Type\",\"type\":\"int\"},{\"name\":\"Level\",\"type\":\"int\"},{\"name\":\"Exp\",\"type\":\"int\"},{\"name\":\"Effect\",\"type\":\"string\"}]}");
		private string _tableName;
		private int _ID;
		private int _Type;
		private int _Level;
		private int _Exp;
		private string _Effect;
		public Build_valueDef()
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
		public int Type
		{
		get
		{
			return this._Type;
		}
		set
		{
			this._Type = value;
		}
		}
		public int Level
		{
		get
		{
			return this._Level;
		}
		set
		{
			this._Level = value;
		}
		}
		public int Exp
		{
		get
		{
			return this._Exp;
		}
		set
		{
			this._Exp = value;
		}
		}
		public string Effect
		{
		get
		{
			return this._Effect;
		}
		set
		{
			this._Effect = value;
		}
		}
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return ID;
		case 2: return Type;
		case 3: return Level;
		case 4: return Exp;
		case 5: return Effect;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		/// <summary>
		/// Position 4 is unboxed as an int here, unlike the text Exp in Build_furnitureDef, so a
		/// string value at that slot throws InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: ID = (System.Int32)fieldValue; break;
		case 2: Type = (System.Int32)fieldValue; break;
		case 3: Level = (System.Int32)fieldValue; break;
		case 4: Exp = (System.Int32)fieldValue; break;
		case 5: Effect = (System.String)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
		/// <summary>
		/// Splits Effect on commas and parses the first two parts, so "5,20" gives PairVale(5, 20).
		/// Null, empty or comma-free text returns null.
		/// </summary>
		public PairVale<int, int> EffectInfo
		{
		get
		{
			if(!string.IsNullOrEmpty(Effect))
			{
				if(Effect.Contains(","))
				{
					//读取存储在表格中的数据
					string[] drops = Effect.Split(',');
					PairVale<int, int> effect = new PairVale<int, int>(int.Parse(drops[0]), int.Parse(drops[1]));
					return effect;
				}
			}
			return null;
		}
		}
		/// <summary>
		/// A plain enum cast with no range check, so a Type with no matching BuildType member comes
		/// back as that bare number.
		/// </summary>
		public BuildType BuildType
		{
		get
		{
			return (BuildType)this.Type;
		}
		}
	}
}
