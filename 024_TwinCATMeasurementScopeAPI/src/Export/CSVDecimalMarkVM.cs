/*
 * Holds the CSV decimal-mark choice as a flag, where true maps to '.' and false to ','.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.Scope.API.Export
{
	public class CSVDecimalMarkVM : ModelBase
	{
		public CSVDecimalMarkVM(bool isPoint)
		{
			IsPoint = isPoint;
		}

		#region Private Fields
		private bool _IsPoint;
		#endregion

		#region Properties
		public bool IsPoint
		{
			get { return _IsPoint; }
			set
			{
				if (_IsPoint != value)
				{
					_IsPoint = value;
					OnIsPointChanged();
				}
			}
		}
		#endregion

		public event EventHandler IsPointChanged;
		private void OnIsPointChanged()
		{
			// The dedicated event fires before the property-changed notification, so subscribers
			// such as separator logic react first.
			IsPointChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("IsPoint");
		}

        public char GetDecimalPointChar() => IsPoint ? '.' : ',';
    }
}
