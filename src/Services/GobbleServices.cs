using System;
using Unity;
using Grpc.Core;
using Jalratro.Host.PluginChatServiceImpl;
using Com.Example.Grpc.Chat;
using Unity.Lifetime;

namespace LansaLin.Gobble.Services
{
    public static class GobbleServices
    {
        public const string Host = "localhost";
        static GobbleServices()
        {
            Container = new UnityContainer();
            #region 权限服务
            Container.RegisterType<AuthorityServices>(Singleton());
            #endregion


            #region gRPC
            var gRPCChatServer = new Grpc.Core.Server();
            gRPCChatServer.Services.Add(ChatService.BindService(new ChatServiceImpl()));
            gRPCChatServer.Ports.Add(new ServerPort(Host, Port, ServerCredentials.Insecure));
            GRPCServices = gRPCChatServer;
            #endregion
        }
        public static int Port
        {
            get
            {
                return GobbleServicesPort.Port;
            }
        }
        public static IUnityContainer Container { get; set; }

        public static AuthorityServices AuthorityServices
        {
            get { return Container.Resolve<LansaLin.Gobble.Services.AuthorityServices>(); }
        }

        public static Grpc.Core.Server GRPCServices { get; set; }
        public static PluginsManager PluginsManager { get; set; }

        private static ContainerControlledLifetimeManager Singleton()
        {
            return new ContainerControlledLifetimeManager();
        }

    }
    public class GobbleServicesPort
    {
        public static Int32 _port = 5300;
        static bool FirstGetPort = true;

        public static Int32 Port
        {
            get
            {
                return _port;
            }
        }

        public static Int32 SelectPoint()
        {
            Int32 port = 51234;
            while (true)
            {
                if (!PortInUse(port))
                {
                    break;
                }
                port ++;
            }
            return port;
        }

        /// <summary>
        /// 获取端口是否被占用
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        static bool PortInUse(Int32 port)
        {
            bool useFlag = false;

            System.Net.NetworkInformation.IPGlobalProperties mIpGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
            System.Net.IPEndPoint[] ipendPoints = mIpGlobalProperties.GetActiveTcpListeners();
            foreach (System.Net.IPEndPoint ipPoint in ipendPoints)
            {
                if (ipPoint.Port == port)
                {
                    useFlag = true;
                    break;
                }
            }

            return useFlag;
        }
    }
}
