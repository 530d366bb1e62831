/*
 * Wraps a scope view axis for display. It copies the axis name and color and builds one channel
 * view model per channel at construction. When a scale wrapper is supplied, it also lets the user
 * pick a scale. Choosing a scale rewrites the axis caption, pushes the scale factor to every
 * channel of the axis and asks the scope to redraw.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMScopeViewAxisViewModel : ObservableObject
    {
        #region fields
        ITcDM2ScopeViewAxis axis;
        /// <summary>
        /// Optional; when null, Scales and SelectedScale return null and setting a scale is
        /// ignored.
        /// </summary>
        DMScopeAxisWrapper dmAxisWrapper;
        #endregion
        public DMScopeViewAxisViewModel(ITcDM2ScopeViewAxis axis, DMScopeAxisWrapper dmAxisWrapper=null)
        {
            this.axis = axis;
            this.Name = axis.Name;

            // ColorValue is written as uppercase hex after '#', the color string form that
            // BrushConverter parses.
            string hexColor = string.Format("#{0:X}", axis.ColorValue);
            this.ForeColor = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColor);

            Channels = new ObservableCollection<DMScopeViewChannelViewModel>();
            List<ITcDM2ScopeViewChannel> chans = axis.GetChannels();
            // The channel list is built only here, so later changes to the axis channels do not
            // show up in Channels.
            if (chans != null && chans.Count() > 0)
            {
                foreach (ITcDM2ScopeViewChannel chan in chans)
                {
                    Channels.Add(new DMScopeViewChannelViewModel(chan));
                }
            }
            this.dmAxisWrapper = dmAxisWrapper;
        }

        public string Name { get; set; }

        public Brush ForeColor { get; set; }

        public bool IsEnabled
        {
            get
            {
                return axis != null && axis.IsEnabled;
            }
            set
            {
                if (axis != null)
                {
                    axis.IsEnabled = value;
                }
                // Announced even without an axis, so the view re-reads the getter, which then
                // reports false.
                OnPropertyChanged("IsEnabled");
            }
        }

        public ObservableCollection<DMScopeViewChannelViewModel> Channels { get; private set; }

        public bool IsScalesAvailable
        {
            // More than one scale is required, since a single scale offers nothing to choose.
            get { return Scales != null && Scales.Count > 1; }
        }

        public List<DMScopeScale> Scales
        {
            get
            {
                if (dmAxisWrapper != null)
                {
                    return dmAxisWrapper.AvailableScales;
                }
                return null;
            }
        }

        public DMScopeScale SelectedScale
        {
            get
            {
                if (dmAxisWrapper != null)
                {
                    return dmAxisWrapper.SelectedDMScopeScale;
                }
                return null;
            }
            set
            {
                if (dmAxisWrapper != null)
                {
                    if (dmAxisWrapper.SelectedDMScopeScale == value)
                        return;

                    dmAxisWrapper.SelectedDMScopeScale = value;
                    string sCaption = dmAxisWrapper.Caption;
                    // The unit is appended in brackets; for example, caption "Position" with unit
                    // "mm" becomes "Position [mm]", and with no unit the plain caption is used.
                    if (!string.IsNullOrEmpty(value.UnitNumerator))
                    {
                        sCaption += " [" + value.UnitNumerator + "]";
                    }
                    axis.Caption = sCaption;

                    // Iterates the channels of the axis itself, not the Channels view models, so
                    // every channel on the axis gets the new factor.
                    foreach (ITcDM2ScopeViewChannel ch in axis.GetChannels())
                    {
                        ch.ScaleFactor = dmAxisWrapper.SelectedDMScopeScale.ScaleFactor;
                    }

                    // Redraws the scope so that the new caption and factors take effect.
                    axis.InvalidateScope();
                }
            }
        }
    }
}
