/*
 * Pairs a Data Scout data type with a compatible or incompatible flag for use as a combo box
 * entry. The type is fixed once constructed, while the flag can be changed later and raises a
 * change notification, so bound views can restyle the entry.
 */
using TwinCAT.Measurement.ControlBaseModels;
using DataScout = TwinCAT.Analytics.DataScout;

namespace TwinCAT.Measurement.Scope.Control
{
    public class DataTypeComboboxItem : ModelBase
    {
        private DataScout.DataType _type;
        private Compatibility _typeCompatibility;

        public enum Compatibility
        {
            Compatible,
            Incompatible
        }

        /// <summary>
        /// Without an explicit flag, the entry counts as Compatible.
        /// </summary>
        public DataTypeComboboxItem(DataScout.DataType type)
            : this(type, Compatibility.Compatible)
        {
        }

        public DataTypeComboboxItem(DataScout.DataType type, Compatibility compatibility)
        {
            Type = type;
            TypeCompatibility = compatibility;
        }

        public DataScout.DataType Type
        {
            get { return _type; }
            // The setter is private, so only the constructors assign the type.
            private set
            {
                if (_type != value)
                {
                    _type = value;
                    OnTypeChanged();
                }
            }
        }

        private void OnTypeChanged()
        {
            RaisePropertyChanged("Type");
        }

        public Compatibility TypeCompatibility
        {
            get { return _typeCompatibility; }
            // A new value raises TypeCompatibility, so a list that is already shown updates its
            // entries in place.
            set
            {
                if (_typeCompatibility != value)
                {
                    _typeCompatibility = value;
                    OnTypeCompatibilityChanged();
                }
            }
        }

        private void OnTypeCompatibilityChanged()
        {
            RaisePropertyChanged("TypeCompatibility");
        }
    }
}
