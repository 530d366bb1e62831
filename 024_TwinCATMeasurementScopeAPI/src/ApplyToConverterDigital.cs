/*
 * A narrower variant of ApplyToConverter that registers and offers only ApplyToLine and
 * ApplyToFillArea. It reuses that converter's resource strings for the labels, so the mark-related
 * choices are absent.
 */
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts a <see cref="Linestate"/> to a string.
    /// </summary>
    public class ApplyToConverterDigital : LineStateConverter
    {
        /// <summary>
        /// Creates an instance of <see cref="ApplyToConverterDigital"/>.
        /// </summary>
        public ApplyToConverterDigital()
        {
            // Labels are shared with ApplyToConverter, so editing those resources changes both
            // converters.
            this.ValueDictionary.Add(Linestate.ApplyToLine, Properties.Resource.ApplyToConverter_ApplyToConverter_Line);
            this.ValueDictionary.Add(Linestate.ApplyToFillArea, Properties.Resource.ApplyToConverter_ApplyToConverter_Fill);
        }
        /// <inheritdoc />
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Must stay in step with the two keys registered in the constructor.
            return new StandardValuesCollection(new Linestate[]
                {
                    Linestate.ApplyToLine,
                    Linestate.ApplyToFillArea
                });
        }
    }
}
