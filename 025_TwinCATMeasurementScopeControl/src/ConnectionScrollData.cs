/*
 * Turns one scope server connection into an entry of a scrollable list, showing its client name,
 * its lifetime, its start and end times and a state icon. The entry can only be selected while the
 * connection is not connected. Lifetime is EndTime minus StartTime in ticks. It picks the largest
 * unit it exceeds and divides down, and only the minute unit adds one. So 36 hours gives " [>1d]",
 * 90 minutes gives " [>1h]", 90 seconds gives " [>2m]" and 30 seconds gives " [>30s]".
 */
using System;
using System.Text;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    public class ConnectionScrollData : ScrollData<ScopeServerConnectionInfo>
    {
        public ConnectionScrollData(ScopeServerConnectionInfo data) : base(data)
        {
            Selectable = !data.IsConnected;
            StringBuilder strName = new StringBuilder();

            strName.Append(data.ClientName);

            var lifetime = data.EndTime - data.StartTime;


            // With a lifetime of zero or less, no suffix is appended and AdditionalText is left
            // unset.
            if (lifetime > 0)
            {
                if (lifetime > TimeSpan.TicksPerDay)
                    strName.Append($" [>{(lifetime) / (TimeSpan.TicksPerDay)}d]");
                else if (lifetime > TimeSpan.TicksPerHour)
                    strName.Append($" [>{(lifetime) / (TimeSpan.TicksPerHour)}h]");
                else if (lifetime > TimeSpan.TicksPerMinute)
                    strName.Append($" [>{(lifetime) / (TimeSpan.TicksPerMinute) + 1}m]");
                else
                    strName.Append($" [>{(lifetime) / (TimeSpan.TicksPerSecond)}s]");

                var strdateStart = Scope2.Tools.TimeNDateConversions.DateToDMY(data.StartTime);
                var strdateEnd = Scope2.Tools.TimeNDateConversions.DateToDMY(data.EndTime);

                StringBuilder builder = new StringBuilder();
                builder.Append(strdateStart);
                builder.Append(" " + Scope2.Tools.TimeNDateConversions.DateToHMS(data.StartTime) + " - ");

                // The end date is written only when its text differs from the start date, so a
                // same-day range reads as one date followed by two times.
                if (string.Compare(strdateStart, strdateEnd) != 0)
                    builder.Append(strdateEnd + " ");

                builder.Append(Scope2.Tools.TimeNDateConversions.DateToHMS(data.EndTime));

                AdditionalText = builder.ToString();
            }
            Text = strName.ToString();
            // States other than RECORD and REPLY leave IconName as the base class set it.
            switch (data.State)
            {
                case ScopeServerState.RECORD:
                    IconName = "ProjectStateRecord";
                    break;
                case ScopeServerState.REPLY:
                    IconName = "ProjectStateReply";
                    break;
            }
        }
    }
}
