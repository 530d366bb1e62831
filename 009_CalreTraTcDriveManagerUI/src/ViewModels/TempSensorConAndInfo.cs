using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>A temperature sensor connection with its text (the enum value's XML name).</summary>
    public class TempSensorConAndInfo
    {
        /// <summary>
        /// Info is the enum field's XML name, or the field name when no XmlEnum attribute is set,
        /// so entries built by WholeList never have a null text.
        /// </summary>
        public TempSensorConAndInfo(TempSensorConEnum tempSensorCon, string info)
        {
            TempSensorCon = tempSensorCon;
            Info = info;
        }

        public TempSensorConEnum TempSensorCon { get; }
        public string Info { get; }

        /// <summary>Every connection, in enum order.</summary>
        public static List<TempSensorConAndInfo> WholeList =>
            typeof(TempSensorConEnum).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => new TempSensorConAndInfo((TempSensorConEnum)f.GetValue(null),
                    f.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? f.Name))
                .OrderBy(c => c.TempSensorCon)
                .ToList();

        /// <summary>
        /// The text shown in lists is Info, so two values sharing an XML name look alike.
        /// </summary>
        public override string ToString() => Info;
    }
}
