using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// A Data Scout project with the named track editors shown in a
    /// <see cref="DataScoutProjectPanel"/> in a window: prints a tab per track editor with its
    /// chart, adds and removes an editor, saves the project (the panel writes its layout into it)
    /// and shows the loaded project in a second panel.
    /// </summary>
    public class ScoutPanelVerb : IVerb
    {
        public string Name => "scoutpanel";
        public string Usage => "<editor name>... <out dir>  (Data Scout project panel: a tab per track editor, layout saved and restored)";

        public int Run(string[] args)
        {
            // The last argument is the output folder and every earlier one is an editor name. With
            // a single argument, the project has no editors.
            string dir = args.Last();
            Directory.CreateDirectory(dir);
            var project = new DataScoutProject();
            foreach (string name in args.Take(args.Length - 1))
                project.AddMember(new TrackEditor { Name = name });
            using (var form = new Form { Width = 800, Height = 500, Text = "scoutpanel" })
            {
                var panel = new DataScoutProjectPanel(project, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();
                Ui.Pump(500);
                Print("shown", panel);
                var added = new TrackEditor { Name = "Added" };
                // This editor is added after the panel exists, so the panel must pick up members
                // added to its project later. The removal below checks the reverse.
                project.AddMember(added);
                Ui.Pump(200);
                Print("editor added", panel);
                project.RemoveMember(added);
                Ui.Pump(200);
                Print("editor removed", panel);

                string file = Path.Combine(dir, "panel.tcscout");
                // The project is saved while the panel is still attached, because the panel writes
                // its layout into the project. A null or empty Layout is reported as "none".
                project.SaveToFile(file);
                Console.WriteLine("layout saved: " + (string.IsNullOrEmpty(project.Layout) ? "none" : project.Layout.Length + " characters"));
                // The first panel is removed and disposed before the second is added, so only one
                // panel is on the form at a time.
                form.Controls.Remove(panel);
                panel.Dispose();

                var loaded = new DataScoutProject();
                // The second project comes from the saved file, so its layout is the one that was
                // written there.
                loaded.SetFromFile(file);
                var again = new DataScoutProjectPanel(loaded, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
                form.Controls.Add(again);
                Ui.Pump(500);
                Print("loaded", again);
                form.Controls.Remove(again);
                again.Dispose();
            }
            return 0;
        }

        private static void Print(string step, DataScoutProjectPanel panel)
        {
            Console.WriteLine(step + ": tabs " + string.Join(", ", ScopePanelVerb.Tabs(panel)));
            foreach (TrackEditorControl editor in ScopePanelVerb.All(panel).OfType<TrackEditorControl>())
                Console.WriteLine("  " + editor.Project.Name + ": chart " + editor.EditorVM.ChartControl.GetType().Name
                    + " with " + editor.EditorVM.ChartControl.Charts.Count + " chart(s), back colour " + editor.BackgroundColor.Name);
        }
    }
}
