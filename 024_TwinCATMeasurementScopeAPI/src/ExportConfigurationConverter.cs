/*
 * Renders an ExportConfiguration as a short summary in parentheses for display, for example
 * "(*.csv | 3-Channels)". The format label comes first, then a channel count and an image count,
 * each only when the configuration does not include everything. Values of any other type go to the
 * StringConverter base. ConvertFrom passes an ExportConfiguration instance through unchanged and
 * gives null for anything else, including strings. The two public helpers return the context's
 * TriggerGroup members and its scope projects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Measurement.Scope.API
{
    public class ExportConfigurationConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var expConfig = value as ExportConfiguration;
            if (expConfig != null)
                return GetStringResult(expConfig);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        private string GetStringResult(ExportConfiguration config)
        {
            // The three parts are joined in a fixed order: format, channels, images. The last two
            // are empty when everything is included, so a CSV export with all channels and 2 of
            // the images gives "(*.csv | 2-Images)".
            var combinedString = $"{GetFormatString(config)}{GetChannelString(config)}{GetImageString(config)}";
            return "(" + combinedString +")";
        }

        private string GetFormatString(ExportConfiguration config)
        {
            switch (config.Format)
            {
                case Scope2.Communications.ExportFormat.CSV:
                    return "*.csv";
                case Scope2.Communications.ExportFormat.TDMS:
                    return "*.tdms";
                case Scope2.Communications.ExportFormat.DAT:
                    return "*.dat";
                case Scope2.Communications.ExportFormat.BIN:
                    return "*.svb";
                case Scope2.Communications.ExportFormat.SVD:
                    return "*.svdx";
                case Scope2.Communications.ExportFormat.DataBaseServer:
                    // The database label depends on the runtime type of Format_Properties. When it
                    // is not DataBaseProperties, or its Type is neither CSV nor MS_SQL, control
                    // falls through to the generic label below.
                    if (config.Format_Properties is Scope2.Communications.DataBaseProperties dbProperties)
                    {
                        switch (dbProperties.Type)
                        {
                            case Scope2.Communications.DataBaseProperties.DataBaseType.CSV:
                                return "CSV-DataBase";
                            case Scope2.Communications.DataBaseProperties.DataBaseType.MS_SQL:
                                return "SQL-DataBase";
                        }
                    }
                    return "DataBase-Server";
                case Scope2.Communications.ExportFormat.JPEG:
                    return "*.jpg";
            }
            // Any format not handled by the switch is shown as "...".
            return "...";
        }

        private string GetChannelString(ExportConfiguration config)
        {
            if (config.IncludeAllChannels)
            {
                return "";
            }
            // The count is shown even when it is zero, giving " | 0-Channels".
            return $" | {config.Channels.Count}-Channels";
        }

        private string GetImageString(ExportConfiguration config)
        {
            if (config.IncludeAllImages)
            {
                return "";
            }
            // This works like the channel part and reads Images.Count when not all images are
            // included.
            return $" | {config.Images.Count}-Images";
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The type check does not parse text, so a string input yields null rather than a
            // configuration.
            if(value is ExportConfiguration)
            {
                return value;
            }
            return null;
        }

        public IEnumerable<TriggerGroup> GetTriggerGroups(ITypeDescriptorContext context)
        {
            return context.GetMember().OfType<TriggerGroup>();
        }

        public IEnumerable<ScopeProjectBase> GetScopeProjects(ITypeDescriptorContext context)
        {
            return context.GetScopeProjects();
        }

        private static string CSVIdentifier = $"<CSVProperties";
        private static string SVDXIdentifier = $"<SVDProperties";
        private static string DATIdentifier = $"<DATProperties";
        private static string BINIdentifier = $"<BINProperties";
        private static string TDMSIdentifier = $"<TDMSProperties";

        private static string DataBaseIdentifier = $"<DataBaseProperties";
        private static string DataBaseCSVIdentifier = $"<Type>{Scope2.Communications.DataBaseProperties.DataBaseType.CSV}</Type>";
        private static string DataBaseSQLIdentifier = $"<Type>{Scope2.Communications.DataBaseProperties.DataBaseType.MS_SQL}</Type>";
    }
}
