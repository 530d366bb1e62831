/*
 * Shows TriggerExportTimeModes values under resource display names and maps them back through one
 * dictionary. The drop-down is built on each call from the TriggerGroup found through the
 * descriptor context, so which modes are offered depends on that trigger's export format.
 * Conversions cover only the three modes added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Converts <see cref="TriggerExportTimeModes"/>
    /// </summary>
    internal class TriggerExportTimeModesConverter : EnumConverter
    {
        /// <summary>
        /// Keys are the modes and values are localized display names. The names are read once at
        /// construction, so a later culture change is not picked up by this instance.
        /// </summary>
        private Dictionary<TriggerExportTimeModes, string> friendlyNames = new Dictionary<TriggerExportTimeModes, string>();

        public TriggerExportTimeModesConverter()
            : base(typeof(Scope2.Communications.TriggerEventAction))
        {
            friendlyNames.Add(TriggerExportTimeModes.LastData, Properties.Resource.TriggerExportTimeModesConverter_FriendlyNames_LastData);
            friendlyNames.Add(TriggerExportTimeModes.SinceLastTrigger, Properties.Resource.TriggerExportTimeModesConverter_FriendlyNames_SinceLastTrigger);
            friendlyNames.Add(TriggerExportTimeModes.TimeRange, Properties.Resource.TriggerExportTimeModesConverter_FriendlyNames_TimeRange);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        override public StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // GetMember on the context yields candidate objects and the first TriggerGroup among
            // them is used. If there is none, LastData is simply not offered.
            TriggerGroup Trigger = context.GetMember().OfType<TriggerGroup>().FirstOrDefault();
            List<TriggerExportTimeModes> Values = new List<TriggerExportTimeModes>();

            // LastData is listed only when the trigger exports to a database server.
            // SinceLastTrigger and TimeRange are always listed, in that order, after it.
            if (Trigger != null && Trigger.ExportConfiguration != null && Trigger.ExportConfiguration.Format == Scope2.Communications.ExportFormat.DataBaseServer)
            {
                Values.Add(TriggerExportTimeModes.LastData);
            }

            Values.Add(TriggerExportTimeModes.SinceLastTrigger);
            Values.Add(TriggerExportTimeModes.TimeRange);

            return new StandardValuesCollection(Values);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is TriggerExportTimeModes)
            {
                var i = (TriggerExportTimeModes)value;

                if (friendlyNames.ContainsKey(i))
                {
                    return friendlyNames[i];
                }
            }

            // Returns null, not the enum name, for a value that is not a mode or a mode without a
            // display name.
            return null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string friendlyName = value as string;

            // ContainsValue and the loop both scan linearly. The loop returns the first mode whose
            // name is exactly, case-sensitively, equal to the input.
            if (friendlyName != null && !string.IsNullOrEmpty(friendlyName) && friendlyNames.ContainsValue(friendlyName))
            {
                foreach (KeyValuePair<TriggerExportTimeModes, string> kvp in friendlyNames)
                {
                    if (kvp.Value.Equals(friendlyName))
                    {
                        return kvp.Key;
                    }
                }
            }

            // Null, empty or unknown text falls back to TimeRange, one of the modes that is always
            // offered.
            return TriggerExportTimeModes.TimeRange;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(TriggerExportTimeModes) || destinationType == typeof(string);
        }
    }
}
