using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.BaseUI;

namespace Examples.Scope
{
    /// <summary>
    /// Lists the properties (name=value) in the property list, selects the first and removes the last; the
    /// column layout is loaded from the XML file when it exists and saved to it at the end.
    /// </summary>
    public class PropsVerb : IVerb
    {
        public string Name => "props";
        public string Usage => "<layout.xml> <name=value>... [snapshot.png]";

        public int Run(string[] args)
        {
            string shot = args.Skip(1).LastOrDefault(a => a.EndsWith(".png", StringComparison.OrdinalIgnoreCase));
            var form = new Form { Text = "Properties", Width = 400, Height = 200 };
            var list = new PropertiesControl { Dock = DockStyle.Fill };
            form.Controls.Add(list);
            form.Show();
            if (File.Exists(args[0]))
                list.DeserializeState(File.ReadAllText(args[0]));
            var props = args.Skip(1).Where(a => a != shot).Select(a => a.Split('=')).Select(p => new Property(p[0], p[0], p[1], "")).ToList();
            list.AddRange(props);
            list.Select(props.Take(1).ToList());
            Console.WriteLine("selected: " + string.Join(", ", list.SelectedProperty.Select(p => p.Name)));
            Ui.Pump(300);
            Ui.Save(form, shot);
            Console.WriteLine("removed {0}: {1}", props.Last().Name, list.RemoveProperty(props.Last()));
            Console.WriteLine("properties: " + string.Join(", ", list.Properties.Select(p => p.Name + "=" + p.Value)));
            string layout = list.SerializeState();
            File.WriteAllText(args[0], layout);
            Console.WriteLine(layout);
            form.Close();
            return 0;
        }
    }
}
