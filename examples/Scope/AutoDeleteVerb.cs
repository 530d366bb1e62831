using System;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Hands the record files of a folder (oldest first, by their write time) to AutoDelete as a
    /// recording host does and lists the files left once it has removed those over the capacity
    /// or older than the age.
    /// </summary>
    public class AutoDeleteVerb : IVerb
    {
        public string Name => "autodelete";
        public string Usage => "<folder> <Disabled|Capacity|OlderThan|CapacityOrOlderThan> <capacity> <older than seconds>  (deletes old record files)";

        public int Run(string[] args)
        {
            using (var autoDelete = new AutoDelete())
            {
                autoDelete.Capacity = int.Parse(args[2]);
                autoDelete.OlderThan = long.Parse(args[3]);
                autoDelete.AutoDeleteMode = (AutoDeleteMode)Enum.Parse(typeof(AutoDeleteMode), args[1]);
                foreach (FileInfo file in new DirectoryInfo(args[0]).GetFiles().OrderBy(f => f.LastWriteTime))
                    autoDelete.AddFiles(file.LastWriteTime, file.FullName);
                // Files past their age go when the timer fires, just after they are due.
                Thread.Sleep(500);
                foreach (FileInfo file in new DirectoryInfo(args[0]).GetFiles().OrderBy(f => f.LastWriteTime))
                    Console.WriteLine(file.Name + " " + file.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            return 0;
        }
    }
}
