/*
 * An NC axis parameter item for the UI: path, display name, selection and visibility flags, hex
 * display choice, data type, change state and linked TComDataItem. It writes itself into a parent
 * XElement and formats its value with units for a chosen value kind and culture.
 */
using System;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
    public interface INcAxisDefWrapperParaItemGeneric
    {

        NcAxisDefWrapper.ConfigValueType ConfigValueType { get; set; }

        string Path { get; set; }

        string DisplayName { get; set; }

        bool IsSelected { get; set; }

        bool IsUIVisible { get; set; }

        /// <summary>
        /// 是否以0xFF为格式显示
        /// </summary>
        bool ShowIntegerInHexFormat { get; set; }

        void FillXElement( XElement xeleParent );

        Type DataType { get; }

        bool ValueChanged { get; }

        TComDataItem MCParaData { get; set; }

        /// <summary>
        /// 返回格式化之后带有单位的String类型值
        /// </summary>
        /// <returns></returns>
        string GetDisplayValue( NcAxisDefWrapper.NCWhichValue ncWhichValue,  System.Globalization.CultureInfo culture);


    }
}
