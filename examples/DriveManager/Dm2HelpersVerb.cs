using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using CalreTra.TcDriveManager;

namespace Examples.DriveManager
{
    /// <summary>
    /// The package's helpers: an icon placed at a position and size and merged over another, kept as bytes and
    /// read back; and the assembly resolver, which finds an assembly of a version in the AssemblyVariants folder
    /// under its root (the verb makes such an assembly there first).
    /// </summary>
    public class Dm2HelpersVerb : IVerb
    {
        public string Name => "dm2helpers";
        public string Usage => "<out dir> [assembly name] [version]";

        public int Run(string[] args)
        {
            var small = IconHelper.setIconPosition(SystemIcons.Information, 50, 50, 50);
            var merged = IconHelper.mergeIcons(SystemIcons.Warning, small);
            byte[] bytes = IconHelper.iconToBytes(merged);
            var back = IconHelper.bytesToIcon(bytes);
            Console.WriteLine("icon " + bytes.Length + " bytes, read back " + back.Width + "x" + back.Height
                + ", corner " + small.ToBitmap().GetPixel(0, 0).A + ", placed " + small.ToBitmap().GetPixel(12, 12).A);

            string name = args.Length > 1 ? args[1] : "DriveVariant";
            var version = new Version(args.Length > 2 ? args[2] : "1.2.3.4");
            string folder = Path.Combine(Path.GetFullPath(args[0]), "AssemblyVariants", name, "V" + version.ToString(4));
            Directory.CreateDirectory(folder);
            var an = new AssemblyName(name) { Version = version };
            AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Save, folder).Save(name + ".dll");
            AssemblyResolverBase.CreateInstance(Path.GetFullPath(args[0]));
            var loaded = Assembly.Load(an.FullName);
            Console.WriteLine("resolved " + loaded.GetName().Name + " " + loaded.GetName().Version + " from " + loaded.Location);
            return 0;
        }
    }
}
