/*
 * Represents one CSV separator choice as radio-style flags plus a custom one-character entry.
 * Setting Separator recomputes every flag from the value and then raises SeparatorChanged. Setting
 * a flag to true assigns Separator, which resets the other flags, so the flags and Separator stay
 * consistent through this loop. Custom text is cut to a single character and converted through
 * CSVSeperatorHelper.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
	public class CSVSeparatorVM : ModelBase
	{
		#region Construction
		public CSVSeparatorVM() : base()
		{
            // Tab is selected through the flag so that its handler also assigns Separator; the
            // custom text is written to the field directly to skip the custom-separator logic.
            IsTab = true;
            _CustomSeparator = string.Empty;
            Header = "CSV-Separator";
        }

		public CSVSeparatorVM(CSVSeperator Separator) : this()
        {
			// Custom values are carried as their character in CustomSeparator, whose setter then
			// drives Separator; all other values are assigned directly.
			if (CSVSeperatorHelper.IsCustom(Separator))
				CustomSeparator = CSVSeperatorHelper.ToChar(Separator).ToString();
            else
				this.Separator = Separator;
        }

        public CSVSeparatorVM(CSVSeperator Separator, String Header) : this(Separator)
        {
            this.Header = Header;
        }
        #endregion

        #region Private Fields
        private bool _IsTab;
        private bool _IsBlank;
        private bool _IsColon;
        private bool _IsSemicolon;
        private bool _IsComma;
        private bool _IsCustom;
		private string _CustomSeparator;
        private CSVSeperator _Separator;
		private string _Header;
		private bool _CustomEnabled;
		#endregion

		#region Properties
		public bool IsTab
        {
            get { return _IsTab; }
            set
            {
                if (_IsTab != value)
                {
                    _IsTab = value;
                    OnIsTabChanged();
                }
            }
        }

        private void OnIsTabChanged()
        {
            if (IsTab)
                Separator = CSVSeperator.Tab;
            RaisePropertyChanged("IsTab");
        }

        public bool IsBlank
        {
            get { return _IsBlank; }
            set
            {
                if (_IsBlank != value)
                {
                    _IsBlank = value;
                    OnIsBlankChanged();
                }
            }
        }

        private void OnIsBlankChanged()
        {
            if (IsBlank)
                Separator = CSVSeperator.Blank;
            RaisePropertyChanged("IsBlank");
        }

        public bool IsColon
        {
            get { return _IsColon; }
            set
            {
                if (_IsColon != value)
                {
                    _IsColon = value;
                    OnIsColonChanged();
                }
            }
        }

        private void OnIsColonChanged()
        {
            if (IsColon)
                Separator = CSVSeperator.Colon;
            RaisePropertyChanged("IsColon");
        }

        public bool IsSemicolon
        {
            get { return _IsSemicolon; }
            set
            {
                if (_IsSemicolon != value)
                {
                    _IsSemicolon = value;
                    OnIsSemicolonChanged();
                }
            }
        }

        private void OnIsSemicolonChanged()
        {
            if (IsSemicolon)
                Separator = CSVSeperator.Semicolon;
            RaisePropertyChanged("IsSemicolon");
        }

        public bool IsComma
        {
            get { return _IsComma; }
            set
            {
                if (_IsComma != value)
                {
                    _IsComma = value;
                    OnIsCommaChanged();
                }
            }
        }

        private void OnIsCommaChanged()
        {
            if (IsComma)
                Separator = CSVSeperator.Comma;
            RaisePropertyChanged("IsComma");
        }

        public bool IsCustom
		{
            get { return _IsCustom; }
            set
            {
                if (_IsCustom != value)
                {
					_IsCustom = value;
					OnIsCustomChanged();
                }
            }
        }

		private void OnIsCustomChanged()
		{
			// Only becoming true acts; becoming false just notifies, because some other flag or
			// Separator change caused it.
			if(IsCustom)
			{
				SetCustomSeparator();
			}

			RaisePropertyChanged("IsCustom");
		}

		public string CustomSeparator
		{
			get { return _CustomSeparator; }
			set
			{
				if (_CustomSeparator != value)
				{
					// The text is cut to one character using the previous text. For example, old
					// "." with new ".;" becomes ";", and old "" with new "ab" becomes "b".
					if (!string.IsNullOrEmpty(value))
					{
						value = ShortToOneChar(value, CustomSeparator);
					}
					// Whitespace-only text, such as a single space, is stored as empty.
					if (string.IsNullOrWhiteSpace(value))
					{
						value = string.Empty;
					}
					_CustomSeparator = value;
					OnCustomSeparatorChanged();
                }
            }
        }

		private void OnCustomSeparatorChanged()
		{
			// Custom input counts as enabled exactly when one character is held.
			CustomEnabled = !string.IsNullOrEmpty(CustomSeparator);

			SetCustomSeparator();

			RaisePropertyChanged("CustomSeparator");
		}

		public CSVSeperator Separator
		{
			get { return _Separator; }
			set
			{
				if (_Separator != value)
				{
					_Separator = value;
					OnSeparatorChanged();
				}
			}
		}

		public event EventHandler SeparatorChanged;
		/// <summary>
		/// Each flag is recomputed in turn. A flag that turns true calls the Separator setter again
		/// with the same value, which is ignored. SeparatorChanged is raised last, so listeners see
		/// consistent flags.
		/// </summary>
		private void OnSeparatorChanged()
		{
			IsTab = _Separator.IsTab();
			IsBlank = _Separator.IsBlank();
			IsColon = _Separator.IsColon();
			IsSemicolon = _Separator.IsSemicolon();
			IsComma = _Separator.IsComma();
			IsCustom = _Separator.IsCustom();

			RaisePropertyChanged("Separator");
			SeparatorChanged?.Invoke(this, EventArgs.Empty);
		}

		public string Header
		{
			get
			{
				return _Header;
			}

			set
			{
				if (_Header != value)
				{
					_Header = value;
					OnHeaderChanged();
				}
			}
		}

		private void OnHeaderChanged()
		{
			RaisePropertyChanged("Header");
		}

		public bool CustomEnabled
		{
			get
			{
				return _CustomEnabled;
			}

			set
			{
				if (_CustomEnabled != value)
				{
					_CustomEnabled = value;
					OnCustomEnabledChanged();
				}
			}
		}

		private void OnCustomEnabledChanged()
		{
			RaisePropertyChanged("CustomEnabled");
		}
		#endregion

		/// <summary>
		/// Returns the first character of the new text that differs from the last old character; if
		/// there is no old text, or every character matches it, it returns the last new character.
		/// </summary>
		private string ShortToOneChar(string newValue, string oldValue)
		{
			if (!string.IsNullOrEmpty(oldValue))
			{
				var newChars = newValue.ToCharArray();
                char oldChar = oldValue[oldValue.Length - 1];
				foreach (char ch in newChars)
				{
                    if (ch != oldChar)
						return ch.ToString();
				}
           }

			return newValue[newValue.Length - 1].ToString();
		}

		private void SetCustomSeparator()
		{
			if (string.IsNullOrEmpty(CustomSeparator))
				Separator = CSVSeperator.Tab;
			// The helper converts the custom text to a CSVSeperator, and assigning it updates the
			// flags and raises SeparatorChanged.
			Separator = CSVSeperatorHelper.SeperatorFromCustomString(CustomSeparator);
		}
	}
}
