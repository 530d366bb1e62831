/*
 * Adds a second acquisition, used for the X value, to a serializable scope channel, so an XY
 * channel carries both the inherited acquisition and XAcquisition.
 */
using System;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeXYChannelSerializable : ScopeChannelSerializable, IScopeXYChannel
    {

         /// <summary>
         /// Both constructors fill this field through the explicit interface property, which stores
         /// a fresh ScopeChannelAcquisitionSerializable built from the given value. The base
         /// constructor has already run by then.
         /// </summary>
         private ScopeChannelAcquisitionSerializable  xAcquisition;

        // set defaults for the new instance of the serialization class
        public ScopeXYChannelSerializable()
        {
                (this as IScopeXYChannel).XAcquisition = new ScopeChannelAcquisitionSerializable();
        }

        // copy the properties of the scope channel definition
        public ScopeXYChannelSerializable(IScopeXYChannel ixychannel)
            : base(ixychannel)
         {
             (this as IScopeXYChannel).XAcquisition = ixychannel.XAcquisition;
         }

        public ScopeChannelAcquisitionSerializable XAcquisition
        {	
			get
			{
                return xAcquisition;
			}
			set
			{
                xAcquisition = value;
			}
        }
        [XmlIgnore]
		IScopeChannelAcquisition IScopeXYChannel.XAcquisition 
		{	
			get
			{
                return xAcquisition;
			}
			set
			{
                xAcquisition = new ScopeChannelAcquisitionSerializable(value);
			}
		}


    }
}
