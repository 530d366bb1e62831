using System;
using System.IO;
using System.Linq;
using TF6420DBSrv.Configuration;

namespace Examples.Scope
{
    /// <summary>
    /// Uploads a configuration file in chunks to the server's configuration file (as the ADS write handler
    /// of the database server hands them on), then downloads it again with its length prefix.
    /// </summary>
    public class DbTransferVerb : IVerb
    {
        public string Name => "dbtransfer";
        public string Usage => "<config.xml> <server config.xml> <chunk bytes>";

        public int Run(string[] args)
        {
            byte[] data = File.ReadAllBytes(args[0]);
            int chunk = int.Parse(args[2]);
            var server = new ConfigurationFile { ConfigPath = args[1] };
            for (int i = 0; i < data.Length; i += chunk)
                Status("upload " + i, server.UploadConfigXML(0, data.Skip(i).Take(chunk).ToArray()));
            Status("write", server.UploadConfigXML(1, new byte[0]));
            Status("read", server.UploadConfigXML(2, new byte[0]));
            Console.Write(DbReadVerb.Describe(server.Config, server.ConfigPwd));

            byte[] head = server.DownloadConfigXML(0, 8);
            uint length = BitConverter.ToUInt32(head, 4);
            byte[] content = server.DownloadConfigXML(1, length + 4);
            Status("download " + length + " bytes", content);
            Status("close", server.DownloadConfigXML(2, 8));
            Console.WriteLine("downloaded = server file: " + content.Skip(4).SequenceEqual(File.ReadAllBytes(args[1])));
            return 0;
        }

        private static void Status(string step, byte[] reply) => Console.WriteLine(step + ": status " + BitConverter.ToUInt32(reply, 0));
    }
}
