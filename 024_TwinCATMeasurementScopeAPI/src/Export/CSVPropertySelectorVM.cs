/*
 * Edits the CSV format settings (field separator, array separator, header configuration and
 * decimal mark) and stops them from clashing. Each child view model is assigned through a setter
 * that unsubscribes from the old instance and subscribes to the new one. Changing a separator
 * adjusts the other separator and the decimal mark, and changing the decimal mark moves any
 * separator equal to it to Tab. The Properties getter writes the current choices into the
 * CSVProperties passed to the constructor and returns that same object.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
	public class CSVPropertySelectorVM : FormatPropertySelectorVM
	{
		#region Construction
		public CSVPropertySelectorVM() : this(new CSVProperties(), false, true)
		{ }

		public CSVPropertySelectorVM(CSVProperties properties, bool CustomHeader, bool ShowArraySeparator)
			: base(Resource.CSVPropertySelectorVM_CSVPropertySelectorVM_CSV_Properties)
		{
			functionality = 3;

			_properties = properties;
            // This is kept so that a Custom choice in HeaderVM can be resolved back to the header
            // configuration from the properties.
            _header = properties.HeaderKonfiguration;

			SeparatorVM = new CSVSeparatorVM(properties.Seperator);
			ArraySeparatorVM = new CSVSeparatorVM(properties.ArraySeperator, "Array-Separator");

			// With a custom header, the UI shows Custom whatever the stored value is, and
			// GetSelectedHeaderConfig then returns the stored header.
			HeaderVM = new CSVHeaderVM(CustomHeader ? HeaderKonfig.Custom : properties.HeaderKonfiguration);
			// Point is chosen only when the stored mark is exactly "."; any other string selects
			// comma.
			DecimalMarkVM = new CSVDecimalMarkVM(_properties.DecimalMark == ".");

			this.ShowArraySeparator = ShowArraySeparator;

			InformationText = Resource.Export_Wizard_CSVProperties_Information;
		}
		#endregion

		#region Private Fields
		private readonly HeaderKonfig _header;

		private CSVProperties _properties;

		private CSVSeparatorVM _SeparatorVM;

		private CSVSeparatorVM _ArraySeparatorVM;

		private bool _ShowArraySeparator;

		private CSVHeaderVM _HeaderVM;

		private CSVDecimalMarkVM _DecimalMarkVM;
		#endregion

		#region Public Events
		public event EventHandler<HeaderKonfig> HeaderChanged;
		#endregion

		protected override void SaveCurrentState() { }

		#region Properties
		public CSVSeparatorVM SeparatorVM
		{
			get
			{
				return _SeparatorVM;
			}

			set
			{
				if (_SeparatorVM != value)
				{
					// On the first assignment there is no old instance, so nothing needs
					// detaching.
					if (null != SeparatorVM)
					{
						OnBeforeSeparatorVMChanged();
					}
					_SeparatorVM = value;
					OnSeparatorVMChanged();
				}
			}
		}

		private void OnBeforeSeparatorVMChanged()
		{
			// A new delegate for the same method and target compares equal to the subscribed one,
			// so this removes the existing subscription.
			SeparatorVM.SeparatorChanged -= new EventHandler(SeparatorVM_SeparatorChanged);
		}

		private void OnSeparatorVMChanged()
		{
			SeparatorVM.SeparatorChanged += new EventHandler(SeparatorVM_SeparatorChanged);
			RaisePropertyChanged("SeparatorVM");
		}

		public CSVSeparatorVM ArraySeparatorVM
		{
			get
			{
				return _ArraySeparatorVM;
			}

			set
			{
				if (_ArraySeparatorVM != value)
				{
					if (_ArraySeparatorVM != null)
					{
						OnBeforeArraySeparatorVMChanged();
					}
					_ArraySeparatorVM = value;
					OnArraySeparatorVMChanged();
				}
			}
		}

		private void OnBeforeArraySeparatorVMChanged()
		{
			ArraySeparatorVM.SeparatorChanged -= new EventHandler(ArraySeparatorVM_SeparatorChanged);
		}

		private void OnArraySeparatorVMChanged()
		{
			ArraySeparatorVM.SeparatorChanged += new EventHandler(ArraySeparatorVM_SeparatorChanged);
			RaisePropertyChanged("ArraySeparatorVM");
		}

		public bool ShowArraySeparator
		{
			get
			{
				return _ShowArraySeparator;
			}

			set
			{
				if (_ShowArraySeparator != value)
				{
					_ShowArraySeparator = value;
					OnShowArraySeparatorChanged();
				}
			}
		}

		private void OnShowArraySeparatorChanged()
		{
			RaisePropertyChanged("ShowArraySeparator");
		}

		public CSVHeaderVM HeaderVM
		{
			get
			{
				return _HeaderVM;
			}

			set
			{
				if (_HeaderVM != value)
				{
					if (_HeaderVM != null)
					{
						OnBeforeHeaderVMChanged();
					}
					_HeaderVM = value;
					OnHeaderVMChanged();
				}
			}
		}

		private void OnBeforeHeaderVMChanged()
		{
			HeaderVM.ValueChanged -= new EventHandler(HeaderVM_ValueChanged);
		}

		private void OnHeaderVMChanged()
		{
			HeaderVM.ValueChanged += new EventHandler(HeaderVM_ValueChanged);
			RaisePropertyChanged("HeaderVM");
		}

		private void HeaderVM_ValueChanged(object sender, EventArgs e)
		{
			HeaderChanged?.Invoke(this, HeaderVM.Value);
		}

		public CSVDecimalMarkVM DecimalMarkVM
		{
			get
			{
				return _DecimalMarkVM;
			}

			set
			{
				if (_DecimalMarkVM != value)
				{
					if (_DecimalMarkVM != null)
					{
						OnBeforeDecimalMarkVMChanged();
					}
					_DecimalMarkVM = value;
					OnDecimalMarkVMChanged();
				}
			}
		}

		private void OnBeforeDecimalMarkVMChanged()
		{
			DecimalMarkVM.IsPointChanged -= new EventHandler(DecimalMarkVM_IsPointChanged);
		}

		private void OnDecimalMarkVMChanged()
		{
			DecimalMarkVM.IsPointChanged += new EventHandler(DecimalMarkVM_IsPointChanged);
			RaisePropertyChanged("DecimalMarkVM");
		}

		/// <summary>
		/// For example, if IsPoint becomes false the mark is ','; a separator currently set to
		/// Comma is then switched to Tab, and the same check is applied to the array separator.
		/// </summary>
		private void DecimalMarkVM_IsPointChanged(object sender, EventArgs e)
		{
			var decimalChar = GetSelectedDecimalMark();

			SetSeparatorOnDecimalMarkChanged(SeparatorVM, decimalChar);
			SetSeparatorOnDecimalMarkChanged(ArraySeparatorVM, decimalChar);
		}

		private static void SetSeparatorOnDecimalMarkChanged(CSVSeparatorVM separatorVM, char decimalChar)
		{
			if (separatorVM.Separator.ToChar() == decimalChar)
				separatorVM.Separator = CSVSeperator.Tab;
		}
		#endregion

		/// <summary>
		/// This mutates and returns the shared properties object instead of building a new one.
		/// </summary>
		public override FormatProperties Properties
		{
			get
			{
				_properties.Seperator = SeparatorVM.Separator;
				_properties.HeaderKonfiguration = GetSelectedHeaderConfig();
				_properties.DecimalMark = GetSelectedDecimalMark().ToString();
                _properties.ArraySeperator = ArraySeparatorVM.Separator;
				return _properties;
			}
		}

		public override ExportFormat Format
		{ get { return ExportFormat.CSV; } }

        private void ArraySeparatorVM_SeparatorChanged(object sender, EventArgs e)
		{
			var separatorChar = ArraySeparatorVM.Separator.ToChar();

			SetOtherSeparator(SeparatorVM, separatorChar);
			SetDecimalMark(separatorChar);
		}

		private void SeparatorVM_SeparatorChanged(object sender, EventArgs e)
		{
			var separatorChar = SeparatorVM.Separator.ToChar();

			SetOtherSeparator(ArraySeparatorVM, separatorChar);
			SetDecimalMark(separatorChar);
		}

		/// <summary>
		/// A ',' separator forces a '.' decimal mark in SetDecimalMark, so an other separator of
		/// '.' would then clash and is moved to Comma. Conversely, a '.' separator forces a ','
		/// decimal mark, so an other separator of ',' is moved to a custom '.'. All other
		/// combinations are left alone.
		/// </summary>
		private void SetOtherSeparator(CSVSeparatorVM otherVM, char separator)
		{
			var otherSeparatorChar = otherVM.Separator.ToChar();
			if(otherSeparatorChar != separator)
			{
				if (separator == ',' && otherSeparatorChar == '.')
					otherVM.Separator = CSVSeperator.Comma;
				else if (separator == '.' && otherSeparatorChar == ',')
				{
					// Clearing the text first makes the next assignment a real change; the setter
					// ignores equal values, and ShortToOneChar compares against the old text.
					otherVM.CustomSeparator = "";
					otherVM.CustomSeparator = ".";
				}
			}
		}

		private void SetDecimalMark(char separatorChar)
		{
			// Only ',' and '.' change the decimal mark; any other separator leaves it as it is.
			if (separatorChar == ',')
			{
				DecimalMarkVM.IsPoint = true;
			}
			else if (separatorChar == '.')
			{
				DecimalMarkVM.IsPoint = false;
			}
		}

		private HeaderKonfig GetSelectedHeaderConfig()
		{
            // Custom is a UI-only choice here and is replaced by the header captured at
            // construction.
            if (HeaderVM.Value == HeaderKonfig.Custom)
				return _header;

			return HeaderVM.Value;
		}

		private char GetSelectedDecimalMark()
		{
			return DecimalMarkVM.GetDecimalPointChar();
		}
	}
}
