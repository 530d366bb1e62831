/*
 * Supplies the display labels for the UseColorFrom choices. Both converters fill their value
 * dictionary through one shared helper, so the channel-aware converter and the plain enum
 * converter show the same two entries.
 */
namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class ColorWithChannelGuidConverter : TitleFromWithChannelGuidConverter<UseColorFrom>
    {
        public ColorWithChannelGuidConverter()
        {
            ColorModeHelper.FillDict(ValueDictionary);
        }
    }


    public class ColorModeConverter : ControlBaseModels.EnumConverter<UseColorFrom>
    {
        public ColorModeConverter()
        {
            ColorModeHelper.FillDict(ValueDictionary);
        }

    }

    internal static class ColorModeHelper
    {
        internal static void FillDict(System.Collections.Generic.Dictionary<UseColorFrom, string> ValueDictionary)
        {
            // Custom color reuses the label of the title-from "True" choice, and Channel reuses
            // the title-from channel label.
            ValueDictionary.Add(UseColorFrom.CustomColor, Properties.Resource.UseTitleFrom_True);
            ValueDictionary.Add(UseColorFrom.Channel, Properties.Resource.UseTitleFrom_Channel);
        }
    }
}
