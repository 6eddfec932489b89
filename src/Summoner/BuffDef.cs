/*
 * Holds one row of the Buff table as an Avro specific record. The parsed schema in _SCHEMA lists
 * thirteen fields, and the private fields, properties, Get and Put follow that list in the same
 * order. An Avro reader fills a new instance by calling Put with each field's position and boxed
 * value, and a writer reads the values back through Get. The position numbers in both switches
 * must therefore stay in step with the schema JSON.
 */
using System;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class BuffDef : ISpecificRecord
		{
		/// <summary>
		/// Parsed once, when the type is first used, and shared by every instance. The constructor
		/// does not apply the Buff default declared for tableName, so _tableName stays null until
		/// Put or the setter runs.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"BuffDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"Buff\",\"type\":\"string\"},{\"name\":\"ID\",\"type\":\"int\"},{\"name\":\"Name\",\"type\":\"string\"},{\"name\":\"Description\",\"type\":\"string\"},{\"name\":\"ActionProperty\",\"type\":\"int\"},{\"name\":\"MaxProperty\",\"type\":\"int\"},{\"name\":\"MinProperty\",\"type\":\"int\"},{\"name\":\"ActionType\",\"type\":\"int\"},{\"name\":\"Amount\",\"type\":\"int\"},{\"name\":\"RuleType\",\"type\":\"int\"},{\"name\":\"Duration\",\"type\":\"int\"},{\"name\":\"ActiveCount\",\"type\":\"int\"},{\"name\":\"RemovedIfDisactive\",\"type\":\"boolean\"}]}");
		private string _tableName;
		private int _ID;
		private string _Name;
		private string _Description;
		private int _ActionProperty;
		private int _MaxProperty;
		private int _MinProperty;
		private int _ActionType;
		private int _Amount;
		private int _RuleType;
		private int _Duration;
		private int _ActiveCount;
		private bool _RemovedIfDisactive;
		/// <summary>
		/// Leaves every field at its CLR default (null strings, zero ints, false) until Put or the
		/// setters fill it.
		/// </summary>
		public BuffDef()
		{
		}
		/// <summary>
		/// Returns the shared static schema, so every instance reports the same record layout.
		/// </summary>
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
		public string Name
		{
		get
		{
			return this._Name;
		}
		set
		{
			this._Name = value;
		}
		}
		public string Description
		{
		get
		{
			return this._Description;
		}
		set
		{
			this._Description = value;
		}
		}
		public int ActionProperty
		{
		get
		{
			return this._ActionProperty;
		}
		set
		{
			this._ActionProperty = value;
		}
		}
		public int MaxProperty
		{
		get
		{
			return this._MaxProperty;
		}
		set
		{
			this._MaxProperty = value;
		}
		}
		public int MinProperty
		{
		get
		{
			return this._MinProperty;
		}
		set
		{
			this._MinProperty = value;
		}
		}
		public int ActionType
		{
		get
		{
			return this._ActionType;
		}
		set
		{
			this._ActionType = value;
		}
		}
		public int Amount
		{
		get
		{
			return this._Amount;
		}
		set
		{
			this._Amount = value;
		}
		}
		public int RuleType
		{
		get
		{
			return this._RuleType;
		}
		set
		{
			this._RuleType = value;
		}
		}
		public int Duration
		{
		get
		{
			return this._Duration;
		}
		set
		{
			this._Duration = value;
		}
		}
		public int ActiveCount
		{
		get
		{
			return this._ActiveCount;
		}
		set
		{
			this._ActiveCount = value;
		}
		}
		public bool RemovedIfDisactive
		{
		get
		{
			return this._RemovedIfDisactive;
		}
		set
		{
			this._RemovedIfDisactive = value;
		}
		}
		/// <summary>
		/// Maps a schema position to its property and boxes the ints and the bool; for example,
		/// position 10 returns Duration. Any position outside 0 to 12 throws AvroRuntimeException
		/// naming the index.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return ID;
		case 2: return Name;
		case 3: return Description;
		case 4: return ActionProperty;
		case 5: return MaxProperty;
		case 6: return MinProperty;
		case 7: return ActionType;
		case 8: return Amount;
		case 9: return RuleType;
		case 10: return Duration;
		case 11: return ActiveCount;
		case 12: return RemovedIfDisactive;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		/// <summary>
		/// Unboxes by position with direct casts. A boxed int at an int slot works, but a null or
		/// another type (such as a long) at positions 1 or 4 to 12 throws. A null at positions 0, 2
		/// or 3 is stored as a null string.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: ID = (System.Int32)fieldValue; break;
		case 2: Name = (System.String)fieldValue; break;
		case 3: Description = (System.String)fieldValue; break;
		case 4: ActionProperty = (System.Int32)fieldValue; break;
		case 5: MaxProperty = (System.Int32)fieldValue; break;
		case 6: MinProperty = (System.Int32)fieldValue; break;
		case 7: ActionType = (System.Int32)fieldValue; break;
		case 8: Amount = (System.Int32)fieldValue; break;
		case 9: RuleType = (System.Int32)fieldValue; break;
		case 10: Duration = (System.Int32)fieldValue; break;
		case 11: ActiveCount = (System.Int32)fieldValue; break;
		case 12: RemovedIfDisactive = (System.Boolean)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
	}
}
