using System;
using TwinCAT.Analytics.Engine;

namespace Examples.Analytics
{
    /// <summary>The analytics data type of TwinCAT and .NET type names.</summary>
    public class TypesVerb : IVerb
    {
        public string Name => "types";
        public string Usage => "<type name>...";

        public int Run(string[] args)
        {
            // Each name is tried both as a TwinCAT and as a .NET type name. With no arguments
            // nothing is printed and the exit code is 0.
            foreach (var name in args)
                Console.WriteLine("{0,-16} TwinCAT: {1,-15} .NET: {2}", name, EAlyDataTypeConverter.FromTcTypeName(name), EAlyDataTypeConverter.FromDotNetTypeName(name));
            return 0;
        }
    }
}
