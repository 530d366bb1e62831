/*
 * Wraps a scope channel for display with its name, a brush built from its color value, and a
 * two-line info text giving the ADS address it reads from.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System.Windows.Media;
using static CalreTra.TcDriveManagerUI.Culture.Strings;
using System.Text;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMScopeViewChannelViewModel : ObservableObject
    {
        #region fields
        ITcDM2ScopeViewChannel channel;
        #endregion
        public DMScopeViewChannelViewModel(ITcDM2ScopeViewChannel channel)
        {
            this.channel = channel;
            this.Name = channel.Name;
            string hexColor = string.Format("#{0:X}", channel.ColorValue);
            this.ForeColor = (SolidColorBrush)new BrushConverter().ConvertFrom(hexColor);
            StringBuilder sb = new StringBuilder();
            // Labels come from the localized Strings class. The first line holds the AMS Net ID
            // and port, and the second holds the index group and offset in hex, so an offset of
            // 255 appears as 0xFF.
            sb.AppendFormat(AmsNetId + ": {0}; " + TargetPort + ": {1}", channel.AmsNetId.ToString(), channel.TargetPort);
            sb.AppendLine();
            sb.AppendFormat(IndexGroup + ": 0x{0:X}; " + IndexOffset + ": 0x{1:X}", channel.IndexGroup, channel.IndexOffset);
            Info = sb.ToString();
        }

        public string Name { get; set; }

        public Brush ForeColor { get; set; }

        public string Info { get; set; }
    }
}
