using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): a threshold trigger on a channel released while
    /// recording, then two time cursors on the recorded display with the channels' values and
    /// their distance, and two markers on the value axis with their difference.
    /// </summary>
    public class ViewCursorsVerb : IVerb
    {
        public string Name => "viewcursors";
        public string Usage => "<config.tcscope> <record ms> <trigger channel> <threshold> [view.png]";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0], true, false))
            using (var form = new Form { Text = "Scope view", Width = 900, Height = 600 })
            {
                var control = new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(args[0])));
                control.ScopeError += (s, e) => e.Handled = true;
                ViewConfigVerb.Documents(control, form);
                ScopeViewControlChart chart = control.Charts[0];
                ScopeViewControlYAxis axis = chart.Axes[0];

                ScopeViewControlTriggerGroup group = control.TriggerModule.NewTriggerGroup();
                group.Title = "Threshold";
                group.TriggerAction = TriggerEventAction.NONE;
                ScopeViewControlSingleTriggerSet set = group.NewTriggerSet();
                set.ConnectedChannel = axis.Channels.First(c => c.Name == args[2]);
                set.ReleaseOption = TriggerReleaseOptions.RisingEdge;
                set.Threshold = double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture);
                group.TriggerReleasedEvent += (s, e) => Console.WriteLine("trigger '" + group.Title + "' released");
                ViewSteps.Record(control, int.Parse(args[1]));
                long start = control.Operating.StatusTimes.StartRecord;
                foreach (TriggerGroupReleaseInfo info in group.ReleaseInfos)
                    Console.WriteLine("release " + info.ReleaseCount + " at " + (info.ReleaseTime - start) / 10000 + " ms, " + args[2] + " crossed " + args[3]);

                chart.ChartOperating.StopDisplay();
                chart.ChartOperating.Goto(start);
                Ui.Pump(500);
                ScopeViewControlCursor first = chart.CursorModule.NewCursor(false), second = chart.CursorModule.NewCursor(false);
                Ui.Pump(300);
                first.MoveCursor(100);
                second.MoveCursor(500);
                Ui.Pump(500);
                foreach (ScopeViewControlCursor cursor in new[] { first, second })
                    Console.WriteLine("cursor " + cursor.Style.Name + " at " + (cursor.StatusTimes.AbsolutePosition - start) / 10000 + " ms: "
                        + string.Join(", ", axis.Channels.Zip(cursor.ChannelValues, (c, v) => c.Name + " = " + v)));
                Console.WriteLine("cursor distance " + (second.StatusTimes.AbsolutePosition - first.StatusTimes.AbsolutePosition) / 10000 + " ms");

                ScopeViewControlMarker low = axis.NewMarker("low", 50), high = axis.NewMarker("high", 150);
                high.Position = 175;
                Console.WriteLine("markers: " + low.Name + " " + low.Position + ", " + high.Name + " " + high.Position + ", difference " + (high.Position - low.Position));
                Ui.Pump(500);
                Ui.Save(form, args.Length > 4 ? args[4] : null);
                axis.RemoveMarker(low);
                axis.RemoveMarker(high);
                control.Dispose();
            }
            return 0;
        }
    }
}
