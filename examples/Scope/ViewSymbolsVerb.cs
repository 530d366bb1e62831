using System;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): the targets and symbols behind the acquisitions,
    /// through the control's ADS communication pool. The host plays the configuration's PLC and
    /// the system services of this system and of the PLC's target; the verb gives each channel a
    /// wrong data type and lets the control's configuration check read the symbols back.
    /// </summary>
    public class ViewSymbolsVerb : IVerb
    {
        public string Name => "viewsymbols";
        public string Usage => "<config.tcscope>";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0], false, false))
            using (var local = new AdsDevice(new AmsAddress(AdsRouter.LocalNetId, (int)AmsPort.SystemService), "This system"))
            using (var target = new AdsDevice(new AmsAddress(new AmsNetId(host.View.Charts[0].YAxes[0].Channels[0].Acquisition.AmsNetIdString), (int)AmsPort.SystemService), "PLC system"))
            {
                var control = new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(args[0])));
                control.ScopeError += (s, e) => { Console.WriteLine(e.ErrorType + ": " + e.Exception.Message); e.Handled = true; };
                foreach (var t in control.AvailableTargets)
                    Console.WriteLine("target " + t.Name + " " + t.NetId + ": " + t.State);
                var channels = ViewSteps.Channels(control).ToList();
                foreach (ScopeViewControlChannel channel in channels)
                    channel.Acquisition.DataType = Scope2DataType.UINT8;
                Print("entered", control);
                control.Operating.CheckConfiguration();
                Print("from the target", control);
                control.Dispose();
            }
            return 0;
        }

        private static void Print(string what, ScopeViewControl control)
        {
            Console.WriteLine(what + ":");
            foreach (ScopeViewControlChannel channel in ViewSteps.Channels(control))
                Console.WriteLine("  " + channel.Name + " " + channel.Acquisition.SymbolName + " " + channel.Acquisition.DataType
                    + " size " + channel.Acquisition.VariableSize + " at " + channel.Acquisition.IndexGroup.ToString("X") + ":" + channel.Acquisition.IndexOffset);
        }
    }
}
