/*
 * Wraps BIN export settings in a view model. The constructor copies values from a BINProperties
 * into bindable flags, and the Properties getter builds a new BINProperties from the current
 * flags. When StandardHeader is true the header configuration is HeaderKonfig.All; otherwise it is
 * the header captured at construction. Changing StandardHeader raises a typed event carrying the
 * new value as well as a property-changed notification.
 */
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
	public class BINPropertySelectorVM : FormatPropertySelectorVM
	{
		#region Construction
		public BINPropertySelectorVM() : this(new BINProperties(), false)
		{ }

		public BINPropertySelectorVM(BINProperties properties, bool customHeader) : base(Resource.BINPropertySelectorVM_BINPropertySelectorVM_BIN_Properties)
		{
			// Stored once and never updated, so a custom header only ever comes from the
			// properties given at construction.
			_header = properties.Header;
			this.functionality = 4;
			this.ExcludeHeader = properties.ExcludeHeader;
			this.ScaledValues = properties.ScaleValues;
			// A custom header turns StandardHeader off, which makes the Properties getter return
			// the stored header instead of All.
			this.StandardHeader = !customHeader;
			this.NoTimeLine = properties.ExcludeTimeLines;
		}
		#endregion

		#region Private Fields
		private readonly HeaderKonfig _header;
		private bool standardHeader;
		private bool excludeHeader;
		private bool noTimeLine;
		#endregion

		#region Properties
		public override FormatProperties Properties
		{
			get
			{
				HeaderKonfig header = HeaderKonfig.All;
				if (!StandardHeader)
					header = _header;
				// A new object is built on every read, so callers never share state with this view
				// model.
				return new BINProperties(ExcludeHeader, header, ScaledValues, NoTimeLine);
			}
		}

		public override ExportFormat Format
		{ get { return ExportFormat.BIN; } }

		public bool StandardHeader
		{
			get { return standardHeader; }
			set
			{
				if (standardHeader != value)
				{
					standardHeader = value;
					OnStandardHeaderChanged();
					RaisePropertyChanged("StandardHeader");
				}
			}
		}

		public event System.EventHandler<bool> StandardHeaderChanged;
		private void OnStandardHeaderChanged()
		{
			StandardHeaderChanged?.Invoke(this, StandardHeader);
		}

		public bool ExcludeHeader
		{
			get { return excludeHeader; }
			set
			{
				if (excludeHeader != value)
				{
					excludeHeader = value;
					RaisePropertyChanged("ExcludeHeader");
				}
			}
		}

		public bool NoTimeLine
		{
			get { return noTimeLine; }
			set
			{
				if (noTimeLine != value)
				{
					noTimeLine = value;
					RaisePropertyChanged("NoTimeLine");
				}
			}
		}
		#endregion

		protected override void SaveCurrentState()
		{
			// Only clears the change flag; the BIN settings are rebuilt from the flags whenever
			// Properties is read.
			HasChanges = false;
		}
	}
}
