/*
 * Holds the shared base for TDMS file, group and channel wrappers, and the exception type raised
 * when a native TDMS call returns a negative code. TDMS_Node keeps the native handle, a node type
 * set by subclasses, and a name-keyed property list. SetDescription uses the node type to pick the
 * file, group or channel property function, and any negative result becomes a TDMSException
 * carrying the code and the failing call's name.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Export.Diadem
{
    //-----------------------------------------------------------------------------
    // Base class for TDMS file, group and channel nodes
    //-----------------------------------------------------------------------------
    public class TDMS_Node
    {
        /// <summary>
        /// TDMS_Node never assigns this field itself; the TDMS_Channel and TDMS_ChannelGroup
        /// constructors set it. SetDescription and TDMS_Property depend on it being set.
        /// </summary>
        protected TDMS_NodeType nodeType;
        protected IntPtr Handle;
        protected TDMS_PropertyList PropertyList = new TDMS_PropertyList();

        public String sName { get; protected set; }

        public TDMS_Node(String Name, IntPtr Handle)
        {
            this.Handle = Handle;
            sName = Name;
        }

        public void SetDescription(string description)
        {
            Int32 ret = 0;
            // Each node kind needs its own native setter, even though the property name is the
            // same.
            switch (nodeType)
            {
                case TDMS_NodeType.TDMS_FileNode:
                    ret = CommonTdms.DDC_SetFileProperty(Handle, "description", description);
                    break;
                case TDMS_NodeType.TDMS_GroupNode:
                    ret = CommonTdms.DDC_SetChannelGroupProperty(Handle, "description", description);
                    break;
                case TDMS_NodeType.TDMS_ChannelNode:
                    ret = CommonTdms.DDC_SetChannelProperty(Handle, "description", description);
                    break;
                default:
                    // Any other node type gets a negative code, so the check below throws rather
                    // than failing silently.
                    ret = -6229;
                    break;
            }
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_SetProperty", "Error on setting Description");
            }
        }

        public virtual void AddProperty(string name, object value)
        {
            // The first value stored for a name wins. Later calls with the same name are ignored,
            // not updated.
            if (!PropertyList.ContainsKey(name))
            {
                PropertyList.Add(name, new TDMS_Property(name, value, this.Handle, this.nodeType));
            }
        }
        public virtual void Close() { }
    }

    //-----------------------------------------------------------------------------
    // TDMS Exception
    //-----------------------------------------------------------------------------  
    public class TDMSException : Exception
    {

        public CommonTdms.E_TDMSError ErrID { get; private set; }
        public String Method { get; private set; }

        public TDMSException(CommonTdms.E_TDMSError errID, String method,  String Message = "") : base(Message)
        {
            ErrID = errID;
            Method = method;
        }

        /// <summary>
        /// Native calls return plain Int32 codes, which are cast to the error enum so callers can
        /// pass the raw result directly.
        /// </summary>
        public TDMSException(Int32 errID, String method, String Message = "") : this((CommonTdms.E_TDMSError)errID, method, Message)
        {

        }
    }

    public class TDMS_PropertyList : Dictionary<String, TDMS_Property>
    {
    }
}
