/*
 * Runs a console host: it checks the arguments, starts the gRPC chat service on a chosen port, and
 * logs in the given user with the given module codes. It then passes the user, config and server
 * address to the data service, prints what that service kept, and waits for Enter before shutting
 * the service down.
 */
using System;
using System.Linq;
using LansaLin.Dal.Commons;
using LansaLin.Entities.Entities;
using LansaLin.Gobble.Services;
using LansaLin.Service.ServerContext;
using log4net.Config;

namespace LansaLin.Gobble.Example
{
    /// <summary>
    /// The frame's part: starts the library's services, logs a user in and hands the data service its data.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Any bad argument fails the whole run before anything starts: for "<guid> 2 x" the
            // last code fails int.TryParse, and Main prints the usage and returns 1.
            if (args.Length == 0 || !Guid.TryParse(args[0], out var userId) || args.Skip(1).Any(code => !int.TryParse(code, out _)))
            {
                Console.WriteLine("usage: mono LansaLin.Gobble.Example.exe <user id (Guid)> [module code ...]");
                return 1;
            }
            BasicConfigurator.Configure();

            GobbleServicesPort._port = GobbleServicesPort.SelectPoint();
            GobbleServices.GRPCServices.Start();
            Console.WriteLine($"chat service listening on {GobbleServices.Host}:{GobbleServices.Port}");

            // The codes must be in the permission table before PluginsManager is created, because
            // creating it grants the current user its modules from that table.
            CompetenceServerContext.ClientModules[userId] = args.Skip(1).Select(int.Parse).ToList();
            BradeRex.CurrentUser = new Userinfo { UserId = userId };
            GobbleServices.PluginsManager = new PluginsManager();
            Console.WriteLine("modules of the user: " + string.Join(", ", BradeRex.CurrentUser.UserModules));

            var initManager = new InitManagerService();
            initManager.InitData(BradeRex.CurrentUser, new ClientConfig(), GobbleServices.Host, GobbleServices.Port.ToString(), null);
            Console.WriteLine($"data service: user {initManager._currentUser}, config {initManager._clientConfig}, server {initManager._serverIp}:{initManager._serverPort}");

            Console.WriteLine("press Enter to stop");
            Console.ReadLine();
            GobbleServices.GRPCServices.ShutdownAsync().Wait();
            return 0;
        }
    }
}
