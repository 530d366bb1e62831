using System;
using System.IO;
using TwinCAT.TargetBrowser.Package.Definition.Service;

namespace Examples.Scope
{
    /// <summary>
    /// Plays the target browser and a tool using its service: the browser sets the selected
    /// symbols (an export description file) and reports a double click; the tool reads the
    /// selection and gets the double click.
    /// </summary>
    public class TargetBrowserServiceVerb : IVerb
    {
        public string Name => "tbservice";
        public string Usage => "<symbols.xml>  (selection shared through the target browser service)";

        public int Run(string[] args)
        {
            string info = File.ReadAllText(args[0]);
            ITargetBrowserHostService host = new TargetBrowserService(null);
            ITargetBrowserService tool = host;
            tool.AcquisitionDoubleClicked += (s, e) => Console.WriteLine("double click: " + ((TcTargetBrowserServiceEventArgs)e).XmlSymbolInfo);
            Console.WriteLine("selection before: '" + tool.GetSelectedSymbols() + "'");
            host.SetSelectedSymbols(info);
            Console.WriteLine("selection: " + tool.GetSelectedSymbols());
            Console.WriteLine("raise: " + host.RaiseAcquisitionDoubleClicked(info));
            return 0;
        }
    }
}
