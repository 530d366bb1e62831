/*
 * Displays one NC axis parameter as a row with online, current and new values, plus units for
 * current and new. Init copies every displayed field from the parameter item and its axis wrapper,
 * and RefreshView simply runs Init again. Units come from the axis wrapper's unit with a
 * per-second suffix that depends on the item's config value type. Selection reads from the item
 * and writes back to it, and the Is… properties compare the displayed strings.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class NCParaItemViewModel : ObservableObject
    {
        #region [Member]
        private NcAxisDefWrapper wrapper;
        private INcAxisDefWrapperParaItemGeneric itemwrapper;
        /// <summary>
        /// Passed to GetDisplayValue, so values are formatted without the user's locale, for
        /// example always with a dot as decimal separator.
        /// </summary>
        private System.Globalization.CultureInfo culturInfo = System.Globalization.CultureInfo.InvariantCulture;
        private string displayName = string.Empty;
        private string onlineValue;
        private string newValueStr = string.Empty;
        private string newUnit = string.Empty;
        private bool isSelected;
        private string oldValueStr = string.Empty;
        private string oldUnit = string.Empty;
        #endregion

        #region [Constructor]
        /// <summary>
        /// wrapper is dereferenced in Init whenever itemwrapper is not null, so it must be non-null
        /// in that case.
        /// </summary>
        public NCParaItemViewModel(NcAxisDefWrapper wrapper, INcAxisDefWrapperParaItemGeneric itemwrapper)
        {
            this.wrapper = wrapper;
            this.itemwrapper = itemwrapper;
            this.Init(wrapper, itemwrapper);
        }
        #endregion

        #region [Method]
        /// <summary>
        /// With a null itemwrapper nothing is set: Name stays null and all strings keep their
        /// defaults.
        /// </summary>
        private void Init(NcAxisDefWrapper wrapper, INcAxisDefWrapperParaItemGeneric itemwrapper)
        {
            if (itemwrapper != null)
            {
                Name = itemwrapper.Path;
                DisplayName = itemwrapper.DisplayName;
                this.isSelected = itemwrapper.IsSelected;
                // Suffix by type, for a unit "mm": Scale gives "mm", Velocity "mm/s", Acceleration
                // "mm/s²", Jerk "mm/s³". Other types, or an empty wrapper unit, leave NewUnit at
                // its previous value, which a RefreshView does not clear.
                if(!string.IsNullOrEmpty(wrapper.NewUnit))
                {
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Scale)
                    {
                        NewUnit = wrapper.NewUnit;
                    }
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Velocity)
                    {
                        NewUnit = wrapper.NewUnit + "/s";
                    }
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Acceleration)
                    {
                        NewUnit = wrapper.NewUnit + "/s²";
                    }
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Jerk)
                    {
                        NewUnit = wrapper.NewUnit + "/s³";
                    }
                }

                // Same suffix rule for the current unit, which feeds OldUnit.
                if (!string.IsNullOrEmpty(wrapper.CurrentUnit))
                {
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Scale)
                    {
                        OldUnit = wrapper.CurrentUnit;
                    }
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Velocity)
                    {
                        OldUnit = wrapper.CurrentUnit + "/s";
                    }
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Acceleration)
                    {
                        OldUnit = wrapper.CurrentUnit + "/s²";
                    }
                    if (itemwrapper.ConfigValueType == NcAxisDefWrapper.ConfigValueType.Jerk)
                    {
                        OldUnit = wrapper.CurrentUnit + "/s³";
                    }
                }
                
                // All three values are re-read on every Init, so RefreshView picks up online, new
                // and current values together.
                OnlineValue = itemwrapper.GetDisplayValue(NcAxisDefWrapper.NCWhichValue.OnlineValue, this.culturInfo);
                NewValue = itemwrapper.GetDisplayValue(NcAxisDefWrapper.NCWhichValue.NewValue, this.culturInfo);
                OldValue = itemwrapper.GetDisplayValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, this.culturInfo);
            }
        }

        /// <summary>
        /// Re-reads every field from the same wrapper and item given to the constructor.
        /// </summary>
        internal void RefreshView()
        {
            Init(wrapper, itemwrapper);
        }
        #endregion

        #region [Property]
        public string Name { get; private set; }

        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                this.SetProperty(ref this.displayName, value, "DisplayName");
            }
        }

        public string OnlineValue
        {
            get
            {
                return this.onlineValue;
            }
            set
            {
                this.SetProperty(ref this.onlineValue, value, "OnlineValue");
            }
        }

        public string NewValue
        {
            get
            {
                return this.newValueStr;
            }
            set
            {
                this.SetProperty(ref this.newValueStr, value, "NewValue");
            }
        }

        public string NewUnit
        {
            get
            {
                return this.newUnit;
            }
            set
            {
                this.SetProperty(ref this.newUnit, value, "NewUnit");
            }
        }

        /// <summary>
        /// When an item is present, its selection is the source; the field is only returned on its
        /// own when itemwrapper is null.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                if(this.itemwrapper != null)
                {
                    this.isSelected = this.itemwrapper.IsSelected;
                }
                return this.isSelected;
            }
            set
            {
                // The item is updated and IsParaItemSelectedChanged raised only when SetProperty
                // reports a change and an item exists.
                if((this.SetProperty(ref this.isSelected, value, "IsSelected")) && this.itemwrapper != null)
                {
                    this.itemwrapper.IsSelected = value;
                    if (IsParaItemSelectedChanged != null)
                    {
                        IsParaItemSelectedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler IsParaItemSelectedChanged;
        
        public string OldValue
        {
            get
            {
                return this.oldValueStr;
            }
            set
            {
                this.SetProperty(ref this.oldValueStr, value, "OldValue");
            }
        }

        public string OldUnit
        {
            get
            {
                return this.oldUnit;
            }
            set
            {
                this.SetProperty(ref this.oldUnit, value, "OldUnit");
            }
        }

        /// <summary>
        /// True when both online and current values are non-empty and differ as text. For example,
        /// "1.5" and "1.50" count as different, because strings are compared rather than numbers.
        /// </summary>
        public bool IsDiffOnOffline
        {
            get
            {
                return !string.IsNullOrEmpty(this.OnlineValue) && !string.IsNullOrEmpty(this.OldValue) && string.Compare(this.OnlineValue, this.OldValue) != 0;
            }
        }
        
        /// <summary>
        /// Same text comparison, between the current and new values; an empty value on either side
        /// gives false.
        /// </summary>
        public bool IsValueChanged
        {
            get
            {
                return !string.IsNullOrEmpty(this.OldValue) && !string.IsNullOrEmpty(this.NewValue) && string.Compare(this.OldValue, this.NewValue) != 0;
            }
        }

        /// <summary>
        /// For example, OldUnit "mm/s" and NewUnit "°/s" give true; if either unit is empty the
        /// result is false.
        /// </summary>
        public bool IsUnitChanged
        {
            get
            {
                return !string.IsNullOrEmpty(this.OldUnit) && !string.IsNullOrEmpty(this.NewUnit) && string.Compare(this.OldUnit, this.NewUnit) != 0;
            }
        }

        #endregion
    }
}
