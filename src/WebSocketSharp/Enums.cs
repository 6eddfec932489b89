/*
 * Enumerations for WebSocket framing fields and connection state, plus HTTP authentication
 * schemes.
 */
namespace WebSocketSharp
{
    public enum ByteOrder
    {
        Little = 0,
        Big = 1
    }

    public enum CompressionMethod : byte
    {
        None = 0,
        Deflate = 1
    }

    internal enum Fin : byte
    {
        More = 0,
        Final = 1
    }

    internal enum Mask : byte
    {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Values match the WebSocket protocol's frame opcodes, so a cast to byte gives the wire value.
    /// </summary>
    internal enum Opcode : byte
    {
        Cont = 0,
        Text = 1,
        Binary = 2,
        Close = 8,
        Ping = 9,
        Pong = 10
    }

    internal enum Rsv : byte
    {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// States run in order from zero, connecting through closed, stored as ushort.
    /// </summary>
    public enum WebSocketState : ushort
    {
        Connecting = 0,
        Open = 1,
        Closing = 2,
        Closed = 3
    }
}

namespace WebSocketSharp.Net
{
    /// <summary>
    /// Values are single bits (1, 8, 32768), so they can be combined with bitwise OR.
    /// </summary>
    public enum AuthenticationSchemes
    {
        None = 0,
        Digest = 1,
        Basic = 8,
        Anonymous = 32768
    }
}
