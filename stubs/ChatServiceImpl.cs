// Stand-in for the plugin host's chat service: relays every message it receives
// to every client connected at that moment, the sender included.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Com.Example.Grpc.Chat;
using Grpc.Core;

namespace Jalratro.Host.PluginChatServiceImpl
{
    public class ChatServiceImpl : ChatService.ChatServiceBase
    {
        readonly List<IServerStreamWriter<ChatMessage>> clients = new List<IServerStreamWriter<ChatMessage>>();
        // gRPC allows one write at a time on a stream.
        readonly SemaphoreSlim writing = new SemaphoreSlim(1, 1);

        public override async Task Chat(IAsyncStreamReader<ChatMessage> requestStream, IServerStreamWriter<ChatMessage> responseStream, ServerCallContext context)
        {
            lock (clients) clients.Add(responseStream);
            try
            {
                while (await requestStream.MoveNext())
                {
                    IServerStreamWriter<ChatMessage>[] connected;
                    lock (clients) connected = clients.ToArray();
                    await writing.WaitAsync();
                    try
                    {
                        foreach (var client in connected)
                            await client.WriteAsync(requestStream.Current);
                    }
                    finally
                    {
                        writing.Release();
                    }
                }
            }
            finally
            {
                lock (clients) clients.Remove(responseStream);
            }
        }
    }
}
