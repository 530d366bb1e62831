/*
 * Order code with no parameters and no article model: ToString returns the general code unchanged,
 * and checkParameter does nothing.
 */
using System.Globalization;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    public class EmptyOrderCode : OrderCode
    {
         internal EmptyOrderCode(string orderCode) : 
             base(new ParameterDefinition[0], orderCode, null)
        {
        }

        public override string ToString()
        {
            return GeneralOrderCode; 
        }

        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            // Returns null, unlike the empty string the other order codes give when there is
            // nothing to add.
            return null; 
        }

        protected override void checkParameter(uint idx)
        {
            //no OrderCode-members in this general case  
        }
    }
}
