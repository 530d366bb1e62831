/*
 * Builds a property-grid drop-down that mixes the enum choices of T with the channels of the
 * current axis group. It also converts between a stored channel Guid and that channel's name.
 * GetStandardValues puts the channels from CollectAllChannels after the dictionary keys. ConvertTo
 * maps a Guid back to a channel name, and ConvertFrom turns a picked Channel into its Guid or a
 * typed name into a Channel. Other values go to the base enum converter, and when several objects
 * are selected no channels are offered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Helper;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public abstract class TitleFromWithChannelGuidConverter<T> : ControlBaseModels.EnumConverter<T> where T : struct
    {
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Enum keys come first in dictionary order, then the channels; the list is exclusive, so
        /// only these entries can be picked.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var valueList = new List<object>();
            foreach (var value in ValueDictionary.Keys)
            {
                valueList.Add(value);
            }
            valueList.AddRange(CollectAllChannels(context));
            return new StandardValuesCollection(valueList);
        }

        /// <summary>
        /// Channels are returned only when a single instance is selected; a null context or
        /// instance throws on the first line.
        /// </summary>
        private IEnumerable<Channel> CollectAllChannels(ITypeDescriptorContext context)
        {
            if (!context.Instance.GetType().IsArray)
            {
                var axisGroup = context.GetAxisGroup();
                if (axisGroup != null)
                {
                    var descriptor = context.PropertyDescriptor as ProjectBaseDesignPropertyDescriptorBase;
                    if (descriptor != null)
                    {
                        var element = descriptor.Element;
                        // When the edited property belongs to an axis style, channels come from
                        // every axis group of the containing YT chart that holds that style, not
                        // only from the context's axis group.
                        if (element is AxisStyle axisStyle)
                        {
                            // The first YT chart that contains the axis group is used; if there is
                            // none, the axis group's own channels are returned below.
                            var chart = context.GetAllCharts()
                                                .OfType<YTChart>()
                                                .FirstOrDefault(x => x.Contains(axisGroup, false));
                            if (chart != null)
                            {
                                // Axis groups are sorted by priority and name, then each group's
                                // channels are sorted the same way, so the list stays grouped by
                                // axis group.
                                return chart.GetSubMember<AxisGroup>(x => x.Any<ProjectBase.MeasurementMemberContainerBase>(y => y.Contains(axisStyle, false)))
                                                                        .OrderBySortPrioAndName()
                                                                        .SelectMany(x => x.GetSubMember<Channel>().OrderBySortPrioAndName());
                            }
                        }
                    }
                    return axisGroup.GetSubMember<Channel>().OrderBySortPrioAndName();
                }
            }
            return Enumerable.Empty<Channel>();
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {            
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }        

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is Channel channel)
            {
                // A picked Channel is stored as its Guid, which ConvertTo later turns back into
                // the name.
                return channel.Guid;
            }
            if (value is string channelName)
            {
                // A typed name is matched against the same channel list and the first match wins;
                // a miss falls through to the base converter.
                var result = CollectAllChannels(context).FirstOrDefault(x => x.Name == channelName);
                if (result != null)
                {
                    return result;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A Guid is resolved only against the channels offered right now; a Guid for any other
            // channel is shown as an empty string.
            if (value is Guid channelGuid)
            {
                var channel = CollectAllChannels(context).FirstOrDefault(x => x.Guid == channelGuid);
                if (channel != null)
                {
                    return channel.Name;
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
