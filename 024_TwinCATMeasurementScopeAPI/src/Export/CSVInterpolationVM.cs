/*
 * Holds the selected CSV interpolation mode; a real change raises only a property-changed
 * notification, with no separate event.
 */
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
	public class CSVInterpolationVM : ModelBase
	{
		public CSVInterpolationVM(InterpolationMode value)
			: base()
		{
			Value = value;
		}

		#region Private Fields
		private InterpolationMode  _Value;
		#endregion

		#region Properties
		public InterpolationMode  Value 
		{
			get { return _Value; }
			set 
			{
				if (_Value != value)
				{
					_Value = value;
					OnValueChanged();
				}
			}
		}
		#endregion

		private void OnValueChanged()
		{
			RaisePropertyChanged("Value");
		}
	}
}
