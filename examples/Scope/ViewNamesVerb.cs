using System;
using TwinCAT.Scope2;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): unique names for new charts, axes and channels of
    /// a configuration (level:name, e.g. Channel:Level), and names without their running number.
    /// </summary>
    public class ViewNamesVerb : IVerb
    {
        public string Name => "viewnames";
        public string Usage => "<config.tcscope> <Chart|Axis|Channel>:<name>...";

        public int Run(string[] args)
        {
            IScopeView view = ScopeXmlSerializer.ReadScope(args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                string[] parts = args[i].Split(new[] { ':' }, 2);
                string unique = ScopeNameHelper.SetNameSuffix(view, parts[1], (ScopeLevel)Enum.Parse(typeof(ScopeLevel), parts[0]));
                Console.WriteLine(parts[0] + " '" + parts[1] + "' -> '" + unique + "', without its number '" + ScopeNameHelper.RemoveEndSuffix(parts[1]) + "'");
            }
            return 0;
        }
    }
}
