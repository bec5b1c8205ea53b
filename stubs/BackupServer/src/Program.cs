// Stand-in for the product's backup server (not in the first commit): starts the FTP server of FtpServer.cs.
// BackupServer.exe [port] [storage folder]; without arguments the Port and Storage settings of BackupServer.exe.config.
using System;
using System.Configuration;
using System.Threading;

namespace BackupServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"] ?? "2121");
            string storage = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["Storage"] ?? "BackupStorage";
            FtpServer server = new FtpServer(storage, port);
            server.Start();
            Console.WriteLine("Backup server on 127.0.0.1:" + server.Port + ", storage " + storage);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
