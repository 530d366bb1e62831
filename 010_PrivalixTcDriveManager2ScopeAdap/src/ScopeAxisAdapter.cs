/*
 * Wraps a Scope axis group, and the project panel that shows it, behind the ITcDM2ScopeViewAxis
 * interface. Caption and color come from the first ValueAxis among the group's sub-members, while
 * the enabled flag and name come from the group itself. GetChannels wraps each of the group's
 * channels in a new ScopeChannelAdapter and builds a fresh list on every call. Every member
 * catches any exception and then returns a default (null, 0 or false) or does nothing.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Measurement.Scope.API.Model;
using Privalix.TcDriveManager2;
using CalreTra.TcDriveManagerLib;
using System.Collections.Generic;

 namespace Privalix.TcDriveManager2.ScopeAdapter
  {
    public class ScopeAxisAdapter :  ITcDM2ScopeViewAxis
    {
        ScopeProjectPanel scopeProjectPanel;
        AxisGroup axisGroup;

        public ScopeAxisAdapter(ScopeProjectPanel scopeProjectPanel, AxisGroup axisGroup)
        {
            this.scopeProjectPanel = scopeProjectPanel;
            this.axisGroup = axisGroup;
        }

        public string Caption
        {
            get
            {
                try
                {
                    // When the group has no ValueAxis, First throws and the catch below turns that
                    // into null.
                    return axisGroup.SubMember.OfType<ValueAxis>().First().Title;
                }
                catch { }
                return null;
            }
            set
            {
                try
                {
                    // Only the first ValueAxis is renamed, and when there is none the write is
                    // dropped without notice.
                    axisGroup.SubMember.OfType<ValueAxis>().First().Title = value;
                }
                catch { }
            }
        }

        public int ColorValue
        {
            get
            {
                try
                {
                    System.Drawing.Color c = axisGroup.SubMember.OfType<ValueAxis>().First().DisplayColor;
                    // ToArgb packs alpha, red, green and blue into one int, so opaque red gives
                    // 0xFFFF0000, which is negative as an int.
                    return c.ToArgb();
                }
                catch { }
                // This 0 is also the ARGB value of fully transparent black.
                return 0;
            }
        }

        public bool IsEnabled
        {
            get
            {
                try
                {
                    return axisGroup.Enabled;
                }
                catch { }
                return false;
            }
            set
            {
                try
                {
                    axisGroup.Enabled = value;
                }
                catch { }
            }
        }

        public string Name
        {
            get
            {
                try
                {
                    return axisGroup.Name;
                }
                catch { }
                return null;
            }
        }

        public List<ITcDM2ScopeViewChannel> GetChannels()
        {
            try
            {
                // A null group, null Channels or an empty sequence all fail this test, because a
                // lifted null > 0 is false, so each of these cases returns null rather than an
                // empty list.
                if (axisGroup?.Channels?.Count() > 0)
                {
                    var channels = new List<ITcDM2ScopeViewChannel>();
                    foreach (var channel in axisGroup.Channels)
                        channels.Add(new ScopeChannelAdapter(channel));
                    return channels;
                }
            }
            catch { }
            return null;
        }

        public void InvalidateScope()
        {
            try
            {
                // If any of these three calls throws, the calls after it are skipped.
                scopeProjectPanel.Refresh();
                scopeProjectPanel.Update();
                scopeProjectPanel.ValidateChildren();
            }
            catch { }
        }
    }
}
