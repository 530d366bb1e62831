/*
 * Produces the text a property grid shows for a list of charts, and refuses conversion from
 * strings. When the edited members carry more than one distinct Namespace the text is empty.
 * Otherwise the value is reduced to a list of Chart items and rendered as the no-charts resource
 * text, the all-charts resource text, or the chart names joined by commas. The helper methods read
 * the same context members, through GetMember, that ConvertTo uses for its namespace check.
 */
using TwinCAT.Measurement.Scope.API.Model;
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Properties;
using System.Text;
using TwinCAT.Measurement.Scope.API.Export;
using System.Globalization;

namespace TwinCAT.Measurement.Scope.API {
    /// <summary>
    /// Converter for the charts list
    /// </summary>
    public class ChartConverter : StringConverter {
        /// <summary>
        /// Does not allow to convert from this type
        /// </summary>
        /// <param name="sourceType"> The convert source</param>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            // not possible from strings to objects
            return false;
        }

        /// <summary>
        /// Checks if the members of the context belong to different projects
        /// </summary>
        public bool ContainsDifferentProjects(ITypeDescriptorContext context) {
            // Distinct Namespace values across all members are counted, so two members from the
            // same namespace still count as one.
            if (context.GetMember().Select(x => x.Namespace).Distinct().Count() > 1) {
                return true;
            }
            return false;
        }

        public bool AllGroupsWithoutConnectedCharts(ITypeDescriptorContext context) {
            // Members that are not TriggerGroup are ignored, so a context with no TriggerGroup at
            // all also yields true.
            foreach (var item in context.GetMember().OfType<TriggerGroup>()) {
                if (item.ConnectedCharts.Any()) return false;
            }
            return true;
        }

        public IEnumerable<TriggerGroup> GetTriggerGroups(ITypeDescriptorContext context) {
            return context.GetMember().OfType<TriggerGroup>();
        }

        /// <summary>
        /// Returns a string about the list
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // This check runs before the value is inspected, so a mixed selection shows blank text
            // even when the value is null or not a list.
            if (ContainsDifferentProjects(context)) return string.Empty;

            if (value is IList<Chart> chartList)
                return generateChartString(context, chartList);
            else if (value is IEnumerable enumerable) {
                // OfType keeps only the Chart items, so a sequence of two charts and one other
                // object is rendered as two names.
                return generateChartString(context, enumerable.OfType<Chart>().ToList());
            }
            else
                return Properties.Resource.Chartconverter_NoCharts;
        }

        private string generateChartString(ITypeDescriptorContext context, IList<Chart> chartList) {
            if (chartList.Count == 0) {
                return Properties.Resource.Chartconverter_NoCharts;
            }
            else if (chartList.Count == context.GetAllCharts().Count()) {
                return Properties.Resource.ChartConverter_AllCharts;
            }
            else {
                // create list of chartsnames
                StringBuilder builder = new StringBuilder();
                // A separator is written only between names, so charts A, B and C give "A, B, C"
                // with no trailing comma.
                for (int i = 0; i < chartList.Count; i++) {
                    builder.Append(chartList[i].Name);
                    if (i < chartList.Count - 1) builder.Append(", ");
                }
                return builder.ToString();
            }
        }
    }
}
