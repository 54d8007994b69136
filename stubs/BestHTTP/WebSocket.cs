// Stand-in for the BestHTTP library's WebSocket (BestHTTP, BestHTTP.WebSocket, BestHTTP.Authentication), over
// System.Net.WebSockets.ClientWebSocket. The address goes through StubSettings.Map; every callback runs on the main
// thread inside the engine's player loop, as the real library delivers them.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.Authentication
{
    public class Credentials
    {
    }
}

namespace BestHTTP
{
    using BestHTTP.Authentication;

    public class HTTPProxy
    {
        public Uri Address { get; private set; }
        public Credentials Credentials { get; private set; }

        /// <summary>
        /// isTransparent is dropped here, while the library's HTTPProxy keeps it as IsTransparent.
        /// </summary>
        public HTTPProxy(Uri address, Credentials credentials, bool isTransparent)
        {
            Address = address;
            Credentials = credentials;
        }
    }

    public static class HTTPManager
    {
        /// <summary>
        /// This stub's WebSocket reads neither this nor HTTPRequest.Proxy and hands no proxy to its
        /// ClientWebSocket, while the library sends its requests through the proxy set here.
        /// </summary>
        public static HTTPProxy Proxy;
    }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
    }

    public class HTTPRequest
    {
        public HTTPProxy Proxy;
        /// <summary>
        /// This stub never sets Response, so InternalRequest.Response stays null, while the library
        /// fills it with the server's reply to the upgrade request.
        /// </summary>
        public HTTPResponse Response { get; internal set; }
    }
}

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly System.Threading.Channels.Channel<byte[]> outbox = System.Threading.Channels.Channel.CreateUnbounded<byte[]>();
        volatile bool open;
        int finished;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;
        public OnWebSocketErrorDescriptionDelegate OnErrorDesc;

        public HTTPRequest InternalRequest { get; private set; }
        public bool IsOpen { get { return open; } }

        public WebSocket(Uri uri)
        {
            this.uri = new Uri(StubSettings.Map(uri.ToString()));
            InternalRequest = new HTTPRequest();
        }

        public void Open()
        {
            Task.Run(Run);
        }

        async Task Run()
        {
            try
            {
                await socket.ConnectAsync(uri, cancel.Token);
                open = true;
                _ = Task.Run(SendAll);
                Engine.Post(() => { if (OnOpen != null) OnOpen(this); });
                byte[] buffer = new byte[64 * 1024];
                while (true)
                {
                    MemoryStream message = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
                        message.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);

                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        string reason = result.CloseStatusDescription ?? "";
                        try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
                        Closed(code, reason);
                        return;
                    }
                    byte[] data = message.ToArray();
                    if (result.MessageType == WebSocketMessageType.Binary)
                        Engine.Post(() => { if (OnBinary != null) OnBinary(this, data); });
                    else
                    {
                        string text = System.Text.Encoding.UTF8.GetString(data);
                        Engine.Post(() => { if (OnMessage != null) OnMessage(this, text); });
                    }
                }
            }
            catch (Exception e)
            {
                if (cancel.IsCancellationRequested) Closed(1000, "Bye!");
                else Failed(e);
            }
        }

        void Closed(ushort code, string reason)
        {
            open = false;
            if (Interlocked.Exchange(ref finished, 1) == 1) return;
            Engine.Post(() => { if (OnClosed != null) OnClosed(this, code, reason); });
        }

        void Failed(Exception e)
        {
            open = false;
            if (Interlocked.Exchange(ref finished, 1) == 1) return;
            Exception error = e is WebSocketException && e.InnerException != null ? e.InnerException : e;
            Engine.Post(() =>
            {
                if (OnError != null) OnError(this, error);
                if (OnErrorDesc != null) OnErrorDesc(this, error.Message);
            });
        }

        /// <summary>Queued: messages leave in the order they were sent.</summary>
        public void Send(byte[] data)
        {
            if (open) outbox.Writer.TryWrite((byte[])data.Clone());
        }

        /// <summary>Sends what is queued in order; after a Close, what was queued before it still leaves, then the closing handshake.</summary>
        async Task SendAll()
        {
            while (await outbox.Reader.WaitToReadAsync())
            {
                byte[] data;
                while (outbox.Reader.TryRead(out data))
                {
                    try { await socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, cancel.Token); }
                    catch (Exception) { }
                }
            }
            try
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None);
            }
            catch (Exception)
            {
                cancel.Cancel();
                Closed(1000, "Bye!");
            }
        }

        /// <summary>Starts the closing handshake once the queued messages are sent; OnClosed follows when it is done.</summary>
        public void Close()
        {
            if (!open)
            {
                cancel.Cancel();
                return;
            }
            open = false;
            outbox.Writer.TryComplete();
        }
    }
}
