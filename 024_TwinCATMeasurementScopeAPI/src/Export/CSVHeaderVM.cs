/*
 * Holds the selected CSV header configuration, and on a real change raises ValueChanged before the
 * property-changed notification.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
	public class CSVHeaderVM : ModelBase
	{
		public CSVHeaderVM(HeaderKonfig headerKonfig)
			: base()
		{
			// Going through the setter raises the event, but no subscriber can exist yet during
			// construction.
			Value = headerKonfig;
		}

		#region Private Fields
		private HeaderKonfig _Value;
		#endregion

		#region Properties
		public HeaderKonfig Value 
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

		public event EventHandler ValueChanged;
		private void OnValueChanged()
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("Value");
		}
	}
}
