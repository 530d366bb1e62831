/*
 * Supplies drop-down suggestions for the three text properties of a ReportingConfigTriplet in a
 * property grid, while the values themselves stay plain strings. The map of config aliases to data
 * keys is fetched once from the reporting client when the converter is built. The DataKey
 * suggestions therefore depend on the ConfigAlias already chosen on the same triplet, while chart
 * titles are requested again on each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Model.Reporting;
using TwinCAT.Reporting.Client;

namespace TwinCAT.Measurement.Scope.API.Converter
{

    /// <summary>
    /// Provides the Converter to hold the shown String in the observed property
    /// </summary>
    public class ConfigAliasDataKeyConverter : StringConverter
    {
        /// <summary>
        /// Maps each config alias to its data keys. The constructor replaces it with the reporting
        /// client's map, so the suggested keys stay fixed for the life of this converter instance.
        /// </summary>
        protected Dictionary<string, List<string>> ReportDictionary;

        public ConfigAliasDataKeyConverter() : base()
        {
            var toolReporting = ReportingMultiClient.GetInstance();
            ReportDictionary = new Dictionary<string, List<string>>();
            ReportDictionary = toolReporting.RequestAvailableReportsDict();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        /// <summary>
        /// Returning false lets the grid accept typed text that is not in the suggestion list.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context.Instance is ReportingConfigTriplet tripletHandle)
            {
                if (context.PropertyDescriptor.Name == nameof(ReportingConfigTriplet.ConfigAlias))
                {
                    return new StandardValuesCollection(ReportDictionary.Keys);
                }
                else if (context.PropertyDescriptor.Name == nameof(ReportingConfigTriplet.DataKey))
                {
                    // With no alias set, or an alias missing from the map, control falls through
                    // to the empty list at the end.
                    if (tripletHandle.ConfigAlias != null && ReportDictionary.TryGetValue(tripletHandle.ConfigAlias, out var dataKeys))
                    {
                        return new StandardValuesCollection(dataKeys);
                    }
                }
                else if (context.PropertyDescriptor.Name == nameof(ReportingConfigTriplet.ChartTitle))
                {
                    //hier muss eine Liste mit Chart-Titeln rausgegeben werden
                    var chartList = new List<string>();
                    // The type test is exact, so only charts whose runtime type is exactly
                    // EventChart or DigitalChart are left out of the title list.
                    foreach (var chart in tripletHandle.InvokeRequestCharts().Where(c => c.GetType() != typeof(EventChart) && c.GetType() != typeof(DigitalChart)))
                    {
                        chartList.Add(chart.Name);
                    }
                    return new StandardValuesCollection(chartList);
                }
            }
            return new StandardValuesCollection(new List<string>());
        }

        protected internal virtual List<MeasurementMemberBase> CollectMember(ITypeDescriptorContext context)
        {

            return new List<MeasurementMemberBase>(context.GetMember());
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) => base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) => base.ConvertTo(context, culture, value, destinationType);
    }
}
