// Stand-in servers: one websocket client, its sends queued one at a time and its binary messages handed on.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Servers
{
    public class Peer
    {
        readonly WebSocket socket;
        readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        readonly Channel<byte[]> outbox = Channel.CreateUnbounded<byte[]>();

        public Peer(WebSocket socket)
        {
            this.socket = socket;
            Task.Run(SendAll);
        }

        public bool Open { get { return socket.State == WebSocketState.Open; } }

        public void Send(Frame frame) { Send(frame.ToArray()); }

        /// <summary>Queued: messages leave in the order they were sent.</summary>
        public void Send(byte[] data) { outbox.Writer.TryWrite(data); }

        async Task SendAll()
        {
            while (await outbox.Reader.WaitToReadAsync())
            {
                byte[] data;
                while (outbox.Reader.TryRead(out data))
                {
                    await sendLock.WaitAsync();
                    try
                    {
                        if (Open) await socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None);
                    }
                    catch (Exception) { }
                    finally { sendLock.Release(); }
                }
            }
        }

        public void Close()
        {
            Task.Run(async () =>
            {
                await sendLock.WaitAsync();
                try { if (Open) await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
                catch (Exception) { }
                finally { sendLock.Release(); }
            });
        }

        /// <summary>Hands each binary message on until the link closes.</summary>
        public async Task Run(Action<Message> onMessage)
        {
            byte[] buffer = new byte[64 * 1024];
            try
            {
                while (true)
                {
                    MemoryStream message = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        message.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await sendLock.WaitAsync();
                        try { if (socket.State == WebSocketState.CloseReceived) await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
                        catch (Exception) { }
                        finally { sendLock.Release(); }
                        return;
                    }
                    if (result.MessageType == WebSocketMessageType.Binary && message.Length >= 8)
                    {
                        try { onMessage(new Message(message.ToArray())); }
                        catch (EndOfStreamException) { Console.WriteLine("short message dropped"); }
                    }
                }
            }
            catch (WebSocketException) { }
        }
    }
}
