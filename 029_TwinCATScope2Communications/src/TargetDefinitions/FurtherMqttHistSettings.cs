/*
 * Holds the layout GUID, stream topic and stream alias that an MQTT input source carries in its
 * historical form, and compares two such sets.
 */
using System;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    public class FurtherMqttHistSettings
    {
        public FurtherMqttHistSettings()
        {
        }

        public FurtherMqttHistSettings(Guid layout, string streamTopic, string streamAlias)
        {
            Layout = layout;
            StreamTopic = streamTopic;
            StreamAlias = streamAlias;
        }

        public Guid Layout { get; set; }

        public string StreamTopic { get; set; }

        public string StreamAlias { get; set; }

        /// <summary>
        /// Matches on layout and a case-insensitive stream topic only; StreamAlias is ignored, and
        /// a null argument is never equal.
        /// </summary>
        public bool Compare(FurtherMqttHistSettings comp)
        {
            if (comp == null) return false;

            if (Layout.CompareTo(comp.Layout) != 0) return false;

            if (string.Compare(StreamTopic, comp.StreamTopic, true) != 0) return false;

            return true;
        }
    }
}
