using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities.Units;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// Class implements an adaptor of the TwinCAT.TypeSystem.ISymbol interface for usage in the TargetBrowser framework. This class wraps a concrete 
	/// TwinCAT.TypeSystem.ISymbol instance and forwards the calls to the interface of the TargetBrowser implementation.
	/// </summary>
	public class AdsSymbolAdaptor : ISymbol
	{
		/// <summary>
		/// The wrapped TwinCAT.TypeSystem.ISymbol instance.
		/// </summary>
        protected TypeSystem.ISymbol _symbol;

		/// <summary>
		/// Instance of UnitConfiguration (if applicable).
		/// </summary>
		protected UnitConfiguration _unit;

		/// <summary>
		/// The list of sub-symbols wrapped as AdsSymbolAdaptors (if applicable).
		/// </summary>
		protected ReadOnlyCollection<ISymbol> _subSymbols;

        /// <summary>
        /// The list of attributes.
        /// </summary>
        protected List<IProperty> _props = new List<IProperty>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="symbol">Instance of TwinCAT.TypeSystem.ISymbol.</param>
        public AdsSymbolAdaptor(TypeSystem.ISymbol symbol)
        {
            // All members forward to the wrapped symbol, so null is rejected up front.
            if (symbol == null)
                throw new System.ArgumentNullException("symbol");
            _symbol = symbol;
            // Attributes are copied eagerly here, unlike the lazy lists in the other adaptors.
            if (_symbol.Attributes != null)
            {
                foreach (var attrb in _symbol.Attributes)
                    _props.Add(new Property(attrb.Name, attrb.Value));
            }
        }

		#region ISymbol members
		/// <summary>
		/// Returns the wrapped TwinCAT.TypeSystem.ISymbol instance.
		/// </summary>
		public TypeSystem.ISymbol Wrapped
		{
			get { return _symbol; }
		}

		/// <summary>
		/// Returns an UnitConfiguration instance.
		/// </summary>
		public TargetBrowser.Utilities.Units.UnitConfiguration Unit
		{
			get 
			{
				if (_unit == null)
				{
					// Computed once on first access and cached; FromSymbol receives this adaptor,
					// not the wrapped symbol.
					_unit = UnitConfiguration.FromSymbol(this);
				}
				return _unit; 
			}
		}

		/// <summary>
		/// Get the DataTypeCategory of the symbol.
		/// </summary>
		public virtual TwinCAT.TargetBrowser.Definition.DataTypeCategory Category
		{
			get 
			{
				// A resolved data type always wins; the name-based checks below only run when the
				// symbol has no data type.
				if (this.DataType != null)
					return this.DataType.Category;
				// Unknown and None are treated as "no information" so the fallbacks get a chance.
				if (_symbol.Category != TwinCAT.TypeSystem.DataTypeCategory.Unknown && _symbol.Category != TwinCAT.TypeSystem.DataTypeCategory.None)
					return (TargetBrowser.Definition.DataTypeCategory)_symbol.Category;
				// Order matters: prefixes are tested on the raw type name, and "WSTRING" never
				// starts with "STRING", so both checks are needed. The comparison is
				// culture-sensitive and case-sensitive.
				if (this.TypeName.IndexOf("ARRAY") == 0)
					return DataTypeCategory.Array;
				if (this.TypeName.IndexOf("REFERENCE TO") == 0)
					return DataTypeCategory.Reference;
				if (this.TypeName.IndexOf("POINTER TO") == 0)
					return DataTypeCategory.Pointer;
				if (this.TypeName.IndexOf("STRING") == 0)
					return DataTypeCategory.String;
				if (this.TypeName.IndexOf("WSTRING") == 0)
					return DataTypeCategory.StringW;
				// Reading SubSymbols here builds and caches the sub-symbol adaptors as a side
				// effect.
				if (this.SubSymbols.Count > 0)
					return DataTypeCategory.Struct;
				// Name tests are case-insensitive through ToUpper; a name matching none of them
				// yields None.
				if (this.IsSignedIntegerName(this.TypeName))
					return DataTypeCategory.Primitive;
				if (this.IsUnsignedIntegerName(this.TypeName))
					return DataTypeCategory.Primitive;
				if (this.IsFloatingPointName(this.TypeName))
					return DataTypeCategory.Primitive;
				return DataTypeCategory.None;
			}
		}

		/// <summary>
		/// Return the parent instance of type ISymbol as an AdsSymbolAdaptor instance.
		/// </summary>
		public virtual ISymbol Parent
		{
			get 
			{ 
				// A new adaptor is created each time; a symbol without parent has none.
				return _symbol.Parent == null ? null : new AdsSymbolAdaptor(_symbol.Parent); 
			}
		}

		/// <summary>
		/// Get a collection of ISymbol instances (if type is struct).
		/// </summary>
		public virtual ReadOnlyCollection<ISymbol> SubSymbols
		{
			get 
			{
				if (_subSymbols == null)
				{
					List<ISymbol> subSyms = new List<ISymbol>();
					if (_symbol.SubSymbols != null)
					{
						foreach (var sym in _symbol.SubSymbols)
							subSyms.Add(new AdsSymbolAdaptor(sym));
					}
					_subSymbols = subSyms.AsReadOnly();
				}
				return _subSymbols; 
			}
		}

		/// <summary>
		/// Returns whether the symbol is a container type or not.
		/// </summary>
		public virtual bool IsContainerType
		{
			get { return _symbol.IsContainerType; }
		}

		/// <summary>
		/// Returns whether the symbol is a primitive type or not.
		/// </summary>
		public virtual bool IsPrimitiveType
		{
			get { return _symbol.IsPrimitiveType; }
		}

		/// <summary>
		/// Returns whether the symbol is persistent or not.
		/// </summary>
		public virtual bool IsPersistent
		{
			get { return _symbol.IsPersistent; }
		}

		/// <summary>
		/// Returns whether the symbol is read-only or not.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get { return _symbol.IsReadOnly; }
		}

		/// <summary>
		/// Returns whether the symbol is recursive or not.
		/// </summary>
		public virtual bool IsRecursive
		{
			get { return _symbol.IsRecursive; }
		}

		/// <summary>
		/// Returns the data type of the symbol.
		/// </summary>
		public virtual IDataType DataType
		{
			get 
			{
				if (_symbol.DataType == null)
					return null;
				return new AdsDataTypeAdaptor(_symbol.DataType);
			}
		}

		/// <summary>
		/// Get the type name of the symbol.
		/// </summary>
		public virtual string TypeName
		{
			get { return _symbol.TypeName; }
		}

		/// <summary>
		/// Get the instance name of the symbol.
		/// </summary>
		public virtual string InstanceName
		{
			get { return _symbol.InstanceName; }
		}

		/// <summary>
		/// Get the instance path of the symbol.
		/// </summary>
		public virtual string InstancePath
		{
			get { return _symbol.InstancePath; }
		}

		/// <summary>
		/// Returns whether the symbol is a reference type or not.
		/// </summary>
		public virtual bool IsReference
		{
			get { return _symbol.IsReference; }
		}

		/// <summary>
		/// Returns whether the symbol is a pointer type or not.
		/// </summary>
		public virtual bool IsPointer
		{
			get { return _symbol.IsPointer; }
		}

		/// <summary>
		/// Get the comment of the symbol.
		/// </summary>
		public virtual string Comment
		{
			get { return _symbol.Comment; }
		}

		/// <summary>
		/// Returns the byte size of the symbol.
		/// </summary>
		public virtual int Size
		{
			get { return _symbol.Size; }
		}

		/// <summary>
		/// Returns whether the symbol is a bit type or not.
		/// </summary>
		public virtual bool IsBitType
		{
			get { return _symbol.IsBitType; }
		}

		/// <summary>
		/// Returns the bit size of the symbol.
		/// </summary>
		public virtual int BitSize
		{
			get { return _symbol.BitSize; }
		}

		/// <summary>
		/// Returns the byte size of the symbol.
		/// </summary>
		public virtual int ByteSize
		{
			get { return _symbol.ByteSize; }
		}

		/// <summary>
		/// Returns whether the symbol is byte aligned or not.
		/// </summary>
		public virtual bool IsByteAligned
		{
			get { return _symbol.IsByteAligned; }
		}

        /// <summary>
        /// Returns a read-only collection of IProperty instances.
        /// </summary>
        public virtual ReadOnlyCollection<IProperty> Properties
        {
            // A new read-only wrapper is returned each call, but it views the same underlying
            // list.
            get { return _props.AsReadOnly(); }
        }
		#endregion

		#region helper methods
		/// <summary>
		/// Helper method returns whether the given type name is a floating point type name.
		/// Examples: LREAL, REAL, FLOAT.
		/// </summary>
		/// <param name="typeName">Type name of the symbol.</param>
		/// <returns>True or false.</returns>
		protected bool IsFloatingPointName(string typeName)
		{
			// ToUpper uses the current culture; a null type name throws here.
			switch (typeName.ToUpper())
			{
				case "FLOAT" :
					return true;
				case "DOUBLE" :
					return true;
				case "REAL" :
					return true;
				case "LREAL" :
					return true;
				default: 
					return false;
			}
		}

		/// <summary>
		/// Helper method returns whether the given type name is a signed integer type name.
		/// Examples: INT, SINT, DINT, LINT, INT8, INT16, INT32, INT64.
		/// </summary>
		/// <param name="typeName">Type name of the symbol.</param>
		/// <returns>True or false.</returns>
		protected bool IsSignedIntegerName(string typeName)
		{
			switch (typeName.ToUpper())
			{
				case "SINT" :
					return true;
				case "INT" :
					return true;
				case "DINT" :
					return true;
				case "LINT" :
					return true;
				case "INT8" :
					return true;
				case "INT16" :
					return true;
				case "INT32" :
					return true;
				case "INT64" :
					return true;
				default : 
					return false;
			}
		}

		/// <summary>
		/// Helper method returns whether the given type name is an unsigned integer type name.
		/// Examples: UINT, UINT8, UINT16, UINT32, UINT64, BYTE, WORD, DWORD, LWORD.
		/// </summary>
		/// <param name="typeName">Type name of the symbol.</param>
		/// <returns>True or false.</returns>
		protected bool IsUnsignedIntegerName(string typeName)
		{
			switch (typeName.ToUpper())
			{
				case "USINT" :
					return true;
				case "UINT" :
					return true;
				case "UDINT" :
					return true;
				case "ULINT" :
					return true;
				case "UINT8" :
					return true;
				case "UINT16" :
					return true;
				case "UINT32" :
					return true;
				case "UINT64" :
					return true;
				case "WORD" :
					return true;
				case "DWORD" :
					return true;
				case "LWORD" :
					return true;
				case "BYTE" :
					return true;
				default :
					return false;
			}
		}
		#endregion

	}
}
