/*
 * Creates one named property on a TDMS file, channel group or channel at the moment the object is
 * constructed. The constructor stores the name and value, and then CreateProperty picks the file,
 * group or channel family of native DDC calls from the node type. Within that family, the runtime
 * type of the boxed value picks the overload that is called. The handle is used only during
 * construction and is not stored, so afterwards the object only reports Name and Value. A negative
 * native result is raised as a TDMSException.
 */
using System;

namespace TwinCAT.Scope2.Export.Diadem
{
    public class TDMS_Property
    {
        /// <summary>
        /// Holds the boxed value exactly as the caller passed it; the Create methods switch on its
        /// runtime type.
        /// </summary>
        private Object internalValue;

        /// <summary>
        /// Handle must belong to a node of the kind given by type, because it is passed unchanged
        /// to the matching DDC call.
        /// </summary>
        public TDMS_Property(String Name, Object Value, IntPtr Handle, TDMS_NodeType type)
        {
            this.Name = Name;
            this.internalValue = Value;

            // The native call runs before the constructor returns, so a property object exists
            // only after its write was attempted.
            CommonTdms.E_TDMSError error = this.CreateProperty(Handle, type);
            // Only negative codes count as failures; zero and positive results are accepted
            // without a throw.
            if (error < 0) throw new TDMSException(error, "DDC_CreateProperty", "Error while creating Property");
        }

        public string Name { get; private set; }

        public Object Value
        {
            get
            {
                return this.internalValue;
            }
        }
        /// <summary>
        /// Maps the node type to a call family. TDMS_BaseNode and any other value get
        /// Invalid_NodeType without a native call, and whether the constructor then throws depends
        /// on the sign of that code.
        /// </summary>
        private CommonTdms.E_TDMSError CreateProperty(IntPtr Handle, TDMS_NodeType type)
        {
            switch (type)
            {
                case TDMS_NodeType.TDMS_FileNode:
                    return this.CreateFileProperty(Handle);
                case TDMS_NodeType.TDMS_GroupNode:
                    return this.CreateChannelGroupProperty(Handle);
                case TDMS_NodeType.TDMS_ChannelNode:
                    return this.CreateChannelProperty(Handle);
                default:
                    return CommonTdms.E_TDMSError.Invalid_NodeType;
            }
        }

        /// <summary>
        /// `is` matches only the exact boxed type, so a boxed UInt32 5 passes every check and
        /// reaches the ToString fallback, where it is written as the string "5".
        /// </summary>
        private CommonTdms.E_TDMSError CreateChannelProperty(IntPtr Handle)
        {
            if (this.Value is byte)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (byte)this.Value);
            if (this.Value is Double)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (double)this.Value);
            if (this.Value is Single)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (float)this.Value);
            if (this.Value is Int16)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (short)this.Value);
            if (this.Value is Int32)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (int)this.Value);
            // The Int64 is converted to float before the call, so it uses the float overload.
            if (this.Value is Int64)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (float)((Int64)this.Value));
            if (this.Value is String)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, (String)this.Value);
            // Any other type is written as its ToString text, for example a boolean true becomes
            // "True". A null Value fails every `is` check and throws NullReferenceException here.
            return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelProperty(Handle, this.Name, this.Value.ToString());

        }
        /// <summary>
        /// Uses the same type order and fallback as CreateChannelProperty, but targets a channel
        /// group handle.
        /// </summary>
        private CommonTdms.E_TDMSError CreateChannelGroupProperty(IntPtr Handle)
        {
            if (this.Value is byte)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (byte)this.Value);
            if (this.Value is Double)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (double)this.Value);
            if (this.Value is Single)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (float)this.Value);
            if (this.Value is Int16)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (short)this.Value);
            if (this.Value is Int32)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (int)this.Value);
            if (this.Value is Int64)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (float)((Int64)this.Value));
            if (this.Value is String)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, (String)this.Value);
            return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateChannelGroupProperty(Handle, this.Name, this.Value.ToString());

        }
        /// <summary>
        /// Uses the same type order and fallback as CreateChannelProperty, but targets a file
        /// handle.
        /// </summary>
        private CommonTdms.E_TDMSError CreateFileProperty(IntPtr Handle)
        {
            if (this.Value is byte)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (byte)this.Value);
            if (this.Value is Double)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (double)this.Value);
            if (this.Value is Single)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (float)this.Value);
            if (this.Value is Int16)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (short)this.Value);
            if (this.Value is Int32)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (int)this.Value);
            if (this.Value is Int64)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (float)((Int64)this.Value));
            if (this.Value is String)
                return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, (String)this.Value);
            return (CommonTdms.E_TDMSError)CommonTdms.DDC_CreateFileProperty(Handle, this.Name, this.Value.ToString());

        }
    }
}
