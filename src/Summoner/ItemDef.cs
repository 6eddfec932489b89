/*
 * Represents an Item row as an Avro specific record with eleven fields, exchanged by position
 * through Get and Put in schema order, including the string list DropGroup and the int list Sell.
 * Property names match the schema field names exactly, Nema included. On top of the raw fields,
 * DropGroupInfo parses each DropGroup entry into an integer pair, and ItemType and ItemQuality
 * reinterpret the raw Type and Quality numbers as enums.
 */
using System;
using System.Collections.Generic;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class ItemDef : ISpecificRecord
		{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"ItemDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"Item\",\"type\":\"string\"},{\"name\":\"ID\",\"type\":\"int\"},{\"name\":\"Nema\",\"type\":\"string\"},{\"name\":\"Quality\",\"type\":\"int\"},{\"name\":\"Type\",\"type\":\"int\"},{\"name\":\"Icon\",\"type\":\"string\"},{\"name\":\"UseLimit\",\"type\":\"int\"},{\"name\":\"DropGroup\",\"type\":{\"type\":\"array\",\"items\":\"string\"}},{\"name\":\"Buff\",\"type\":\"int\"},{\"name\":\"Sell\",\"type\":{\"type\":\"array\",\"items\":\"int\"}},{\"name\":\"Des\",\"type\":\"string\"}]}");
		private string _tableName;
		private int _ID;
		private string _Nema;
		private int _Quality;
		private int _Type;
		private string _Icon;
		private int _UseLimit;
		private IList<System.String> _DropGroup;
		private int _Buff;
		private IList<System.Int32> _Sell;
		private string _Des;
		public ItemDef()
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
		public string Nema
		{
		get
		{
			return this._Nema;
		}
		set
		{
			this._Nema = value;
		}
		}
		public int Quality
		{
		get
		{
			return this._Quality;
		}
		set
		{
			this._Quality = value;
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
		public string Icon
		{
		get
		{
			return this._Icon;
		}
		set
		{
			this._Icon = value;
		}
		}
		public int UseLimit
		{
		get
		{
			return this._UseLimit;
		}
		set
		{
			this._UseLimit = value;
		}
		}
		public IList<System.String> DropGroup
		{
		get
		{
			return this._DropGroup;
		}
		set
		{
			this._DropGroup = value;
		}
		}
		public int Buff
		{
		get
		{
			return this._Buff;
		}
		set
		{
			this._Buff = value;
		}
		}
		public IList<System.Int32> Sell
		{
		get
		{
			return this._Sell;
		}
		set
		{
			this._Sell = value;
		}
		}
		public string Des
		{
		get
		{
			return this._Des;
		}
		set
		{
			this._Des = value;
		}
		}
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return ID;
		case 2: return Nema;
		case 3: return Quality;
		case 4: return Type;
		case 5: return Icon;
		case 6: return UseLimit;
		case 7: return DropGroup;
		case 8: return Buff;
		case 9: return Sell;
		case 10: return Des;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		/// <summary>
		/// Positions 7 and 9 take whole lists by a reference cast, so a list with the wrong element
		/// type (for example IList&lt;long&gt; at 9) throws InvalidCastException. Positions outside
		/// 0 to 10 throw AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: ID = (System.Int32)fieldValue; break;
		case 2: Nema = (System.String)fieldValue; break;
		case 3: Quality = (System.Int32)fieldValue; break;
		case 4: Type = (System.Int32)fieldValue; break;
		case 5: Icon = (System.String)fieldValue; break;
		case 6: UseLimit = (System.Int32)fieldValue; break;
		case 7: DropGroup = (IList<System.String>)fieldValue; break;
		case 8: Buff = (System.Int32)fieldValue; break;
		case 9: Sell = (IList<System.Int32>)fieldValue; break;
		case 10: Des = (System.String)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
		/// <summary>
		/// Builds a fresh list on each read by walking DropGroup in order and keeping only the
		/// entries that contain a comma. For example, ["101,2", "", "7", "102,1"] yields two pairs,
		/// (101, 2) and (102, 1). DropGroup must be set first, because a null list throws on Count,
		/// and a non-numeric part throws FormatException from int.Parse.
		/// </summary>
		public List<PairVale<int, int>> DropGroupInfo
		{
		get
		{
			List<PairVale<int, int>> list = new List<PairVale<int, int>>();
			if(this.DropGroup.Count>0)
			{
				for(int i=0;i<this.DropGroup.Count;i++)
				{
					System.String dropInfoStr = this.DropGroup[i];
					if(!string.IsNullOrEmpty(dropInfoStr))
					{
						if(dropInfoStr.Contains(","))
						{
							//读取存储在表格中的数据
							string[] drops = dropInfoStr.Split(',');
							list.Add(new PairVale<int, int>(int.Parse(drops[0]), int.Parse(drops[1])));
						}
					}
				}
			}
			return list;
		}
		}
		/// <summary>
		/// An unchecked enum cast of Type, so numbers with no ItemType member pass through
		/// unchanged.
		/// </summary>
		public ItemType ItemType
		{
		get
		{
			return (ItemType)this.Type;
		}
		}
		/// <summary>
		/// The same unchecked cast, applied to Quality to give an ItemQuality.
		/// </summary>
		public ItemQuality ItemQuality
		{
		get
		{
			return (ItemQuality)this.Quality;
		}
		}
	}
}
