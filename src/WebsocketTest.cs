using CatProject;
using System;
using UnityEngine;
using WebSocketSharp;
using WebSocketSharp.Server;

/// <summary>
/// Test screen that sends the text field's contents to a local echo socket and logs every socket
/// event.
/// </summary>
public class WebsocketTest : MonoBehaviour
{
    WebSocket _ws = null;

    string _text = "Hello";

    /// <summary>The echo socket; the servers stub serves this one.</summary>
    public string url = "ws://127.0.0.1:8088/Echo";

    // Use this for initialization
    void Start()
    {
        _ws = new WebSocket(url);
        _ws.OnMessage += OnMessage;
        _ws.OnOpen += OnOpen;
        _ws.OnClose += OnClose;
        _ws.OnError += OnError;
        // Connect is synchronous and runs inside Start, so it holds up the frame until the
        // connection succeeds or fails.
        _ws.Connect();
    }

    /// <summary>
    /// websocket-sharp raises its events on its own threads, not Unity's main thread; keep these
    /// handlers to thread-independent work such as logging.
    /// </summary>
    void OnMessage(object sender, MessageEventArgs e)
    {
        Debug.Log(e.Data);
    }

    void OnOpen(object sender, EventArgs e)
    {
        Debug.Log(e.ToString());
    }

    void OnClose(object sender, CloseEventArgs e)
    {
        Debug.Log(e.Reason + " - " + e.Code);
    }

    void OnError(object sender, ErrorEventArgs e)
    {
        Debug.Log(e.Message);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnGUI()
    {
        _text = GUILayout.TextField(_text);
        if (GUILayout.Button("Send"))
        {
            if (_ws != null)
            {
                // Send is attempted even when the socket never opened; failures show up in
                // OnError.
                _ws.Send(_text);
            }
        }
    }

    private void OnApplicationQuit()
    {
        if (_ws != null)
        {
            _ws.Close();
        }
    }

    /// <summary>
    /// Destroyed in play, the socket is closed too, so its threads call no handler of this object.
    /// </summary>
    private void OnDestroy()
    {
        if (_ws != null)
        {
            _ws.Close();
        }
    }
}
