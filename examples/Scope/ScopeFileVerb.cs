using System;
using System.Linq;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Loads a scope configuration (older versions are upgraded), prints its tree and saves it as
    /// the current version to a new file, then checks the saved file reads back the same.
    /// </summary>
    public class ScopeFileVerb : IVerb
    {
        public string Name => "scopefile";
        public string Usage => "<in.tcscope> <out.tcscope>  (load, upgrade and save a scope configuration)";

        public int Run(string[] args)
        {
            // The handler is attached before ReadScope so that messages raised while reading and
            // upgrading are printed. The event is static, so the handler stays attached for the
            // process lifetime.
            ScopeXmlSerializer.MessageEvent += (s, e) => Console.WriteLine("  " + e.InfoText);
            IScopeView scope = ScopeXmlSerializer.ReadScope(args[0]);
            Console.WriteLine("version " + scope.Version + ", title " + scope.Title + ", record time " + scope.Operating.RecordTime);
            foreach (IScopeChart chart in scope.Charts)
            {
                Console.WriteLine("chart " + chart.Name + " (" + chart.ChartType + "), buttons: " + chart.Style.EnabledButtons);
                // XY axes are listed with the Y axes for their channel counts. Their XY channels
                // are printed again below.
                foreach (IScopeYAxis axis in chart.YAxes.Concat(chart.XYAxes))
                {
                    Console.WriteLine("  axis " + axis.Name + ": " + axis.Channels.Count + " channel(s)");
                    foreach (IScopeChannel channel in axis.Channels)
                        Console.WriteLine("    " + channel.Name + " " + channel.Acquisition.SymbolName + " " + channel.Acquisition.DataType
                            + " sample time " + channel.Acquisition.SampleTime + (channel.Acquisition.Disabled ? " (disabled)" : ""));
                }
                foreach (IScopeXYAxis axis in chart.XYAxes)
                    foreach (IScopeXYChannel channel in axis.XYChannels)
                        Console.WriteLine("    XY " + channel.Name + ": " + channel.XAcquisition.SymbolName + " / " + channel.Acquisition.SymbolName);
            }
            ScopeXmlSerializer.WriteScope(scope, args[1]);
            // The serialized text of the in-memory scope is compared with a re-read of the saved
            // file, not the raw file bytes. A mismatch gives exit code 2.
            bool same = ScopeXmlSerializer.WriteScopeToString(ScopeXmlSerializer.ReadScope(args[1])) == ScopeXmlSerializer.WriteScopeToString(scope);
            Console.WriteLine("saved " + args[1] + (same ? ", reads back equal" : ", reads back DIFFERENT"));
            return same ? 0 : 2;
        }
    }
}
