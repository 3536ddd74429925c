// Starts the back-end servers' stand-in (see StandInServer.cs): mono ApiServer.exe PORT [data.json]
using System;
using System.IO;
using System.Threading;

namespace ApiServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.WriteLine("用法：mono ApiServer.exe 端口 [数据文件data.json]");
                return 1;
            }
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            var server = new StandInServer(dataFile);
            server.Start(port);
            Console.WriteLine($"ApiServer listening on http://127.0.0.1:{port}/ ({server.Routes.Count} paths, data {dataFile})");
            new ManualResetEvent(false).WaitOne();
            return 0;
        }
    }
}
