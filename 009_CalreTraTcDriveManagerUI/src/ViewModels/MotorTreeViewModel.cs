/*
 * Tree node for one database motor under an electronic motor group node. Its children are not
 * loaded lazily, and its text is the motor's order code, left unset when the motor is null.
 */
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
	public class MotorTreeViewModel : TreeViewItemViewModel
	{
		private ElectronicMotorGroupTreeViewModel electronicMotorGroupTreeViewModel;

		private DSMotorType motor;

		public DSMotorType Motor => motor;

		public MotorTreeViewModel(ElectronicMotorGroupTreeViewModel electronicMotorGroupTreeViewModel, DSMotorType motor)
			: base(electronicMotorGroupTreeViewModel, lazyLoadChildren: false)
		{
			this.electronicMotorGroupTreeViewModel = electronicMotorGroupTreeViewModel;
			this.motor = motor;
			if (motor != null)
			{
				base.Text = motor.OrderCode;
			}
		}
	}
}
