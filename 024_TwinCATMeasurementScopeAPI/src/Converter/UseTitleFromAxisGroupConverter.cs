/*
 * Provides four converters for UseTitleFrom that differ only in which value-to-name entries they
 * load into the base class's ValueDictionary. The axis-group variants get six choices, including
 * the two axis titles. The axis variants get four, and their Name entry uses the axis-group-name
 * text. The WithChannelGuid variants load the same entries but derive from
 * TitleFromWithChannelGuidConverter.
 */
using System.Collections.Generic;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class UseTitleFromAxisGroupConverter : EnumConverter<UseTitleFrom>
    {
        public UseTitleFromAxisGroupConverter()
            : base()
        {
            // Dictionary.Add throws on a key that is already present, so the dictionary must not
            // yet contain any of these modes when the constructor runs.
            TitleFromXHelper.FillDictForAxisGroup(ValueDictionary);
        }
    }

    public class UseTitleFromAxisConverter : EnumConverter<UseTitleFrom>
    {
        public UseTitleFromAxisConverter()
            : base()
        {
            TitleFromXHelper.FillDictForAxis(ValueDictionary);
        }
    }

    public class TitleFromAxisGroupWithChannelGuidConverter : TitleFromWithChannelGuidConverter<UseTitleFrom>
    {
        public TitleFromAxisGroupWithChannelGuidConverter()
            : base()
        {
            TitleFromXHelper.FillDictForAxisGroup(ValueDictionary);
        }
    }

    public class TitleFromAxisWithChannelGuidConverter : TitleFromWithChannelGuidConverter<UseTitleFrom>
    {
        public TitleFromAxisWithChannelGuidConverter()
            : base()
        {
            TitleFromXHelper.FillDictForAxis(ValueDictionary);
        }
    }

    internal static class TitleFromXHelper
    {
        /// <summary>
        /// Entries are inserted in the order False, True, Name, XAxisTitle, YAxisTitle, Channel.
        /// </summary>
        internal static void FillDictForAxisGroup(Dictionary<UseTitleFrom, string> ValueDictionary)
        {
            ValueDictionary.Add(UseTitleFrom.False, Properties.Resource.UseTitleFrom_False);
            ValueDictionary.Add(UseTitleFrom.True, Properties.Resource.UseTitleFrom_True);
            ValueDictionary.Add(UseTitleFrom.Name, Properties.Resource.UseTitleFrom_Name);
            ValueDictionary.Add(UseTitleFrom.XAxisTitle, Properties.Resource.UseTitleFrom_XAxisTitle);
            ValueDictionary.Add(UseTitleFrom.YAxisTitle, Properties.Resource.UseTitleFrom_YAxisTitle);
            ValueDictionary.Add(UseTitleFrom.Channel, Properties.Resource.UseTitleFrom_Channel);
        }

        /// <summary>
        /// XAxisTitle and YAxisTitle are not added here, and Name maps to the axis-group name text
        /// instead of the plain name text.
        /// </summary>
        public static void FillDictForAxis(Dictionary<UseTitleFrom, string> ValueDictionary)
        {
            ValueDictionary.Add(UseTitleFrom.False, Properties.Resource.UseTitleFrom_False);
            ValueDictionary.Add(UseTitleFrom.True, Properties.Resource.UseTitleFrom_True);
            ValueDictionary.Add(UseTitleFrom.Name, Properties.Resource.UseTitleFrom_Name_Of_AxisGroup);
            ValueDictionary.Add(UseTitleFrom.Channel, Properties.Resource.UseTitleFrom_Channel);

        }
    }
}
