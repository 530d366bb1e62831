using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Tools.Dialogs.RecordsEditor;

namespace Examples.Scope
{
    /// <summary>
    /// The scope tools' dialogs: the rename of ADS symbol names (the dialog's view model offers the
    /// parts of the symbols and takes the text to replace and its substitute; the project renames
    /// each symbol with them), the progress window running a counting work that is cancelled
    /// half-way, and the records editor on the records of the file's historical targets. The
    /// last two are WPF windows, which run on Windows only; elsewhere the verb says so.
    /// </summary>
    public class ToolsDialogsVerb : IVerb
    {
        public string Name => "dialogs";
        public string Usage => "<targets.xml> <replace> <substitute> <symbol>...";

        public int Run(string[] args)
        {
            string[] symbols = args.Skip(3).ToArray();
            var rename = new ChangeAdsSymbolNameVM(symbols.SelectMany(s => s.Split('.')).Distinct().ToArray());
            Console.WriteLine("symbol parts offered: " + string.Join(" ", rename.KnownSymbolParts));
            rename.ReplaceText = args[1];
            rename.SubstituteText = args[2];
            foreach (string symbol in symbols)
                Console.WriteLine(symbol + " -> " + symbol.Replace(rename.ReplaceText, rename.SubstituteText));

            RecordsContainer records = new RecordsContainer();
            foreach (TargetDefinition_InputSourceHistorical target in new TargetDefinitionCollection(XElement.Load(args[0])).OfType<TargetDefinition_InputSourceHistorical>())
                foreach (RecordTimeRange record in target.Records)
                    records.Add(record);
            Console.WriteLine("records for the editor: " + string.Join(", ", records.Select(r => r.Record.ID + " " + r.Record.Alias + " (" + r.Selections.Count + " time ranges)")));
            bool progress = OnWindowsThread(ShowProgress);
            bool editor = OnWindowsThread(() => ShowRecordsEditor(records));
            return progress && editor ? 0 : 3;
        }

        /// <summary>Runs a WPF part on a thread of its own; false when WPF is not there.</summary>
        internal static bool OnWindowsThread(Action part)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { part(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                Console.WriteLine("a WPF window did not run: " + error.Message);
            return error == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowProgress()
        {
            // An explicit delegate: a cached lambda would put a WPF type into a field of this assembly.
            var work = new ProgressWindowWorkVM("Counting", new ProgressWindow.WorkDelegate(Count));
            work.DoWork().Wait();
            Console.WriteLine("progress window: " + work.ProgressText + " when the work stopped");
        }

        /// <summary>Counts to 100 and cancels itself at 50.</summary>
        private static void Count(ProgressWindowVMBase worker, CancellationToken token)
        {
            for (int i = 1; i <= 100 && !token.IsCancellationRequested; i++)
            {
                worker.ReportProgress(i);
                if (i == 50)
                    worker.Cancel();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowRecordsEditor(RecordsContainer records)
        {
            var editor = new RecordsEditor { WindowRecords = records };
            editor.ShowDialog();
            Console.WriteLine("records chosen: " + string.Join(", ", editor.Selection.Select(r => r.ID)));
        }
    }
}
