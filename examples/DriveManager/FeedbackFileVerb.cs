using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Feedback file export and import of 009's feedback selection dialog (SelectFeedbackViewModel): over channel A of
    /// the project's first drive the dialog takes no absolute and the named relative interface, starts its manual
    /// input, the form gets the values named (row=text, in the rows' units), is exported to a file (the file dialog
    /// answers with it) and taken with OK for that channel; a dialog over channel A of the second drive imports the file into its manual input, OK, and
    /// the dialog's feedback is selected on that channel (DriveLogic.SelectFeedback); prints the feedback before and after.
    /// </summary>
    public class FeedbackFileVerb : IVerb
    {
        public string Name => "feedback-file";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <relative interface> <row>=<value> ...";

        public int Run(string[] args)
        {
            DriveLogic logic = MotorFileVerb.OpenProject(args[0], args[1], args[2]);
            DMInverterChannelType source = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0], target = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            string file = Path.Combine(Path.GetFullPath(args[2]), "feedback.dmfeedback");
            var rows = args.Skip(4).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a[1]);
            DMFeedbackType before = Export(logic, source, args[3], rows, file), after = before != null ? Import(logic, target, args[3], file) : null;
            Console.WriteLine("source: " + Describe(before));
            Console.WriteLine("target: " + Describe(target.Block[0].Feedback?.FirstOrDefault(f => f?.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)));
            foreach (var shown in WpfShells.TakeShown().GroupBy(s => s))
                Console.WriteLine("shown {0}x: {1}", shown.Count(), shown.Key);
            // The drive's ADS threads keep running: end here as the axis verb does.
            Environment.Exit(after != null && Describe(after) == Describe(before) ? 0 : 1);
            return 0;
        }

        /// <summary>
        /// The dialog's manual input over the channel filled with the rows' values and exported, OK, and the dialog's
        /// feedback selected on the channel: the feedback, or null when no file was written.
        /// </summary>
        public static DMFeedbackType Export(DriveLogic logic, DMInverterChannelType channel, string relativeInterface, Dictionary<string, string> rows, string file)
        {
            var vm = Open(logic, channel, relativeInterface);
            foreach (var row in rows)
                vm.ManualFeedbackDataInput.MDEditors.First(e => e.Name == row.Key).DisplayValue = row.Value;
            WpfShells.AnswerFileDialogs(file);
            vm.ExportManualInputCommand.Execute(null);
            foreach (var editor in vm.ManualFeedbackDataInput.MDEditors.Where(e => !string.IsNullOrEmpty(e.ErrorInfo)))
                Console.WriteLine("{0} ({1}): {2}", editor.Name, editor.DisplayValue, editor.ErrorInfo);
            return File.Exists(file) ? Select(logic, channel, vm) : null;
        }

        /// <summary>The file imported into the dialog's manual input, OK, and the dialog's feedback selected on the channel: the feedback, or null.</summary>
        public static DMFeedbackType Import(DriveLogic logic, DMInverterChannelType channel, string relativeInterface, string file)
        {
            var vm = Open(logic, channel, relativeInterface);
            WpfShells.AnswerFileDialogs(file);
            vm.ImportManualInputCommand.Execute(null);
            return Select(logic, channel, vm);
        }

        /// <summary>OK, and the dialog's feedback selected on the channel: the feedback, or null.</summary>
        private static DMFeedbackType Select(DriveLogic logic, DMInverterChannelType channel, SelectFeedbackViewModel vm)
        {
            vm.OkButtonCommand.Execute(null);
            DMFeedbackType feedback = vm.SelectedDMFeedback;
            return logic.SelectFeedback(logic.GetTwinCATLogic(channel), channel, 0, FeedbackTypeFeedbackUse.Commutation, feedback) == 0 ? feedback : null;
        }

        /// <summary>The dialog over the channel's commutation feedback with no absolute and the relative interface named (its XML name), in manual input.</summary>
        private static SelectFeedbackViewModel Open(DriveLogic logic, DMInverterChannelType channel, string relativeInterface)
        {
            logic.GetTwinCATLogic(channel).GetSupportedFeedbackInterfaces(channel, FeedbackTypeFeedbackUse.Commutation, out var absolute, out var relative);
            var vm = new SelectFeedbackViewModel(logic, channel, null, absolute, relative, FeedbackTypeFeedbackUse.Commutation, false);
            vm.SelectedAbsoluteInterfaceName = DMUtil.GetXmlEnumName(AbsolutePositionInterfaceType.Item0Nointerface);
            vm.SelectedRelativeInterfaceName = relativeInterface;
            vm.StartManualInputCommand.Execute(null);
            return vm;
        }

        /// <summary>Vendor, order code, kind, interfaces and the parameters (name=value).</summary>
        public static string Describe(DMFeedbackType feedback) => feedback?.DatabaseType == null ? "none" :
            string.Format("{0} {1}, rotary {2}, {3}/{4}, manual input {5}: {6}", feedback.DatabaseType.VendorName, feedback.DatabaseType.OrderCode,
                feedback.DatabaseType.IsRotary, feedback.DatabaseType.AbsolutePosInterface, feedback.DatabaseType.RelativePosInterface, feedback.IsManualInput,
                string.Join(", ", (feedback.DatabaseParameters ?? new List<FeedbackParameterType>()).Select(p => p.Name + "=" + p.Data?.Value)));
    }
}
