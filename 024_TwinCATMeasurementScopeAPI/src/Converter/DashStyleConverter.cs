using System;
using System.Drawing.Drawing2D;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Provides a standardarized string equivalent for a <see cref="DashStyle"/>
    /// </summary>
    public class DashStyleConverter : EnumConverter<DashStyle>
    {
        /// <summary>
        /// Provides a dictionary of all supported dashstyles in the scopeview
        /// </summary>
        public DashStyleConverter() : base()
        {
            // Only these five styles are offered. Other DashStyle values, such as Custom, have no
            // display text here.
            ValueDictionary.Add(DashStyle.Solid, Resource.DashStyle_Solid);
            ValueDictionary.Add(DashStyle.Dash, Resource.DashStyle_Dash);
            ValueDictionary.Add(DashStyle.Dot, Resource.DashStyle_Dot);
            ValueDictionary.Add(DashStyle.DashDot, Resource.DashStyle_DashDot);
            ValueDictionary.Add(DashStyle.DashDotDot, Resource.DashStyle_DashDotDot);
        }
    }
}
