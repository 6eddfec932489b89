/*
 * An Avro record with a long id, two strings and an optional int, reached by position 0 to 3
 * through Get and Put in schema order. The schema's union of int and null for tweet_id is held in
 * an int? field, so a missing value is null rather than 0.
 */
using System;
using Avro;
using Avro.Specific;

namespace TestAvro
{
	public class MyTestData : ISpecificRecord
	{
		public static Schema _SCHEMA = Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"MyTestData\",\"namespace\":\"TestAvro\",\"fields\":[{\"name\":\"id\",\"type\":\"long\"},{\"name\":\"username\",\"type\":\"string\"},{\"name\":\"tweet\",\"type\":\"string\"},{\"name\":\"tweet_id\",\"type\":[\"int\",\"null\"]}]}");
		private long _id;
		private string _username;
		private string _tweet;
		private int? _tweet_id;
		public virtual Schema Schema
		{
			get
			{
				return MyTestData._SCHEMA;
			}
		}
		public long id
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}
		public string username
		{
			get
			{
				return this._username;
			}
			set
			{
				this._username = value;
			}
		}
		public string tweet
		{
			get
			{
				return this._tweet;
			}
			set
			{
				this._tweet = value;
			}
		}
		public int? tweet_id
		{
			get
			{
				return this._tweet_id;
			}
			set
			{
				this._tweet_id = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.id;
			case 1: return this.username;
			case 2: return this.tweet;
			case 3: return this.tweet_id;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			// Needs a boxed long exactly; a boxed int here throws InvalidCastException.
			case 0: this.id = (System.Int64)fieldValue; break;
			case 1: this.username = (System.String)fieldValue; break;
			case 2: this.tweet = (System.String)fieldValue; break;
			// Unboxing to int? accepts both a boxed int and null, so the union's null branch
			// stores null.
			case 3: this.tweet_id = (System.Nullable<System.Int32>)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
