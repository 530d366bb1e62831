/*
 * Builds a parentless tree node labelled with a group name, whose child nodes are loaded
 * immediately in the constructor from the given motor list.
 */
#nullable disable

using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorGroupTreeViewModel : TreeViewItemViewModel
    {
        private List<DSMotorType> dsMotors;

        public MotorGroupTreeViewModel(string groupName, List<DSMotorType> dsMotors) : base(null, false)
        {
            Text = groupName;
            this.dsMotors = dsMotors;
            LoadChildren();
        }

        protected override void LoadChildren()
        {
            // Each distinct ElectricMotorType becomes one child holding its motors, in ascending
            // key order. An empty list adds no children.
            foreach (var newGroup in dsMotors.GroupBy(m => m.ElectricMotorType).OrderBy(newGroup => newGroup.Key))
                Children.Add(new ElectronicMotorGroupTreeViewModel(this, newGroup.Key, newGroup.ToList()));
        }
    }
}
