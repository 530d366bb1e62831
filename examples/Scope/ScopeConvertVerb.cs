using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Converts between the older scope files and scope projects: a .tcscope configuration into a
    /// project (.tcscopex), a project into a .tcscope configuration, a recorded .svd file into a
    /// .svdx file and back; prints what the converted file holds when it is read again.
    /// </summary>
    public class ScopeConvertVerb : IVerb
    {
        public string Name => "scopeconvert";
        public string Usage => "<tcscope-to-project|project-to-tcscope|svd-to-svdx|svdx-to-svd> <in> <out>  (convert older scope files and projects)";

        public int Run(string[] args)
        {
            switch (args[0])
            {
                case "tcscope-to-project":
                    var project = ScopeConverterTcScopeToTcScopeX.ConvertTcScopeToNewBase(args[1]);
                    project.SaveToFile(args[2]);
                    ScopeProjectVerb.Print(ScopeProject.LoadScopeProject(args[2]), "");
                    return 0;
                case "project-to-tcscope":
                    ScopeConverterSVProjectToTcScope.ConvertScopeProjectToTcScope(ScopeProject.LoadScopeProject(args[1]), args[2]);
                    PrintScope(ScopeXmlSerializer.ReadScope(args[2]));
                    return 0;
                case "svd-to-svdx":
                    if (!ScopeConverterSVDToSVDX.ConvertSvdToSvdx(args[1], args[2]))
                        return 2;
                    ScopeProjectVerb.Print(Configuration(args[2]), "");
                    return 0;
                case "svdx-to-svd":
                    // Opening a data file replays it through the local scope server.
                    bool converted;
                    using (new ScopeServer.ScopeServer(TwinCAT.Ads.AmsNetId.Local))
                        converted = ScopeConverterSvdxToSvd.ConvertSvdxToSvd(args[1], args[2]);
                    if (!converted)
                        return 2;
                    PrintScope(ScopeXmlSerializer.ReadScope(args[2]));
                    return 0;
            }
            return 1;
        }

        /// <summary>The configuration in a data file, without its data.</summary>
        private static ScopeProject Configuration(string svdx)
        {
            var project = new ScopeProject { AutoLoadSVDXData = false };
            project.SetFromFile(svdx);
            return project;
        }

        private static void PrintScope(IScopeView scope)
        {
            Console.WriteLine("scope " + scope.Title + ", record time " + scope.Operating.RecordTime);
            foreach (IScopeChart chart in scope.Charts)
            {
                Console.WriteLine("  chart " + chart.Name + " (" + chart.ChartType + ")");
                foreach (IScopeYAxis axis in chart.YAxes)
                    foreach (IScopeChannel channel in axis.Channels)
                        Console.WriteLine("    " + axis.Name + ": " + channel.Name + " " + channel.Acquisition.SymbolName + " " + channel.Acquisition.DataType
                            + " at " + channel.Acquisition.AmsNetIdString + ", sample time " + channel.Acquisition.SampleTime);
                foreach (IScopeXYAxis axis in chart.XYAxes)
                    foreach (IScopeXYChannel channel in axis.XYChannels)
                        Console.WriteLine("    " + axis.Name + ": XY " + channel.Name + " " + channel.XAcquisition.SymbolName + " / " + channel.Acquisition.SymbolName);
            }
        }
    }
}
