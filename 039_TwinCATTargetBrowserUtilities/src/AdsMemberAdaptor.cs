using TwinCAT.TargetBrowser.Definition;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// Class implements an adaptor of the TwinCAT.TypeSystem.IMember interface for usage in the TargetBrowser framework. This class wraps a concrete 
	/// TwinCAT.TypeSystem.IMember instance and forwards the calls to the interface of the TargetBrowser implementation.
	/// </summary>
	public class AdsMemberAdaptor : ISubItemInfo
	{
        #region member fields
        /// <summary>
        /// The wrapped TypeSystem.IMember instance.
        /// </summary>
        protected TypeSystem.IMember _member;

        /// <summary>
        /// The list of attributes as a ReadOnlyCollection.
        /// </summary>
        protected ReadOnlyCollection<IProperty> _props;
        #endregion

        #region constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="member">The wrapped member.</param>
        public AdsMemberAdaptor(TypeSystem.IMember member)
        {
            // The member is stored as given; a null member only fails later, on the first property
            // access.
            _member = member;
        }
        #endregion

        #region ISubItemInfo members
        /// <summary>
        /// Name of the member.
        /// </summary>
        public virtual string Name
        {
            get { return _member.InstanceName; }
        }
        /// <summary>
        /// Comment of the member
        /// </summary>
        public virtual string Comment
        {
            get { return _member.Comment; }
        }
        /// <summary>
        /// Size of the member in Byte.
        /// </summary>
        public virtual int Size
        {
            get { return _member.Size; }
        }
        /// <summary>
        /// Bit size of the member.
        /// </summary>
        public virtual int BitSize
        {
            get { return _member.BitSize; }
        }
        /// <summary>
        /// Byte size of the member.
        /// </summary>
        public virtual int ByteSize
        {
            get { return _member.ByteSize; }
        }
        /// <summary>
        /// Type name of the member's type.
        /// </summary>
        public virtual string TypeName
        {
            get { return _member.TypeName; }
        }
        /// <summary>
        /// Returns the datatype of the member.
        /// </summary>
        public virtual IDataType DataType
        {
            get 
            {
                // A member without a resolved type yields null rather than an adaptor around null,
                // since the adaptor constructor throws on null.
                if (_member.DataType == null)
                    return null;
                // A new adaptor is built on every read, so callers must not rely on reference
                // equality between two reads.
                return new AdsDataTypeAdaptor(_member.DataType); 
            }
        }
        /// <summary>
        /// Returns the attributes as a ReadOnlyCollection of IProperty instances.
        /// </summary>
        public virtual ReadOnlyCollection<IProperty> Properties
        {
            get
            {
                // The attribute list is built once on first read and cached; later changes to the
                // wrapped attributes are not reflected.
                if (_props == null)
                {
                    var props = new List<IProperty>();
                    // Missing attributes give an empty collection, never null.
                    if (_member.Attributes != null)
                    {
                        foreach (var attrb in _member.Attributes)
                            props.Add(new Property(attrb.Name, attrb.Value));
                    }
                    _props = props.AsReadOnly();
                }
                return _props;
            }
        }

        /// <summary>
        /// Returns the member offset in bits.
        /// </summary>
        public virtual int Offset
        {
            // Offset is in bits, while ByteOffset and BitOffset below are forwarded separately
            // from the wrapped member.
            get { return _member.Offset; }
        }
        /// <summary>
        /// Returns the member byte offset.
        /// </summary>
        public virtual int ByteOffset
        {
            get { return _member.ByteOffset; }
        }
        /// <summary>
        /// Returns the bit offset.
        /// </summary>
        public virtual int BitOffset
        {
            get { return _member.BitOffset; }
        }

        /// <summary>
        /// Returns whether the member is a pointer type.
        /// </summary>
        public virtual bool IsPointer
        {
            get { return _member.IsPointer; }
        }
        /// <summary>
        /// Returns whether the member is a reference type.
        /// </summary>
        public virtual bool IsReference
        {
            get { return _member.IsReference; }
        }
        #endregion

    }
}
