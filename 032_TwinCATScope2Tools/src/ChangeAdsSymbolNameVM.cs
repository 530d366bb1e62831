/*
 * A view model that carries a list of known name parts, copied from an array at construction, and
 * two editable strings, ReplaceText and SubstituteText. It performs no replacement itself. It only
 * stores values and notifies bindings through the base class's RaisePropertyChanged when a setter
 * receives a value different from the current one.
 */
using System.Collections.ObjectModel;

namespace TwinCAT.Scope2.Tools
{
    public class ChangeAdsSymbolNameVM : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        #region Fields
        private ObservableCollection<string> _KnownSymbolParts;
        private string _ReplaceText;
        private string _SubstituteText;
        #endregion

        #region Constructors
        /// <summary>
        /// Internal, so only code in this assembly can construct it. The array is copied into a new
        /// ObservableCollection, so adding to or removing from the collection leaves the caller's
        /// array unchanged. A null array makes the ObservableCollection constructor throw
        /// ArgumentNullException.
        /// </summary>
        internal ChangeAdsSymbolNameVM(string[] knownSymbolParts)
        {
            this.KnownSymbolParts = new ObservableCollection<string>(knownSymbolParts);
        }
        #endregion // Constructors

        #region Properties
        #region KnownSymbolParts
        /// <summary>
        /// Replacing the whole collection raises a change for KnownSymbolParts. Adding or removing
        /// items inside it is reported only by the collection's own CollectionChanged event.
        /// </summary>
        public ObservableCollection<string> KnownSymbolParts
        {
            get
            {
                return _KnownSymbolParts;
            }
            set
            {
                if (_KnownSymbolParts != value)
                {
                    _KnownSymbolParts = value;
                    OnKnownSymbolPartsChanged();
                }
            }
        }

        private void OnKnownSymbolPartsChanged()
        {
            RaisePropertyChanged("KnownSymbolParts");
        }
        #endregion // KnownSymbolParts

        #region ReplaceText
        public string ReplaceText
        {
            get
            {
                return _ReplaceText;
            }
            set
            {
                // The comparison is ordinal string equality, so a value that differs only in case
                // still counts as a change and raises the notification. Assigning the same text
                // raises nothing.
                if (_ReplaceText != value)
                {
                    _ReplaceText = value;
                    OnReplaceTextChanged();
                }
            }
        }

        private void OnReplaceTextChanged()
        {
            RaisePropertyChanged("ReplaceText");
        }
        #endregion // ReplaceText

        #region SubstituteText
        public string SubstituteText
        {
            get
            {
                return _SubstituteText;
            }
            set
            {
                if (_SubstituteText != value)
                {
                    _SubstituteText = value;
                    OnSubstituteTextChanged();
                }
            }
        }

        private void OnSubstituteTextChanged()
        {
            RaisePropertyChanged("SubstituteText");
        }
        #endregion // SubstituteText
        #endregion // Properties
    }
}
