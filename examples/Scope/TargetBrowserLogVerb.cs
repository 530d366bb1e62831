using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;

namespace Examples.Scope
{
    /// <summary>
    /// Writes messages to the target browser's log, as the browser does for its own and its
    /// extensions' messages. The installation's part is played here: the boot directory is
    /// registered and the log's folder (bootdir/../../Functions/Target-Browser) created.
    /// </summary>
    public class TargetBrowserLogVerb : IVerb
    {
        public string Name => "tblog";
        public string Usage => "<bootdir> <message>...  (target browser message log)";

        public int Run(string[] args)
        {
            string log = Prepare(args[0]);
            foreach (string text in args.Skip(1))
                MessageLogger.Instance.WriteMessage(new Message(Message.MessageType.Info, text));
            foreach (string line in ReadLog(log))
                Console.WriteLine(line);
            return 0;
        }

        /// <summary>Registers the boot directory and creates the log folder; returns the log path.</summary>
        public static string Prepare(string bootDir)
        {
            bootDir = Path.GetFullPath(bootDir).TrimEnd('/') + "/";
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3", "BootDir", bootDir);
            string folder = Path.GetFullPath(Path.Combine(bootDir, "../../Functions/Target-Browser"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "TargetBrowser.log");
        }

        /// <summary>The message count of the header, then the written message slots.</summary>
        public static string[] ReadLog(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            ulong count = BitConverter.ToUInt64(data, 0);
            return new[] { "messages: " + count }.Concat(Enumerable.Range(0, (int)Math.Min(count, (ulong)9999))
                .Select(i => Encoding.ASCII.GetString(data, 500 + i * 500, 498).TrimEnd('\0'))).ToArray();
        }
    }
}
