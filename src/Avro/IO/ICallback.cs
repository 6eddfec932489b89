using System;

namespace Avro.IO
{
    /// <summary>
    /// Contravariant in T, so an ICallback&lt;object&gt; can be passed where an
    /// ICallback&lt;string&gt; is expected.
    /// </summary>
    public interface ICallback<in T>
    {
        /// <summary>
        /// This method is invoked by the callee to return the result of the
        /// asynchronous function.
        /// </summary>
        /// <param name="result">Result of the asynchronous function invocation.</param>
        void HandleResult(T result);

        /// <summary>
        /// This method is invoked by the callee to indicate an error occurred
        /// during an asynchronous function invocation.
        /// </summary>
        /// <param name="exception">Exception that occurred.</param>
        void HandleException(Exception exception);
    }
}
