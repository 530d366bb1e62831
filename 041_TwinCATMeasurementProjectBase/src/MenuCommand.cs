using System;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// A context-menu command of a member: the host shows it by Name and runs Execute with the
    /// value of the menu item (e.g. the new checked state of a switch).
    /// </summary>
    public class MenuCommand
    {
        public MenuCommand(string name, Action<object> action, bool enabled = true, bool visible = true, bool isChecked = false, string text = null)
        {
            Text = text ?? name;
            Name = name;
            Action = action;
            Enabled = enabled;
            Visible = visible;
            Checked = isChecked;
        }

        public string Name { get; private set; }

        /// <summary>The text of the command in a menu; its name unless given.</summary>
        public string Text { get; private set; }

        public Action<object> Action { get; private set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public bool Checked { get; set; }

        /// <summary>
        /// Runs the action; a disabled command or one without an action does nothing and
        /// returns false.
        /// </summary>
        public bool Execute(object parameter)
        {
            if (!Enabled || Action == null)
                return false;
            Action(parameter);
            return true;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
