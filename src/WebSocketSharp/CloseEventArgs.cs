using System;

namespace WebSocketSharp {
	/// <summary>
	/// Represents the event data for the <see cref="WebSocket.OnClose"/> event.
	/// </summary>
	/// <remarks>
	/// If you would like to get the reason for the close, you should access the <see cref="Code"/>
	/// or <see cref="Reason"/> property.
	/// </remarks>
	public class CloseEventArgs : EventArgs
  {
    #region Private Fields

    private bool        _clean;
    /// <summary>
    /// Holds the close code and reason; the code-only constructors pass a null reason.
    /// </summary>
    private PayloadData _payloadData;

    #endregion

    #region Internal Constructors

    internal CloseEventArgs ()
    {
      // No code or reason is given, so the empty payload is used.
      _payloadData = PayloadData.Empty;
    }

    internal CloseEventArgs (ushort code)
      : this (code, null)
    {
    }

    /// <summary>
    /// The enum is stored as its ushort value.
    /// </summary>
    internal CloseEventArgs (CloseStatusCode code)
      : this ((ushort) code, null)
    {
    }

    internal CloseEventArgs (PayloadData payloadData)
    {
      _payloadData = payloadData;
    }

    internal CloseEventArgs (ushort code, string reason)
    {
      _payloadData = new PayloadData (code, reason);
    }

    internal CloseEventArgs (CloseStatusCode code, string reason)
      : this ((ushort) code, reason)
    {
    }

    #endregion

    #region Internal Properties

    internal PayloadData PayloadData {
      get {
        return _payloadData;
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the status code for the close.
    /// </summary>
    /// <value>
    /// A <see cref="ushort"/> that represents the status code for the close.
    /// </value>
    public ushort Code {
      get {
        return _payloadData.Code;
      }
    }

    /// <summary>
    /// Gets the reason for the close.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the reason for the close.
    /// </value>
    public string Reason {
      get {
        // Never null; a missing reason reads as an empty string.
        return _payloadData.Reason ?? String.Empty;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the connection has been closed cleanly.
    /// </summary>
    /// <value>
    /// <c>true</c> if the connection has been closed cleanly; otherwise, <c>false</c>.
    /// </value>
    public bool WasClean {
      get {
        // False until the socket sets it, since no constructor does.
        return _clean;
      }

      internal set {
        _clean = value;
      }
    }

    #endregion
  }
}
