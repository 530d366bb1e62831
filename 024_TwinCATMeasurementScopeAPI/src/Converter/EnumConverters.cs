namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Lists the given values of an enum by their names.
    /// </summary>
    public class NamedEnumConverter<T> : EnumConverter<T> where T : struct
    {
        public NamedEnumConverter(params T[] values)
        {
            foreach (T value in values.Length > 0 ? values : Enum.GetValues(typeof(T)).Cast<T>().Distinct())
            {
                this.ValueDictionary[value] = value.ToString();
            }
        }
    }

    /// <summary>
    /// Base of the converters of a <see cref="Linestate"/>; the derived converters fill in the values.
    /// </summary>
    public class LineStateConverter : EnumConverter<Linestate>
    {
    }

    /// <summary>
    /// Base of the converters of the compare operators; the derived converters fill in the values.
    /// </summary>
    public class CompareOperatorConverter : EnumConverter<CompareOperators>
    {
    }

    /// <summary>
    /// The scaling modes that every axis offers.
    /// </summary>
    public class BaseScaleModeConverter : NamedEnumConverter<ScaleModes>
    {
        public BaseScaleModeConverter()
            : base(ScaleModes.AutoGrowOnly, ScaleModes.AutoGrowNShrink, ScaleModes.MinMaxGrowOnly, ScaleModes.MinMax, ScaleModes.MinMaxAbs)
        {
        }
    }

    /// <summary>
    /// All scaling modes of a value axis, the zero-based and the synchronized ones included.
    /// </summary>
    public class FullScaleModeConverter : NamedEnumConverter<ScaleModes>
    {
    }

    /// <summary>
    /// The axis that an aspect ratio refers to: X or Y.
    /// </summary>
    public class ReferenceAxisConverter : NamedEnumConverter<AxisOrientation>
    {
        public ReferenceAxisConverter()
            : base(AxisOrientation.X, AxisOrientation.Y)
        {
        }
    }

    /// <summary>
    /// The scaling modes that keep zero in the range.
    /// </summary>
    public class ZeroScaleModeConverter : NamedEnumConverter<ScaleModes>
    {
        public ZeroScaleModeConverter()
            : base(ScaleModes.ZeroAutoGrowNShrink, ScaleModes.ZeroAutoGrowOnly)
        {
        }
    }

    public class MarkStateConverter : NamedEnumConverter<MarkConfiguration>
    {
    }

    public class SeriesTypeConverter : NamedEnumConverter<SeriesTypes>
    {
    }

    public class ShapeFillModeConverter : NamedEnumConverter<ShapeFillMode>
    {
    }

    public class StopModeConverter : NamedEnumConverter<StopMode>
    {
    }

    public class SaveOptionConverter : NamedEnumConverter<SaveOption>
    {
    }

    public class CompressionOptionConverter : NamedEnumConverter<CompressionMode>
    {
    }

    public class ReportChartBackgroundConverter : NamedEnumConverter<ReportChartBackground>
    {
    }

    /// <summary>
    /// Shows whether an acquisition samples with the task's cycle time or with its own.
    /// </summary>
    public class SampleStateConverter : BooleanConverter
    {
        private const string TaskText = "Task";
        private const string ManualText = "Manual";

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool useTask)
            {
                return useTask ? TaskText : ManualText;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string text && (text == TaskText || text == ManualText))
            {
                return text == TaskText;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Properties;
    using Communications = TwinCAT.Scope2.Communications;

    internal partial class TriggerEventActionConverter
    {
        /// <summary>
        /// Offers every action; those with a friendly name in the resources show it, the others their name.
        /// </summary>
        public TriggerEventActionConverter()
            : base(typeof(Communications.TriggerEventAction))
        {
            var values = Enum.GetValues(typeof(Communications.TriggerEventAction)).Cast<Communications.TriggerEventAction>().ToArray();
            svc = new StandardValuesCollection(values);
            FriendlyNames = values.Select(v => FriendlyName(v) ?? v.ToString()).ToArray();
        }

        private static string FriendlyName(Communications.TriggerEventAction action)
        {
            switch (action)
            {
                case Communications.TriggerEventAction.START_RECORD: return Resource.TriggerEventActionConverter_FriendlyNames_Start_Record;
                case Communications.TriggerEventAction.STOP_RECORD: return Resource.TriggerEventActionConverter_FriendlyNames_Stop_Record;
                case Communications.TriggerEventAction.STOP_DISPLAY: return Resource.TriggerEventActionConverter_FriendlyNames_Stop_Display;
                case Communications.TriggerEventAction.RESTART_DISPLAY: return Resource.TriggerEventActionConverter_FriendlyNames_Restart_Display;
                case Communications.TriggerEventAction.START_SUBSAVE: return Resource.TriggerEventActionConverter_FriendlyNames_Start_Subsave;
                case Communications.TriggerEventAction.STOP_SUBSAVE: return Resource.TriggerEventActionConverter_FriendlyNames_Stop_Subsave;
                case Communications.TriggerEventAction.EXPORT: return Resource.TriggerEventActionConverter_FriendlyNames_Export;
                case Communications.TriggerEventAction.REPORT_TRIGGER: return Resource.TriggerEventActionConverter_FriendlyNames_Report_Trigger;
                case Communications.TriggerEventAction.REPORT_DATA: return Resource.TriggerEventActionConverter_FriendlyNames_Report_Data;
                case Communications.TriggerEventAction.REPORT_DATA_TRIGGER: return Resource.TriggerEventActionConverter_FriendlyNames_Report_DataTrigger;
                case Communications.TriggerEventAction.CreateMark: return Resource.TriggerEventActionConverter_FriendlyNames_Set_Mark;
                default: return null;
            }
        }
    }
}
