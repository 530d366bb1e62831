using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;

namespace Examples.Scope
{
    /// <summary>
    /// The channel stretch dialog: a custom curve (<see cref="CustomCurveCreatorVM"/>)
    /// saved, which asks for the sample time to stretch the channels to through an
    /// <see cref="EditChannelStretchVM"/> (the creator's view shows it as <see cref="EditChannelStretchV"/>;
    /// here the verb plays the view and the user: the sample time typed, then OK, or the dialog closed
    /// with <c>cancel</c>). The curve is written as analytics files at that sample time and read back.
    /// </summary>
    public class StretchCurveVerb : IVerb
    {
        public string Name => "stretchcurve";
        public string Usage => "<out folder> <sample time x 100 ns> [cancel]  (curve creator: channel stretch dialog, curve saved at the chosen sample time)";

        public int Run(string[] args)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Directory.CreateDirectory(args[0]);
            var creator = new CustomCurveCreatorVM(Path.GetFullPath(args[0]));
            Ui.Pump(30000, () => creator.ChartPanel != null && !creator.Loading);
            OnStretchDialog(creator, vm =>
            {
                Console.WriteLine("stretch dialog: base sample time {0}, channels {1}, can finish {2}", vm.BaseSampleTime,
                    string.Join(", ", vm.FusionChannels.Select(c => c.Name + " (spacing " + c.IndexSpacing + ")")), vm.CanFinish);
                vm.BaseSampleTime = uint.Parse(args[1]);
                Console.WriteLine("sample time set to {0}, can finish {1}", vm.BaseSampleTime, vm.CanFinish);
                if (!args.Contains("cancel"))
                    vm.UseSampleTimeAndClose.Execute(null);
                Console.WriteLine("dialog closed, finished: " + vm.Finished);
            });
            TeachCurveVerb.Save(creator.SaveAndCloseCommand);
            // The window's host disposes the creator when the window closes.
            creator.Dispose();
            Console.WriteLine("exported: " + creator.ExportedElements.Count);
            foreach (var exported in creator.ExportedElements.OfType<IotFileSequenceData>())
            {
                using (var source = IotReadVerb.Open(Path.GetDirectoryName(exported.TasFile), new string[0], 0, out long start, out long end))
                {
                    var channel = source.Channels.Single();
                    bool withTime = true;
                    source.InitRead(new[] { channel }, start, end, ref withTime);
                    var rows = source.ReadRowValues(CancellationToken.None, TwinCAT.Measurement.Export.Utilities.InterpolationMode.None).ToList();
                    source.CompleteRead();
                    Console.WriteLine("written: {0}: {1}, sample time {2} x 100 ns, {3} samples over {4} x 100 ns", Path.GetFileName(exported.TasFile),
                        channel.FullName, channel.SampleTime, rows.Count, end - start);
                }
            }
            return 0;
        }

        /// <summary>
        /// Hands each stretch dialog the creator raises to the action (as its view subscribes to
        /// the creator's internal ShowSampleTimeSelection event and shows the dialog modally).
        /// </summary>
        public static void OnStretchDialog(CurveCreatorVM creator, Action<EditChannelStretchVM> dialog)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var showEvent = typeof(CurveCreatorVM).GetEvent("ShowSampleTimeSelection", flags);
            Action<object, EventArgs> show = (sender, e) => dialog((EditChannelStretchVM)e.GetType().GetProperty("EditChannelStretchVM", flags).GetValue(e));
            showEvent.GetAddMethod(true).Invoke(creator, new object[] { Delegate.CreateDelegate(showEvent.EventHandlerType, show.Target, show.Method) });
        }
    }
}
