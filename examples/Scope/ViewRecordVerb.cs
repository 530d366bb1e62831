using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): records the configuration's channels from the
    /// played PLC through the scope client (031) and the Scope Server stand-in, moves the chart's
    /// display (go to, scroll, undo, redo) and saves the data as .svd. The control's record and
    /// save methods check the licence (refused); the verb takes their steps behind the check.
    /// </summary>
    public class ViewRecordVerb : IVerb
    {
        public string Name => "viewrecord";
        public string Usage => "<config.tcscope> <record ms> <out.svd> [view.png]";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0], true, false))
            using (var form = new Form { Text = "Scope view", Width = 900, Height = 600 })
            {
                var control = new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(args[0])));
                ViewConfigVerb.Documents(control, form);
                control.ScopeStateChanged += (s, e) => Console.WriteLine("state: " + control.State);
                control.ScopeError += (s, e) => { Console.WriteLine(e.ErrorType + ": " + e.Exception.Message); e.Handled = true; };
                try
                {
                    control.Operating.StartRecord();
                }
                catch (ScopeInvalidProductLevel e)
                {
                    Console.WriteLine("StartRecord refused: " + e.Message);
                }
                ViewSteps.Record(control, int.Parse(args[1]));

                ChartOperating display = control.Charts[0].ChartOperating;
                display.StopDisplay();
                Console.WriteLine("record " + Ms(control.Operating.StatusTimes.StartRecord) + " .. " + Ms(control.Operating.StatusTimes.RecordEnd) + " ms, display width " + display.DisplayWidth / 10000 + " ms");
                long start = control.Operating.StatusTimes.StartRecord;
                display.Goto(start + 2000000); Ui.Pump(500);
                Console.WriteLine("go to 200 ms: position " + Ms(display.PositionAbsolute - start) + " ms");
                display.Goto(start + 4000000); Ui.Pump(500);
                Console.WriteLine("go to 400 ms: position " + Ms(display.PositionAbsolute - start) + " ms");
                display.UndoTimePositionChange(); Ui.Pump(500);
                Console.WriteLine("undo: position " + Ms(display.PositionAbsolute - start) + " ms");
                display.RedoTimePositionChange(); Ui.Pump(500);
                Console.WriteLine("redo: position " + Ms(display.PositionAbsolute - start) + " ms");
                display.Scroll(Direction.Forward); Ui.Pump(500);
                Console.WriteLine("scroll forward: position " + Ms(display.PositionAbsolute - start) + " ms");
                Ui.Pump(1000);
                Ui.Save(form, args.Length > 3 ? args[3] : null);

                try
                {
                    control.Operating.SaveData(args[2]);
                }
                catch (ScopeInvalidProductLevel e)
                {
                    Console.WriteLine("SaveData refused: " + e.Message);
                }
                Console.WriteLine("saved: " + ViewSteps.SaveData(control, args[2]) + ", " + new FileInfo(args[2]).Length + " bytes");
                using (var file = File.OpenRead(args[2]))
                {
                    var header = new DataConfigFileHeader(file);
                    Console.WriteLine("data file: " + header.ChannelInfos.Length + " channels, configuration of " + header.ConfigSize + " bytes at " + header.ConfigStart);
                }
                control.Dispose();
            }
            return 0;
        }

        private static string Ms(long ticks) => (ticks / 10000).ToString();
    }
}
