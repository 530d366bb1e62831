using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Tree node for the motors of one electric motor type within a motor group; its children are the
    /// motors, ordered by order code. <see cref="TreeViewItemViewModel.Text"/> is the motor type.
    /// </summary>
    public class ElectronicMotorGroupTreeViewModel : TreeViewItemViewModel
    {
        private readonly List<DSMotorType> dsMotors;

        public ElectronicMotorGroupTreeViewModel(TreeViewItemViewModel parent, string electricMotorType, List<DSMotorType> dsMotors)
            : base(parent, false)
        {
            Text = electricMotorType;
            this.dsMotors = dsMotors;
            LoadChildren();
        }

        protected override void LoadChildren()
        {
            foreach (var motor in dsMotors.OrderBy(m => m.OrderCode))
                Children.Add(new MotorTreeViewModel(this, motor));
        }
    }
}
