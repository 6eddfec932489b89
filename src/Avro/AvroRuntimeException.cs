using Avro;
using System;

namespace Avro
{
	/// <summary>
	/// Thrown by the record classes when Get or Put receives a field position outside their schema,
	/// with the bad index in the message.
	/// </summary>
	public class AvroRuntimeException : AvroException
	{
		/// <summary>
		/// Constructs a new AvroRuntimeException with the specified detail message.
		/// </summary>
		/// <param name="s">
		/// The detail message.
		/// </param>
		public AvroRuntimeException(string s) : base(s) { }

		/// <summary>
		/// Constructs a new AvroRuntimeException with the specified detail message.
		/// </summary>
		/// <param name="s">
		/// The detail message.
		/// </param>
		/// <param name="inner">
		/// The exception that caused this exception to be thrown.
		/// </param>
		public AvroRuntimeException(string s, Exception inner) :base(s, inner) { }
	}
}
