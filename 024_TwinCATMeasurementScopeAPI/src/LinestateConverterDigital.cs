/*
 * A restricted line-style converter offering only Normal and Colored, with labels taken from the
 * same resources as LinestateConverter2.
 */
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts a <see cref="Linestate"/> to a string.
    /// </summary>
    public class LinestateConverterDigital : LineStateConverter
    {
        ///<summary>
        /// Creates an instance of <see cref="LinestateConverterDigital"/>.
        ///</summary>
        public LinestateConverterDigital()
        {
            // These resource entries are shared with LinestateConverter2, so changing them there
            // changes these labels too.
            this.ValueDictionary.Add(Linestate.Normal, Properties.Resource.LinestateConverter2_LinestateConverter2_Normal);
            this.ValueDictionary.Add(Linestate.Colored, Properties.Resource.LinestateConverter2_LinestateConverter2_Colored);
        }
        /// <inheritdoc />
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Lists exactly the two keys registered in the constructor.
            return new StandardValuesCollection(new Linestate[]
                {
                    Linestate.Normal,
                    Linestate.Colored
                });
        }
    }
}
