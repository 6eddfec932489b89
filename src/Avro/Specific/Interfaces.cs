namespace Avro.Specific
{
    /// <summary>
    /// A requestor for use with specific data.
    /// </summary>
    public interface ICallbackRequestor
    {
        /// <summary>
        /// T names the result type. callback is typed object, so the compiler checks nothing about
        /// it.
        /// </summary>
        void Request<T>(string messageName, object[] args, object callback);
    }

    /// <summary>
    /// Generated specific protocols implement this interface.
    /// </summary>
    public interface ISpecificProtocol
    {
        /// <summary>
        /// Get the protocol for this instance.
        /// </summary>
        Protocol Protocol { get; }

        /// <summary>
        /// When the method signature contains a callback parameter, the arguments given
        /// to that parameter, or null if no callback given, the arguments passed to the
        /// requestor will contain the instance of the callback.
        ///
        /// If the method signature contains a return type, the callback should respond
        /// in an implementation specific way.
        /// </summary>
        void Request(ICallbackRequestor requestor, string messageName, object[] args, object callback);
    }
}
