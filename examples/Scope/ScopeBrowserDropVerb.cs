using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// What the scope makes of PLC symbols dragged from the target browser: the browser's export
    /// (as tbexport) is parsed into targets, data types and symbols (TargetBrowserExportInfo) and
    /// into acquisitions (Acquisition.AcquisitionsFromXml); prints both.
    /// </summary>
    public class ScopeBrowserDropVerb : IVerb
    {
        public string Name => "scopedrop";
        public string Usage => "<plc.txt> <symbol path>...  (target browser export parsed into symbols and acquisitions)";

        public int Run(string[] args)
        {
            string xml;
            using (var device = PlcFile.Load(args[0]))
            {
                var extension = new AdsTargetBrowserExtension();
                extension.Init();
                ISymbol[] selected = args.Skip(1).Select(p => (ISymbol)new AdsSymbolAdaptor(device.FindSymbol(p))).ToArray();
                xml = new SymbolExportInfoProvider(extension).ExportInfo(extension.Model.TargetInfo, null, selected);
                extension.OnCloseControl();
            }
            Console.WriteLine("string type: " + InteractionHelper.GetStringType(xml));
            var info = new TargetBrowserExportInfo(xml);
            foreach (var target in info.TargetInfos)
                Console.WriteLine("target " + target.GetType().Name);
            Console.WriteLine("data types: " + string.Join(", ", info.DataTypes.Select(t => t.Name)));
            foreach (var symbol in info.SymbolInfos)
                Console.WriteLine("symbol " + symbol.Name + " " + symbol.BaseType);
            // The user answers yes when asked whether a structure's members are taken.
            QuestionerManager.Instance[typeof(ScopeProject)].AskUser = q => StandardAnswers.Yes;
            foreach (var acquisition in Acquisition.AcquisitionsFromXml(xml))
            {
                var ads = acquisition as AdsAcquisition;
                Console.WriteLine("acquisition " + acquisition.GetType().Name + " " + acquisition.Name + " " + acquisition.DataType
                    + (ads != null ? " " + ads.SymbolName + " at " + ads.AmsNetId + ":" + ads.TargetPort + " group 0x" + ads.IndexGroup.ToString("X") + " offset " + ads.IndexOffset : ""));
            }
            return 0;
        }
    }
}
