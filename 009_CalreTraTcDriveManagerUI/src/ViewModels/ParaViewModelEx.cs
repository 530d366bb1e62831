/*
 * Extends ParaViewModel into a parameter editor for UI binding that is tied to a channel. One
 * constructor records only a key, channel and parameter set, and another wraps existing ParaData
 * right away. SetParaData attaches data, a converter and an existence flag later, takes the
 * display name from Name if none is set, and raises change notifications so bound views re-read
 * every derived value. IsEnabled is further gated by the online-only flag. ParaInfo adds key hints
 * only for an enabled, really existing parameter that is not force-disabled.
 */
using System.ComponentModel;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ParaViewModelEx : ParaViewModel
    {
        public ParaViewModelEx()
            : base()
        {

        }
        
        /// <summary>
        /// Stores only identifying data and attaches no ParaData, so members that depend on values
        /// need a later SetParaData call; paraSet defaults to 0.
        /// </summary>
        public ParaViewModelEx(string key, int? channelId, int paraSet = 0, bool showOnlineValueOnly = false, bool isForceDisabled = false, bool isSuccinct = false)
            : base()
        {
            this.Key = key;
            this.ChannelId = channelId;
            this.ParasetId = paraSet;
            this.showOnlineValueOnly = showOnlineValueOnly;
            this.IsForceDisabled = isForceDisabled;
            this.IsSuccinct = isSuccinct;
        }

        /// <summary>
        /// Passes the data to the base with true as third argument, then copies Name into the field
        /// directly, bypassing the setter so no change notification is raised during construction.
        /// </summary>
        internal ParaViewModelEx(ParaData para, int? channelId, bool showOnlineValueOnly = false, bool isForceDisabled = false)
            :base(para, channelId, true)
        {
            this.displayName = this.Name;
            this.showOnlineValueOnly = showOnlineValueOnly;
            this.IsForceDisabled = isForceDisabled;
        }

        public string Key
        {
            get;
            private set;
        }

        [Browsable(false)]
        public int ParasetId
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, IsEnabled returns false whatever the base reports, so the editor only shows
        /// values.
        /// </summary>
        private bool showOnlineValueOnly = false;
        public override bool IsEnabled 
        {
            get
            {
                return !this.showOnlineValueOnly && base.IsEnabled;
            }
        }

        /// <summary>
        /// In this class it is read only by ParaInfo, to suppress the key hints; it does not feed
        /// into IsEnabled.
        /// </summary>
        public bool IsForceDisabled
        {
            get;
            private set;
        }

        public bool IsSuccinct
        {
            get;
            private set;
        }

        private string displayName;
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                SetProperty(ref this.displayName, value);
            }
        }

        private Orientation alignment = Orientation.Horizontal;
        /// <summary>
        /// Controls the position of the display name relative to the selectable value.
        /// </summary>
        public Orientation Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                SetProperty(ref this.alignment, value);
            }
        }

        // Controls the thickness of the displayed ActValue border
        private int displayValueBorderThickness = 1;
        public int DisplayValueBorderThickness
        {
            get
            {
                return this.displayValueBorderThickness;
            }
            set
            {
                SetProperty(ref this.displayValueBorderThickness, value);
            }
        }

        private System.Windows.Visibility displayNameVisibility = System.Windows.Visibility.Visible;
        /// <summary>
        /// The visibility of the display name.
        /// </summary>
        public System.Windows.Visibility DisplayNameVisibility
        {
            get
            {
                return this.displayNameVisibility;
            }
            set
            {
                SetProperty(ref this.displayNameVisibility, value);
            }
        }

        /// <summary>
        /// Query the unit of the display value
        /// </summary>
        public string DisplayUnit
        {
            get
            {
                // DisplayValue appends UnitOnline, not this Unit value.
                return this.Unit;
            }
        }

        /// <summary>
        /// Example: ActValue "12.5" with UnitOnline "mm" gives "12.5 mm"; a null or empty ActValue
        /// yields an empty string rather than the unit alone.
        /// </summary>
        public string DisplayValue
        {
           get
           {
               if (!string.IsNullOrEmpty(this.ActValue))
               {
                   return this.ActValue + " " + this.UnitOnline;
               }
               else
               {
                   return string.Empty;
               }
           }
       }


        /// <summary>
        /// isParaReallyExisted defaults to true, and ParaInfo adds hints only when it is true.
        /// DisplayName is filled from Name only if it is still empty, so a caption set earlier,
        /// such as one from an object initializer, survives rebinding.
        /// </summary>
        public void SetParaData(ParaData paraData, int? channelId, IDMDrvUIConverter dmDrvUIConverter, bool isParaReallyExisted = true)
        {
            this.ParaData = paraData;
            this.ChannelId = channelId;
            this.DMDrvUIConverter = dmDrvUIConverter;
            this.ParaIsReallyExisted = isParaReallyExisted;
            if (string.IsNullOrEmpty(this.displayName))
            {
                this.DisplayName = this.Name;
            }


            // SetValue and ActValue are announced only when their update methods report a change.
            // The derived properties below are always raised, because they depend on the new data,
            // converter or existence flag even when no value changed.
            if (this.UpdateSetValue())
            {
                this.RaisePropertyChanged("SetValue");
            }

            if (this.UpdateActValue())
            {
                this.RaisePropertyChanged("ActValue");
            }

            this.RaisePropertyChanged("DisplayValue");
            this.RaisePropertyChanged("DisplayUnit");
            this.RaisePropertyChanged("IsActSetValueNotSame");
            this.RaisePropertyChanged("DisplayValueBrush");
            this.RaisePropertyChanged("ParaInfo");
            this.RaisePropertyChanged("IsEnabled");
        }

        private System.Windows.Visibility visibility = System.Windows.Visibility.Visible;
        public System.Windows.Visibility Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                SetProperty(ref this.visibility, value);
            }
        }

        /// <summary>
        /// Example: an enabled, existing parameter that is not force-disabled yields the base text,
        /// a blank line and two key-hint lines. When force-disabled it yields the base text plus a
        /// line break. When disabled or not really existing it returns the base text unchanged.
        /// </summary>
        public override string ParaInfo
        {
            get
            {
                if (this.IsEnabled && this.ParaIsReallyExisted)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendLine(base.ParaInfo);

                    if (!this.IsForceDisabled)
                    {
                        sb.AppendLine();
                        sb.AppendLine(Culture.Strings.Press_Enter_key_to_accept_the_);
                        sb.AppendLine(Culture.Strings.Press_Ctrl_Enter_key_to_downlo);
                    }

                    return sb.ToString();
                }

                return base.ParaInfo;
            }
        }
    }
}
