/*
 * Defines the choices for which marker tables to include. There is one entry per marker style,
 * plus fixed "all" and "none" entries whose data and texts come from localized resources.
 */
using System;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class MarkerTableScrollData : ScrollData<MarkerControlStyle>
    {
        public MarkerTableScrollData(MarkerControlStyle data) : base(data)
        {
            // The style name serves as both the display text and the additional text.
            Text = data.Name;
            AdditionalText = Text;
        }
    }

    public class AllMarkerTableScrollData : ScrollData<String>
    {
        /// <summary>
        /// The resource string is both the item's data and its text, so the "all" entry is
        /// identified by that string.
        /// </summary>
        public AllMarkerTableScrollData() : base(Resource.AllMarkerTableScrollData_AllMarkerTableScrollData_All)
        {
            Text = Resource.AllMarkerTableScrollData_AllMarkerTableScrollData_All;
            AdditionalText = Resource.AllMarkerTableScrollData_AllMarkerTableScrollData_Include_all_MarkerTables;
        }
    }

    public class NoMarkerTableScrollData : ScrollData<String>
    {
        /// <summary>
        /// Mirrors the "all" entry. Its data is the localized "none" string.
        /// </summary>
        public NoMarkerTableScrollData() : base(Resource.NoMarkerTableScrollData_NoMarkerTableScrollData_None)
        {
            Text = Resource.NoMarkerTableScrollData_NoMarkerTableScrollData_None;
            AdditionalText = Resource.NoMarkerTableScrollData_NoMarkerTableScrollData_Include_no_MarkerTables;
        }
    }
}
