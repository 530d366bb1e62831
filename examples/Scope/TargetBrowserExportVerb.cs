using System;
using System.Linq;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// Exports selected PLC symbols with their data types as the acquisition description that the
    /// target browser hands to the scope when symbols are dragged (SymbolExportInfoProvider).
    /// </summary>
    public class TargetBrowserExportVerb : IVerb
    {
        public string Name => "tbexport";
        public string Usage => "<plc.txt> <symbol path>...  (acquisition description of PLC symbols)";

        public int Run(string[] args)
        {
            using (var device = PlcFile.Load(args[0]))
            {
                var extension = new AdsTargetBrowserExtension();
                extension.Init();
                ISymbol[] selected = args.Skip(1).Select(p => (ISymbol)new AdsSymbolAdaptor(device.FindSymbol(p))).ToArray();
                extension.Model.SelectedSymbols = selected.ToList().AsReadOnly();
                Console.WriteLine(new SymbolExportInfoProvider(extension).ExportInfo(extension.Model.TargetInfo, null, selected));
                extension.OnCloseControl();
            }
            return 0;
        }
    }
}
