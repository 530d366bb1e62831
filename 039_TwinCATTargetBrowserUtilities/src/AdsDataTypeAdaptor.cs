using TwinCAT.TargetBrowser.Definition;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// Class implements an adaptor of the TwinCAT.TypeSystem.IDataType interface for usage in the TargetBrowser framework. This class wraps a concrete 
	/// TwinCAT.TypeSystem.IDataType instance and forwards the calls to the interface of the TargetBrowser implementation.
	/// </summary>
	public class AdsDataTypeAdaptor : IDataType
	{
        /// <summary>
        /// The wrapped data type.
        /// </summary>
        protected TypeSystem.IDataType _type;

		/// <summary>
		/// The base type of the wrapped data type (if applicable).
		/// </summary>
		protected TypeSystem.IDataType _baseType;

		/// <summary>
		/// Collection of IProperty instances created by the adaptor.
		/// </summary>
		protected ReadOnlyCollection<IProperty> _props;

		/// <summary>
		/// Collection of IEnumInfo instances created by the adaptor. Only applicable if the wrapped type is an enum.
		/// </summary>
		protected ReadOnlyCollection<IEnumInfo> _enumInfos;

		/// <summary>
		/// Collection of IArrayInfo instances created by the adaptor. Only applicable if the wrapped type is an array.
		/// </summary>
		protected ReadOnlyCollection<IArrayInfo> _arrayInfos;

		/// <summary>
		/// Collection of IMethodInfo instances created by the adaptor. Only applicable if the wrapped type is of type IRpcCallable.
		/// </summary>
		protected ReadOnlyCollection<IMethodInfo> _methodInfos;

		/// <summary>
		/// Collection of ISubItemInfo instances created by the adaptor. Only applicable if the wrapped type is a struct.
		/// </summary>
		protected ReadOnlyCollection<ISubItemInfo> _subItemInfos;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">The wrapped type instance.</param>
        public AdsDataTypeAdaptor(TypeSystem.IDataType type)
        {
            // Every property dereferences the wrapped type, so null is rejected here rather than
            // on first use.
            if (type == null)
                throw new System.ArgumentNullException("type");
            _type = type;
            // The checks are not exclusive; if the type implements several of these interfaces,
            // the last matching check wins the base type.
            if (type is TypeSystem.IArrayType)
                _baseType = (type as TypeSystem.IArrayType).ElementType;
            if (type is TypeSystem.IEnumType)
                _baseType = (type as TypeSystem.IEnumType).BaseType;
            if (type is TypeSystem.IStructType)
                _baseType = (type as TypeSystem.IStructType).BaseType;
            if (type is TypeSystem.IAliasType)
                _baseType = (type as TypeSystem.IAliasType).BaseType;
            if (type is TypeSystem.IPointerType)
                _baseType = (type as TypeSystem.IPointerType).ReferencedType;
            if (type is TypeSystem.IReferenceType)
                _baseType = (type as TypeSystem.IReferenceType).ReferencedType;
        }

		/// <summary>
		/// Returns the wrapped type.
		/// </summary>
		public TypeSystem.IDataType AdsType
		{
			get { return _type; }
		}

		/// <summary>
		/// Return the wrapped base type.
		/// </summary>
		public TypeSystem.IDataType AdsBaseType
		{
			get { return _baseType; }
		}

        /// <summary>
        /// Override of GetHashCode().
        /// </summary>
        /// <returns>Hashcode.</returns>
        public override int GetHashCode()
        {
            // Hash code follows the wrapped type, so two adaptors around the same type hash alike
            // even though Equals is not overridden.
            return _type.GetHashCode();
        }

        #region IDataType members
        /// <summary>
        /// Unique datatype id.
        /// </summary>
        public virtual int Id
        {
            get { return _type.Id; }
        }

		/// <summary>
		/// The DataTypeCategory of the data type.
		/// </summary>
		public virtual DataTypeCategory Category
		{
			get
			{
				// Strings whose encoding is Unicode are reported as StringW, since the wrapped
				// category does not separate them from single-byte strings.
				if (_type is TwinCAT.TypeSystem.IStringType)
				{
					var tmp = _type as TwinCAT.TypeSystem.IStringType;
					if (tmp.Encoding == System.Text.Encoding.Unicode)
						return DataTypeCategory.StringW;
				}
				// The cast relies on both DataTypeCategory enums sharing numeric values.
				return (DataTypeCategory)_type.Category;
			}
		}

		/// <summary>
		/// The PrimitiveTypeFlags of the data type.
		/// </summary>
		public virtual PrimitiveTypeFlags Flags
		{
			get
			{
				// Non-primitive types report no flags instead of failing the cast.
				if (!(_type is TypeSystem.IPrimitiveType))
					return PrimitiveTypeFlags.None;
				return (PrimitiveTypeFlags)(_type as TypeSystem.IPrimitiveType).PrimitiveFlags;
			}
		}

        /// <summary>
        /// Name of the data type.
        /// </summary>
        public virtual string Name
        {
            get { return _type.Name; }
        }
        /// <summary>
        /// Namespace of the data type.
        /// </summary>
        public virtual string Namespace
        {
            get { return _type.Namespace; }
        }
        /// <summary>
        /// Fully qualified name of the data type.
        /// </summary>
        public virtual string FullName
        {
            get { return _type.FullName; }
        }
        /// <summary>
        /// Comment of the data type.
        /// </summary>
        public virtual string Comment
        {
            get { return _type.Comment; }
        }
        /// <summary>
        /// Size of the data type in byte.
        /// </summary>
        public virtual int Size
        {
            get { return _type.Size; }
        }
        /// <summary>
        /// Size of the data type in bit.
        /// </summary>
        public virtual int BitSize
        {
            get { return _type.BitSize; }
        }
        /// <summary>
        /// Size of the type in byte.
        /// </summary>
        public virtual int ByteSize
        {
            get { return _type.ByteSize; }
        }

		/// <summary>
		/// Name of the base type (if applicable).
		/// </summary>
		public virtual string BaseTypeName
		{
			get 
			{ 
				// An empty string, not null, is returned when there is no base type, so text
				// bindings show nothing.
				if (_baseType == null)
					return "";
				return _baseType.Name; 
			}
		}

		/// <summary>
		/// Returns the base type as IDataType instance (if applicable).
		/// </summary>
		public virtual IDataType BaseType
		{
			get 
			{
				if (_baseType == null)
					return null;
				// A fresh adaptor is created on each read; results are not cached.
				return new AdsDataTypeAdaptor(_baseType); 
			}
		}

		/// <summary>
		/// Returns the list of IMethodInfo instances (if type is IRpcCallable).
		/// </summary>
		public virtual ReadOnlyCollection<IMethodInfo> MethodInfos
		{
			get 
			{
				// Built once and cached; types that are not RPC-callable get an empty list, never
				// null.
				if (_methodInfos == null)
				{
					List<IMethodInfo> methods = new List<IMethodInfo>();
					if (_type is TypeSystem.IRpcCallableType)
					{
						var tmp = _type as TypeSystem.IRpcCallableType;
						if (tmp.RpcMethods != null)
						{
							foreach (var item in tmp.RpcMethods)
								methods.Add(new AdsMethodAdapter(item));
						}
					}						
					_methodInfos = methods.AsReadOnly();
				}
				return _methodInfos; 
			}
		}

		/// <summary>
		/// Returns the list of ISubItemInfo instances (if type is struct).
		/// </summary>
		public virtual ReadOnlyCollection<ISubItemInfo> SubItemInfos
		{
			get
			{
				// Only struct types yield sub-items; all others get an empty cached list.
				if (_subItemInfos == null)
				{
					List<ISubItemInfo> subItems = new List<ISubItemInfo>();
					if (_type is TypeSystem.IStructType)
					{
						var tmp = _type as TypeSystem.IStructType;
						if (tmp.Members != null)
						{
							foreach (var mem in tmp.Members)
								subItems.Add(new AdsMemberAdaptor(mem));
						}
					}
					_subItemInfos = subItems.AsReadOnly();
				}
				return _subItemInfos; 
			}
		}

		/// <summary>
		/// Returns the list of IEnumInfo instances (if type is an enum).
		/// </summary>
		public virtual ReadOnlyCollection<IEnumInfo> EnumInfos
		{
			get 
			{
				if (_enumInfos == null)
				{
					List<IEnumInfo> enums = new List<IEnumInfo>();
					if (_type is TypeSystem.IEnumType)
					{
						var tmp = _type as TypeSystem.IEnumType;
						// Values and names are paired by index, so both arrays are assumed to have
						// the same length and order; a shorter names array would throw.
						var vals = tmp.GetValues();
						var names = tmp.GetNames();
						for (int i = 0; i < vals.Length; i++)
						{
							enums.Add(new EnumInfo(vals[i], names[i]));
						}
					}
					_enumInfos = enums.AsReadOnly();
				}
				return _enumInfos;
			}
		}

		/// <summary>
		/// Returns the list of IArrayInfo instances (if type is an array).
		/// </summary>
		public virtual ReadOnlyCollection<IArrayInfo> ArrayInfos
		{
			get 
			{
				if (_arrayInfos == null)
				{
					List<IArrayInfo> arrs = new List<IArrayInfo>();
					if (_type is TypeSystem.IArrayType)
					{
						var tmp = _type as TypeSystem.IArrayType;
						if (tmp.Dimensions != null)
						{
							foreach (var dim in tmp.Dimensions)
								arrs.Add(new ArrayInfo((int)dim.ElementCount, (int)dim.LowerBound));
						}
					}
					_arrayInfos = arrs.AsReadOnly();
				}
				
				return _arrayInfos; 
			}
		}

		/// <summary>
		/// Returns the list of IProperty instances (if applicable).
		/// </summary>
		public virtual ReadOnlyCollection<IProperty> Properties
		{
			get
			{
				if (_props == null)
				{
					List<IProperty> props = new List<IProperty>();
					// Attributes are copied once on first read; an empty list stands in for
					// missing attributes.
					if (_type.Attributes != null)
					{
						foreach (var item in _type.Attributes)
							props.Add(new Property(item.Name, item.Value));
					}
					_props = props.AsReadOnly();
				}
				return _props;
			}
		}

		/// <summary>
		/// Returns whether the type is primitive or not.
		/// </summary>
		public virtual bool IsPrimitive
		{
			get { return _type.IsPrimitive; }
		}

		/// <summary>
		/// Returns whether the type is a container type or not.
		/// </summary>
		public virtual bool IsContainer
		{
			get { return _type.IsContainer; }
		}

		/// <summary>
		/// Returns whether the type is a pointer type or not.
		/// </summary>
		public virtual bool IsPointer
		{
			get { return _type.IsPointer; }
		}

		/// <summary>
		/// Returns whether the type is a reference type or not.
		/// </summary>
		public virtual bool IsReference
		{
			get { return _type.IsReference; }
		}

		/// <summary>
		/// Returns whether the type is a bit type or not.
		/// </summary>
		public virtual bool IsBitType
		{
			get { return _type.IsBitType; }
		}

		/// <summary>
		/// Returns whether the type is byte aligned or not.
		/// </summary>
		public virtual bool IsByteAligned
		{
			get { return _type.IsByteAligned; }
		}
        #endregion
       
    }
}
