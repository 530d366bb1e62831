/*
 * Represents a TDMS channel group and creates its channels. addChannel calls the native
 * DDC_AddChannel with the group handle, wraps the new handle in a TDMS_Channel and registers it by
 * name in the group's collection. TDMS_ArrayChannelGroup overrides this so that every
 * non-timestamp channel becomes a TDMS_ArrayChannel with one native channel per array element.
 * Groups are collected by name in TDMS_ChannelGroupCollection.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Export.Diadem
{
    public class TDMS_ChannelGroup : TDMS_Node
    {
        //-----------------------------------------------------------------------------
        // Private members
        protected TDMS_ChannelCollection _TDMSChannelList = new TDMS_ChannelCollection();

        /// <summary>
        /// Stored from the constructor. TDMS_ArrayChannelGroup always passes false.
        /// </summary>
        public bool OneTimeStamp;
        //-----------------------------------------------------------------------------
        // Constructor
        public TDMS_ChannelGroup(String sName, IntPtr hGroup, bool OneTimeStamp = false )
            : base(sName, hGroup)
        {
            nodeType = TDMS_NodeType.TDMS_GroupNode;
            this.OneTimeStamp = OneTimeStamp;
        }

        //-----------------------------------------------------------------------------
        // Add a value channel to this group
        public virtual TDMS_Channel addChannel(String sName, CommonTdms.DDCDataType eDataType, String sDescription, String sUnitString, Double ScaleFactor = 1.0, Double Offset = 0.0, UInt64 BitMask = 0xffffffffffffffff, bool IncludeMinMax = false)
        {
            IntPtr ChannelHandle;
            ChannelHandle = (IntPtr)0;
            // The native channel is created inside this group's handle. Its handle comes back
            // through the ref parameter, which is preset to zero.
            int iResult = CommonTdms.DDC_AddChannel(Handle, eDataType, sName, sDescription, sUnitString, ref ChannelHandle);
            if (iResult < 0)
            {
                throw new TDMSException(iResult, "DDC_AddChannel", "Error on creating channel");
            }

            TDMS_Channel TDMSChannel = new TDMS_Channel(sName, eDataType,  ChannelHandle, ScaleFactor, Offset, BitMask, IncludeMinMax);
            // The channel is registered under the name it was created with, so later lookups
            // through TDMSChannels use that same name.
            _TDMSChannelList.Add(sName, TDMSChannel);

            return TDMSChannel;
        }

        //-----------------------------------------------------------------------------
        // Properties
        public TDMS_ChannelCollection TDMSChannels
        {
            get { return _TDMSChannelList; }
        }
    }

    //-----------------------------------------------------------------------------
    // TDMS_ArrayChannelGroup
    //-----------------------------------------------------------------------------

    public class TDMS_ArrayChannelGroup : TDMS_ChannelGroup
    {
        /// <summary>
        /// Element count given to every array channel this group creates. The constructor replaces
        /// the initial 1.
        /// </summary>
        private int ArrayLength = 1;
        public TDMS_ArrayChannelGroup(String Name, IntPtr Handle, int ArrayLength) : base (Name, Handle, false)
        {
            this.ArrayLength = ArrayLength;
        }

        public override TDMS_Channel addChannel(string sName, CommonTdms.DDCDataType eDataType, string sDescription, string sUnitString, Double ScaleFactor = 1.0, Double Offset = 0.0, UInt64 BitMask = 0xffffffffffffffff, bool IncludeMinMax = false)
        {
            // Time channels stay scalar, with one timestamp per sample even when the data channels
            // hold arrays.
            if (eDataType == CommonTdms.DDCDataType.DDC_Timestamp)
                return base.addChannel(sName, eDataType, sDescription, sUnitString, ScaleFactor, Offset, BitMask, IncludeMinMax);


            // The array channel creates its element channels directly under this group's handle,
            // so no DDC_AddChannel call is made here for sName itself.
            var TDMSChannel = new TDMS_ArrayChannel(sName, eDataType, this.Handle, sDescription, sUnitString, this.ArrayLength, ScaleFactor, Offset, BitMask, IncludeMinMax);

            // The name is registered without an element suffix, while the native channels are
            // named sName[0], sName[1], and so on.
            _TDMSChannelList.Add(sName, TDMSChannel);

            return TDMSChannel;
        }
    }

    //-----------------------------------------------------------------------------
    // TDMS Group Collection
    //-----------------------------------------------------------------------------

    public class TDMS_ChannelGroupCollection : Dictionary<String, TDMS_ChannelGroup>
    {
    }
}
