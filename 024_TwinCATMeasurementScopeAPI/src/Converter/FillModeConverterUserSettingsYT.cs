/*
 * Narrows the fill-mode choices to a fixed four: None, FromHorizontalZero, FromTop and FromBottom,
 * whatever charts are in the context. Conversion to and from friendly names is inherited
 * unchanged.
 */
using System;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class FillModeConverterUserSettingsYT : FillModeConverter
    {
        private static readonly GraphFillMode[] DEFAULT_VALUES = {GraphFillMode.None, GraphFillMode.FromHorizontalZero, GraphFillMode.FromTop, GraphFillMode.FromBottom};

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(DEFAULT_VALUES);
        }
    }
}
