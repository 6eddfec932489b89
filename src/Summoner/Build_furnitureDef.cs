/*
 * Keeps one Build_furniture row as an Avro specific record: tableName, the ints ID, Level and
 * Item, and the text fields Exp and Sell, exchanged by position through Get and Put in schema
 * order. ExpInfo and SellInfo turn the comma-separated Exp and Sell text into integer pairs on
 * every read and do not cache the result.
 */
using System;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class Build_furnitureDef : ISpecificRecord
		{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"Build_furnitureDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"Build_furniture\",\"type\":\"string\"},{\"name\":\"ID\",\"type\":\"int\"},{\"name\":\"Level\",\"type\":\"int\"},{\"name\":\"Item\",\"type\":\"int\"},{\"name\":\"Exp\",\"type\":\"string\"},{\"name\":\"Sell\",\"type\":\"string\"}]}");
		private string _tableName;
		private int _ID;
		private int _Level;
		private int _Item;
		private string _Exp;
		private string _Sell;
		public Build_furnitureDef()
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
		public int Item
		{
		get
		{
			return this._Item;
		}
		set
		{
			this._Item = value;
		}
		}
		public string Exp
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
		public string Sell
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
		/// <summary>
		/// Positions 0 to 5 match the schema order; any other position throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return ID;
		case 2: return Level;
		case 3: return Item;
		case 4: return Exp;
		case 5: return Sell;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: ID = (System.Int32)fieldValue; break;
		case 2: Level = (System.Int32)fieldValue; break;
		case 3: Item = (System.Int32)fieldValue; break;
		case 4: Exp = (System.String)fieldValue; break;
		case 5: Sell = (System.String)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
		/// <summary>
		/// Parses Exp on every access: "200,15" gives PairVale(200, 15), and text after a second
		/// comma is ignored. Null, empty or comma-free text gives null, while a non-numeric part
		/// such as "a,5" makes int.Parse throw FormatException.
		/// </summary>
		public PairVale<int,int> ExpInfo
		{
		get
		{
			if(!string.IsNullOrEmpty(Exp))
			{
				if(Exp.Contains(","))
				{
					//读取存储在表格中的数据
					string[] drops = Exp.Split(',');
					PairVale<int, int> exp = new PairVale<int, int>(int.Parse(drops[0]), int.Parse(drops[1]));
					return exp;
				}
			}
			return null;
		}
		}
		/// <summary>
		/// Applies the same parsing as ExpInfo to Sell, so "3,100" yields PairVale(3, 100) and
		/// "100" alone yields null.
		/// </summary>
		public PairVale<int,int> SellInfo
		{
		get
		{
			if(!string.IsNullOrEmpty(Sell))
			{
				if(Sell.Contains(","))
				{
					//读取存储在表格中的数据
					string[] drops = Sell.Split(',');
					PairVale<int, int> sell = new PairVale<int, int>(int.Parse(drops[0]), int.Parse(drops[1]));
					return sell;
				}
			}
			return null;
		}
		}
	}
}
