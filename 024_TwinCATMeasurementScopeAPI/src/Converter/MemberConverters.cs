namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using TwinCAT.Ads;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Reporting.Client;
    using TwinCAT.Scope2.Communications.TargetDefinitions;

    /// <summary>
    /// The CPU cores a chart draws on: a bit mask of cores shown as "1,3", or -1 shown as default.
    /// </summary>
    public class CPUConverter : Int32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only int values are shown as cores; everything else goes to Int32Converter.
            if (destinationType == typeof(string) && value is int cores)
            {
                return new SelectedCPUCores(cores).ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Text is handed to SelectedCPUCores rather than parsed as a number, and its
                // CoreValue is returned.
                return new SelectedCPUCores(text).CoreValue;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Offers the names of the reports that the reporting service knows.
    /// </summary>
    public class ConfigAliasConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        /// <summary>
        /// Not exclusive, so a report name missing from the list can still be typed.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The reporting service is asked again each time the list is requested.
            return new StandardValuesCollection(ReportingMultiClient.GetInstance().RequestAvailableReportsDict().Keys.ToList());
        }
    }

    /// <summary>
    /// Shows the chart that a chart follows by its name and offers the other charts of its
    /// projects; <see cref="Guid.Empty"/> is no master chart.
    /// </summary>
    public class MasterChartConverter : TypeConverter
    {
        private const string NoneText = "None";

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        /// <summary>
        /// Exclusive: only the offered charts, or None, can be picked.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Charts returned by GetCharts are left out of the list, and Guid.Empty stays the
            // first entry.
            var own = context.GetCharts().Select(x => x.Guid).ToList();
            var guids = new List<Guid> { Guid.Empty };
            guids.AddRange(context.GetAllCharts().Select(x => x.Guid).Where(x => !own.Contains(x)));
            return new StandardValuesCollection(guids);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Guid guid)
            {
                // Empty is shown as None without looking up a chart.
                if (guid == Guid.Empty)
                {
                    return NoneText;
                }

                Chart chart = context?.GetAllCharts().FirstOrDefault(x => x.Guid == guid);
                // An unknown Guid is shown as its text, which ConvertFrom parses back.
                return chart != null ? chart.Name : guid.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // A chart named "None" is read as no master chart.
                if (text == NoneText || text.Length == 0)
                {
                    return Guid.Empty;
                }

                // A name lookup comes first; with duplicate names the first chart wins.
                Chart chart = context?.GetAllCharts().FirstOrDefault(x => x.Name == text);
                if (chart != null)
                {
                    return chart.Guid;
                }

                // Text that is neither a chart name nor a Guid throws FormatException.
                return Guid.Parse(text);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// A member name: surrounding blanks are dropped, an empty name is refused.
    /// </summary>
    public class NameConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Trimming comes first, so text of only blanks is refused as well.
                text = text.Trim();
                if (text.Length == 0)
                {
                    throw new FormatException("A name must not be empty.");
                }

                return text;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// An ADS port; offers the ports of the ADS acquisitions of the projects.
    /// </summary>
    public class PortIdConverter : Int32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Only ADS acquisitions add ports, and each port appears once in ascending order.
            return new StandardValuesCollection(context.GetAcquisitions().OfType<AdsAcquisition>().Select(x => x.TargetPort).Distinct().OrderBy(x => x).ToList());
        }
    }

    /// <summary>
    /// The position of a marker on its axis.
    /// </summary>
    public class PositionChannelConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Long values are ticks and are shown as a time span; doubles go to DoubleConverter.
            if (destinationType == typeof(string) && value is long ticks)
            {
                return new TicksTimeSpanConverter().ConvertTo(context, culture, ticks, destinationType);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Text is read as a time span only when the property is a long; otherwise it is parsed
            // as a double.
            if (value is string text && context?.PropertyDescriptor?.PropertyType == typeof(long))
            {
                return new TicksTimeSpanConverter().ConvertFrom(context, culture, text);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The reports that a trigger group starts, shown by their count.
    /// </summary>
    public class ReportingTripletListConverter : CollectionConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ICollection collection)
            {
                // Without a culture the current culture formats the count.
                return string.Format(culture ?? CultureInfo.CurrentCulture, "{0} report(s)", collection.Count);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// The AMS NetId of a target, offered from the acquisitions of the projects.
    /// </summary>
    public class TargetNetIdConverter : TypeConverter
    {
        /// <summary>
        /// Whether an empty text stands for the local host.
        /// </summary>
        protected virtual bool UseLocalHostAsDefault => true;

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The local NetId is always offered first; acquisitions without a NetId are skipped.
            var netIds = new List<AmsNetId> { AmsNetId.Local };
            netIds.AddRange(context.GetAcquisitions().Select(x => x.AmsNetId).Where(x => x != null));
            return new StandardValuesCollection(netIds.Distinct().ToArray());
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is AmsNetId netId)
            {
                return netId.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                // When UseLocalHostAsDefault is false, empty text goes to TryParse like any other
                // text.
                if (text.Length == 0 && this.UseLocalHostAsDefault)
                {
                    return AmsNetId.LocalHost;
                }

                if (AmsNetId.TryParse(text, out AmsNetId netId))
                {
                    return netId;
                }

                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is no AMS NetId.", text));
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The records of a historical acquisition, shown by their count and expandable.
    /// </summary>
    public class RecordTypeConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is RecordsContainer records)
            {
                // Without a culture the current culture formats the count.
                return string.Format(culture ?? CultureInfo.CurrentCulture, "{0} record(s)", records.Count);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class DbRecordTypeConverter : RecordTypeConverter
    {
    }

    public class IotFileRecordTypeConverter : RecordTypeConverter
    {
    }

    public class MqttRecordTypeConverter : RecordTypeConverter
    {
    }

    public class SvdxRecordTypeConverter : RecordTypeConverter
    {
    }
}
