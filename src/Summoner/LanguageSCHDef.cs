/*
 * Keeps one LanguageSCH row as an Avro specific record with five string fields keyed by
 * LanguageID, read and written by position through Get and Put. The order is tableName,
 * LanguageID, Notes, _Tag, SCH. Position 2 is therefore Notes and position 3 is _Tag, the reverse
 * of LanguageENDef.
 */
using System;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class LanguageSCHDef : ISpecificRecord
		{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"LanguageSCHDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"LanguageSCH\",\"type\":\"string\"},{\"name\":\"LanguageID\",\"type\":\"string\"},{\"name\":\"Notes\",\"type\":\"string\"},{\"name\":\"_Tag\",\"type\":\"string\"},{\"name\":\"SCH\",\"type\":\"string\"}]}");
		private string _tableName;
		private string _LanguageID;
		private string _Notes;
		/// <summary>
		/// Backs the _Tag property; the extra underscore comes from prefixing the schema field name
		/// _Tag.
		/// </summary>
		private string __Tag;
		private string _SCH;
		public LanguageSCHDef()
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
		public string LanguageID
		{
		get
		{
			return this._LanguageID;
		}
		set
		{
			this._LanguageID = value;
		}
		}
		public string Notes
		{
		get
		{
			return this._Notes;
		}
		set
		{
			this._Notes = value;
		}
		}
		public string _Tag
		{
		get
		{
			return this.__Tag;
		}
		set
		{
			this.__Tag = value;
		}
		}
		public string SCH
		{
		get
		{
			return this._SCH;
		}
		set
		{
			this._SCH = value;
		}
		}
		/// <summary>
		/// Returns the field at a schema position; for example, 4 gives SCH. Positions outside 0 to
		/// 4 throw AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return LanguageID;
		case 2: return Notes;
		case 3: return _Tag;
		case 4: return SCH;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: LanguageID = (System.String)fieldValue; break;
		case 2: Notes = (System.String)fieldValue; break;
		case 3: _Tag = (System.String)fieldValue; break;
		case 4: SCH = (System.String)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
	}
}
