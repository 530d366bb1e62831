/*
 * Pairs five Linestate apply-to choices with localized resource strings and offers the same five
 * as standard values. The constructor fills the ValueDictionary inherited from LineStateConverter,
 * and GetStandardValues lists the same keys in the same order, so the two must be edited together.
 */
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts a <see cref="Linestate"/> to a string.
    /// </summary>
    public class ApplyToConverter : LineStateConverter
    {
        /// <summary>
        /// Creates an instance of <see cref="ApplyToConverter"/>.
        /// </summary>
        public ApplyToConverter()
        {
            // Each entry keys one Linestate value to its resource text. The third entry keys the
            // OR of ApplyToLine and ApplyToMark, so that combination gets its own label.
            this.ValueDictionary.Add(Linestate.ApplyToLine, Properties.Resource.ApplyToConverter_ApplyToConverter_Line);
            this.ValueDictionary.Add(Linestate.ApplyToMark, Properties.Resource.ApplyToConverter_ApplyToConverter_Mark);
            this.ValueDictionary.Add(Linestate.ApplyToLine | Linestate.ApplyToMark, Properties.Resource.ApplyToConverter_ApplyToConverter_Line_and_Mark);
            this.ValueDictionary.Add(Linestate.ApplyToFillArea, Properties.Resource.ApplyToConverter_ApplyToConverter_Fill);
            this.ValueDictionary.Add(Linestate.ApplyToLineNMarkNFill, Properties.Resource.ApplyToConverter_ApplyToConverter_Line__Mark_and_Fill);
        }
        /// <inheritdoc />
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Holds exactly the keys added in the constructor, including the combined value, in
            // the same order.
            return new StandardValuesCollection(new Linestate[]
                {
                    Linestate.ApplyToLine,
                    Linestate.ApplyToMark,
                    Linestate.ApplyToLine | Linestate.ApplyToMark,
                    Linestate.ApplyToFillArea,
                    Linestate.ApplyToLineNMarkNFill
                });
        }
    }
}
