/*
 * Holds one LanguageEN row as an Avro specific record whose five fields are all strings, keyed by
 * the text LanguageID rather than an int ID. Get and Put use the order tableName, LanguageID,
 * _Tag, Notes, EN. LanguageSCHDef puts Notes before _Tag instead, so the same position number
 * reaches a different field in the two classes.
 */
using System;
using Avro;
using Avro.Specific;

namespace Summoner
{
	public class LanguageENDef : ISpecificRecord
		{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"LanguageENDef\",\"namespace\":\"Summoner\",\"fields\":[{\"name\":\"tableName\",\"default\":\"LanguageEN\",\"type\":\"string\"},{\"name\":\"LanguageID\",\"type\":\"string\"},{\"name\":\"_Tag\",\"type\":\"string\"},{\"name\":\"Notes\",\"type\":\"string\"},{\"name\":\"EN\",\"type\":\"string\"}]}");
		private string _tableName;
		private string _LanguageID;
		/// <summary>
		/// The double underscore appears because the schema field itself is named _Tag and the
		/// private backing field adds one more underscore.
		/// </summary>
		private string __Tag;
		private string _Notes;
		private string _EN;
		public LanguageENDef()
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
		public string EN
		{
		get
		{
			return this._EN;
		}
		set
		{
			this._EN = value;
		}
		}
		public virtual object Get(int fieldPos)
		{
		switch (fieldPos)
		{
		case 0: return tableName;
		case 1: return LanguageID;
		case 2: return _Tag;
		case 3: return Notes;
		case 4: return EN;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
		};
		}
		/// <summary>
		/// Every slot casts to string, so a null is stored as null and any non-string value throws
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
		switch (fieldPos)
		{
		case 0: tableName = (System.String)fieldValue; break;
		case 1: LanguageID = (System.String)fieldValue; break;
		case 2: _Tag = (System.String)fieldValue; break;
		case 3: Notes = (System.String)fieldValue; break;
		case 4: EN = (System.String)fieldValue; break;
		default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
		};
		}
	}
}
