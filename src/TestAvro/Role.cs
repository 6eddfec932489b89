/*
 * An Avro record that covers most schema kinds: int, string, long, float, boolean, bytes, an enum,
 * a map of strings, a map of int maps, and an int array. Get and Put reach them by positions 0 to
 * 9 in the order the schema lists them, so a field added to the schema needs a matching case in
 * both switches. Setters store the given reference itself, so an array or collection changed by
 * the caller later shows through.
 */
using System;
using System.Collections.Generic;
using Avro;
using Avro.Specific;

namespace TestAvro
{
	public class Role : ISpecificRecord
	{
		/// <summary>
		/// The enum's values come from the symbol list inside this string, from eInvalid to eCount.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"Role\",\"namespace\":\"TestAvro\",\"fields\":[{\"name\":\"ver\",\"type\":\"int\"},{\"name\":\"rolename\",\"type\":\"string\"},{\"name\":\"guildId\",\"type\":\"long\"},{\"name\":\"mana\",\"type\":\"float\"},{\"name\":\"boss\",\"type\":\"boolean\"},{\"name\":\"buffers\",\"type\":\"bytes\"},{\"name\":\"ETestType\",\"type\":{\"type\":\"enum\",\"name\":\"ETestType\",\"namespace\":\"TestAvro\",\"symbols\":[\"eInvalid\",\"eOne\",\"eTwo\",\"eThree\",\"eCount\"]}},{\"name\":\"weaponDict\",\"type\":{\"type\":\"map\",\"values\":\"string\"}},{\"name\":\"complexDict\",\"type\":{\"type\":\"map\",\"values\":{\"type\":\"map\",\"values\":\"int\"}}},{\"name\":\"intList\",\"type\":{\"type\":\"array\",\"items\":\"int\"}}]}");
		private int _ver;
		private string _rolename;
		private long _guildId;
		private float _mana;
		private bool _boss;
		private byte[] _buffers;
		private TestAvro.ETestType _ETestType;
		private IDictionary<string, string> _weaponDict;
		private IDictionary<string, IDictionary<string, int>> _complexDict;
		private IList<int> _intList;
		public virtual Schema Schema
		{
			get
			{
				return Role._SCHEMA;
			}
		}
		public int ver
		{
			get
			{
				return this._ver;
			}
			set
			{
				this._ver = value;
			}
		}
		public string rolename
		{
			get
			{
				return this._rolename;
			}
			set
			{
				this._rolename = value;
			}
		}
		public long guildId
		{
			get
			{
				return this._guildId;
			}
			set
			{
				this._guildId = value;
			}
		}
		public float mana
		{
			get
			{
				return this._mana;
			}
			set
			{
				this._mana = value;
			}
		}
		public bool boss
		{
			get
			{
				return this._boss;
			}
			set
			{
				this._boss = value;
			}
		}
		public byte[] buffers
		{
			get
			{
				return this._buffers;
			}
			set
			{
				this._buffers = value;
			}
		}
		public TestAvro.ETestType ETestType
		{
			get
			{
				return this._ETestType;
			}
			set
			{
				this._ETestType = value;
			}
		}
		public IDictionary<string, string> weaponDict
		{
			get
			{
				return this._weaponDict;
			}
			set
			{
				this._weaponDict = value;
			}
		}
		public IDictionary<string, IDictionary<string, int>> complexDict
		{
			get
			{
				return this._complexDict;
			}
			set
			{
				this._complexDict = value;
			}
		}
		public IList<int> intList
		{
			get
			{
				return this._intList;
			}
			set
			{
				this._intList = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.ver;
			case 1: return this.rolename;
			case 2: return this.guildId;
			case 3: return this.mana;
			case 4: return this.boss;
			case 5: return this.buffers;
			case 6: return this.ETestType;
			case 7: return this.weaponDict;
			case 8: return this.complexDict;
			case 9: return this.intList;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.ver = (System.Int32)fieldValue; break;
			case 1: this.rolename = (System.String)fieldValue; break;
			case 2: this.guildId = (System.Int64)fieldValue; break;
			// Needs a boxed float; a boxed double throws.
			case 3: this.mana = (System.Single)fieldValue; break;
			case 4: this.boss = (System.Boolean)fieldValue; break;
			case 5: this.buffers = (System.Byte[])fieldValue; break;
			case 6: this.ETestType = (TestAvro.ETestType)fieldValue; break;
			// The cast succeeds for any object that implements the interface, so any map type the
			// reader builds fits.
			case 7: this.weaponDict = (IDictionary<System.String, System.String>)fieldValue; break;
			// IDictionary is invariant, so a Dictionary<string, Dictionary<string, int>> fails
			// this cast. The object must implement the interface with IDictionary<string, int> as
			// its value type.
			case 8: this.complexDict = (IDictionary<System.String, IDictionary<System.String, System.Int32>>)fieldValue; break;
			case 9: this.intList = (IList<System.Int32>)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
