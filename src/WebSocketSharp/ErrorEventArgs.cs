using System;

namespace WebSocketSharp {
  /// <summary>
  /// Represents the event data for the <see cref="WebSocket.OnError"/> event.
  /// </summary>
  /// <remarks>
  /// If you would like to get the message of <see cref="WebSocket.OnError"/> event, you should
  /// access the <see cref="Message"/> property.
  /// </remarks>
  public class ErrorEventArgs :EventArgs
  {
    #region Private Fields

    /// <summary>
    /// May be null when the error did not come from an exception.
    /// </summary>
    private Exception _exception;
    private string    _message;

    #endregion

    #region Internal Constructors

    /// <summary>
    /// Used when there is no exception; Exception then reads null.
    /// </summary>
    internal ErrorEventArgs (string message)
      : this (message, null)
    {
    }

    internal ErrorEventArgs (string message, Exception exception)
    {
      _message = message;
      _exception = exception;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the exception that caused the <see cref="WebSocket.OnError"/> event, if any.
    /// </summary>
    /// <value>
    /// An <see cref="Exception"/> instance that represents the cause of the event,
    /// or <see langword="null"/> if the <see cref="WebSocket.OnError"/> event is not caused
    /// by an exception.
    /// </value>
    public Exception Exception {
      get {
        return _exception;
      }
    }

    /// <summary>
    /// Gets the message of the <see cref="WebSocket.OnError"/> event.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the message of the event.
    /// </value>
    public string Message {
      get {
        // Returned as given, with no empty-string substitution, unlike CloseEventArgs.Reason.
        return _message;
      }
    }

    #endregion
  }
}
