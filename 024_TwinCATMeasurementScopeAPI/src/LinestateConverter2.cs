/*
 * Maps the line styles Normal, Bold, Dashed, Colored and Invisible to localized resource strings
 * and offers them, in that order, as standard values. The constructor populates the
 * ValueDictionary inherited from LineStateConverter. GetStandardValues repeats the same keys, so a
 * style added in one place must be added in the other.
 */
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts a <see cref="Linestate"/> to a string.
    /// </summary>
    public class LinestateConverter2 : LineStateConverter
    {
        ///<summary>
        /// Creates an instance of <see cref="LinestateConverter2"/>.
        ///</summary>
        public LinestateConverter2()
        {
            // Each style is registered as a single key with its own resource text; no combined
            // flags are listed.
            this.ValueDictionary.Add(Linestate.Normal, Properties.Resource.LinestateConverter2_LinestateConverter2_Normal);
            this.ValueDictionary.Add(Linestate.Bold, Properties.Resource.LinestateConverter2_LinestateConverter2_Bold);
            this.ValueDictionary.Add(Linestate.Dashed, Properties.Resource.LinestateConverter2_LinestateConverter2_Dashed);
            this.ValueDictionary.Add(Linestate.Colored, Properties.Resource.LinestateConverter2_LinestateConverter2_Colored);
            this.ValueDictionary.Add(Linestate.Invisible, Properties.Resource.LinestateConverter2_LinestateConverter2_Invisible);
        }
        /// <inheritdoc />
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new Linestate[]
                {
                    Linestate.Normal,
                    Linestate.Bold,
                    Linestate.Dashed,
                    Linestate.Colored,
                    Linestate.Invisible
                });
        }
    }
}
