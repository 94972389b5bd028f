/*
 * Tests the services against their shared static state: the chat relay reaching every connected
 * client, port selection skipping a busy port, and module grants when the plugins manager is
 * created. They also cover the data service keeping peer data and forwarding JSON, and the view
 * locator handing out single instances. The test that starts the gRPC service picks a port first
 * and shuts the service down in finally, so a later test can start it again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Com.Example.Grpc.Chat;
using Grpc.Core;
using Jalratro.Host;
using LansaLin.Commons;
using LansaLin.Dal.Commons;
using LansaLin.Entities.Entities;
using LansaLin.Gobble;
using LansaLin.Gobble.Services;
using LansaLin.Service.ServerContext;
using Xunit;

// GobbleServices, its port and BradeRex are static: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LansaLin.Gobble.Tests
{
    public class ServicesTests
    {
        [Fact]
        public async Task ChatRelaysAMessageToEveryConnectedClient()
        {
            GobbleServicesPort._port = GobbleServicesPort.SelectPoint();
            GobbleServices.GRPCServices.Start();
            var channel = new Channel(GobbleServices.Host, GobbleServices.Port, ChannelCredentials.Insecure);
            try
            {
                var client = new ChatService.ChatServiceClient(channel);
                // One 30-second deadline is shared by both calls, so a relay that hangs fails the
                // test instead of blocking it.
                var deadline = DateTime.UtcNow.AddSeconds(30);
                using (var first = client.Chat(deadline: deadline))
                {
                    // the first client is connected once its own message comes back
                    await first.RequestStream.WriteAsync(new ChatMessage { From = "first", Message = "joined" });
                    // Waiting for the echoed "joined" makes sure the first stream is registered
                    // with the relay before the second client sends "hello", which it would
                    // otherwise miss.
                    Assert.True(await first.ResponseStream.MoveNext());
                    using (var second = client.Chat(deadline: deadline))
                    {
                        await second.RequestStream.WriteAsync(new ChatMessage { From = "second", Message = "hello" });
                        // Both the sender and the other client must receive "hello", so the relay
                        // also writes back to the sender.
                        foreach (var call in new[] { first, second })
                        {
                            Assert.True(await call.ResponseStream.MoveNext());
                            Assert.Equal("second", call.ResponseStream.Current.From);
                            Assert.Equal("hello", call.ResponseStream.Current.Message);
                        }
                        foreach (var call in new[] { first, second })
                        {
                            // Completing the request stream ends the server's read loop, and
                            // draining the response until it ends lets each call finish before the
                            // server shuts down.
                            await call.RequestStream.CompleteAsync();
                            while (await call.ResponseStream.MoveNext()) { }
                        }
                    }
                }
            }
            finally
            {
                await channel.ShutdownAsync();
                await GobbleServices.GRPCServices.ShutdownAsync();
            }
        }

        [Fact]
        public void SelectPointSkipsAPortInUse()
        {
            var firstFree = GobbleServicesPort.SelectPoint();
            var listener = new TcpListener(IPAddress.Loopback, firstFree);
            listener.Start();
            try
            {
                // With firstFree held by a listener, SelectPoint must return a higher port rather
                // than the busy one.
                Assert.True(GobbleServicesPort.SelectPoint() > firstFree);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void CreatingThePluginsManagerGrantsTheLoggedInUserItsModules()
        {
            var user = new Userinfo { UserId = Guid.NewGuid() };
            // The table entry is written before the manager is created because creating it reads
            // the entry for BradeRex.CurrentUser.
            CompetenceServerContext.ClientModules[user.UserId] = new List<int> { 2, 5 };
            BradeRex.CurrentUser = user;

            var manager = new PluginsManager();

            // The grants keep the table's order, 2 then 5, as enum values.
            Assert.Equal(new List<ModulePluginType> { (ModulePluginType)2, (ModulePluginType)5 }, user.UserModules);
            // no plugin is loaded yet: restoring one only logs that it is missing
            manager.RestorePlugin(2);
        }

        [Fact]
        public void InitDataKeepsThePeerDataAndSendDataHandsItOn()
        {
            var user = new Userinfo { UserId = Guid.NewGuid() };
            var service = new InitManagerService();
            service.InitData(user, new ClientConfig(), "localhost", "51234", null);
            Assert.Contains(user.UserId.ToString(), service._currentUser);
            // ClientConfig has no properties, so its stored JSON is just "{}".
            Assert.Equal("{}", service._clientConfig);
            Assert.Equal("localhost", service._serverIp);
            Assert.Equal("51234", service._serverPort);

            // With no DataReceiver set yet, SendData has nowhere to deliver and must still not
            // throw.
            service.SendData("MapView", "Locate", new object[] { 3 });
            string received = null;
            service.DataReceiver = data => received = data;
            service.SendData("MapView", "Locate", new object[] { 3, "camera" });
            // The message carries the class name, method and parameter array under the keys
            // clsname, method and para.
            Assert.Equal("{\"clsname\":\"MapView\",\"method\":\"Locate\",\"para\":[3,\"camera\"]}", received);
        }
    }

    public class SampleView
    {
    }

    public class ViewLocatorTests
    {
        [Fact]
        public void ResolvesOneInstanceByShortOrFullNameAndNullForNoView()
        {
            // Built over the test assembly; the short and full names resolve to the same single
            // instance, and an empty or unknown name yields null.
            var locator = new SingleInstanceViewLocator(typeof(SampleView).Assembly);
            var view = locator.ResolveView(nameof(SampleView));
            Assert.IsType<SampleView>(view);
            Assert.Same(view, locator.ResolveView(typeof(SampleView).FullName));
            Assert.Null(locator.ResolveView(""));
            Assert.Null(locator.ResolveView("NoSuchView"));
        }

        [Fact]
        public void PassesOverTypesThatFailToLoad()
        {
            // reading the members of the host stand-in's Plugin, whose view is WPF's, fails its type load under Mono,
            // which has no PresentationFramework; its assembly's GetTypes then holds null in its place
            Record.Exception(() => typeof(Plugin).GetProperties());
            // The locator must still resolve the other types of an assembly in which one type
            // fails to load.
            var locator = new SingleInstanceViewLocator(typeof(PluginController).Assembly);
            Assert.IsType<PluginController>(locator.ResolveView(nameof(PluginController)));
            Assert.Null(locator.ResolveView("NoSuchView"));
        }
    }
}
