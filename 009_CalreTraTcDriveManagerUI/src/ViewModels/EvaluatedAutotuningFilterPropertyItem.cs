/*
 * Holds one display row made of a key, a description, a value and a unit, such as the filter
 * properties listed for a suggested filter. Every setter goes through SetProperty of
 * ObservableObject.
 */
using Privalix.TcDriveUICommon;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System.ComponentModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class EvaluatedAutotuningFilterPropertyItem : ObservableObject
    {
        private string sKey = string.Empty;
        private string sDescription = string.Empty;
        private string sValue = string.Empty;
        private string sUnit = string.Empty;


        /// <summary>
        /// The strings are stored as given; callers pass an empty unit for values without a unit,
        /// such as damping or the filter type.
        /// </summary>
        public EvaluatedAutotuningFilterPropertyItem(string key, string description, string value, string unit)
        {
            this.Key = key;
            this.Description = description;
            this.Value = value;
            this.Unit = unit;
        }

        /// <summary>
        /// Only the key and description come from the target, while Value and Unit keep their empty
        /// defaults; a null target leaves all four empty.
        /// </summary>
        public EvaluatedAutotuningFilterPropertyItem(ParaViewModelEx target)
        {
            if (target != null)
            {
                this.Key = target.Key;
                this.Description = "Suggested " + target.DisplayName;
            }
        }

        public string Key
        {
            get { return sKey; }
            set { SetProperty(ref sKey, value); }
        }

        public string Description
        {
            get { return sDescription; }
            set
            {
                SetProperty(ref sDescription, value);
            }
        }

        public string Value
        {
            get { return sValue; }
            set
            {
                SetProperty(ref sValue, value);
            }
        }

        public string Unit
        {
            get
            {
                return sUnit;
            }
            set
            {
                SetProperty(ref sUnit, value);
            }
        }
    }
}
