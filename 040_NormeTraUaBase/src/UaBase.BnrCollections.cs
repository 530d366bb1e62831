/*
 * Defines six list types, one per element type, which the data contract serializer reads and
 * writes as named XML lists in a shared types namespace. Each derives from List<T>, so every list
 * operation comes from the base class. Each adds constructors, conversions to and from plain
 * arrays, and an element-by-element Clone. The array conversions are not symmetric: a null array
 * becomes an empty collection, but a null collection becomes a null array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace NormeTra.UaBase
{
	#region CloseSessionResponseCollection Class
	/// <summary>
	/// The serializer writes this type as a ListOfCloseSessionResponse element with one
	/// CloseSessionResponse child per entry. Each class below follows the same Name and ItemName
	/// pattern. Changing either value changes the XML that is written and the XML that is expected
	/// on read.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSessionResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CloseSessionResponse")]
	public class CloseSessionResponseCollection : List<NormeTra.UaBase.CloseSessionResponse>, ICloneable
	{
		#region Constructors
		public CloseSessionResponseCollection() {}
		
		/// <summary>
		/// Capacity only preallocates storage, so Count stays 0. A negative value makes
		/// List&lt;T&gt; throw ArgumentOutOfRangeException.
		/// </summary>
		public CloseSessionResponseCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Copies the sequence's items in enumeration order. A null sequence makes List&lt;T&gt;
		/// throw ArgumentNullException.
		/// </summary>
		public CloseSessionResponseCollection(IEnumerable<NormeTra.UaBase.CloseSessionResponse> collection) : base(collection) {}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Assigning an array never yields a null list. A 3-element array gives Count 3, and null
		/// gives Count 0.
		/// </summary>
		public static implicit operator CloseSessionResponseCollection(NormeTra.UaBase.CloseSessionResponse[] values)
		{
			if (values != null)
			{
				return new CloseSessionResponseCollection(values);
			}
			
			return new CloseSessionResponseCollection();
		}

		/// <summary>
		/// Unlike the implicit direction, a null collection maps to null rather than to an empty
		/// array. So a null array converted to a collection and back comes out as an empty array,
		/// not null.
		/// </summary>
		public static explicit operator NormeTra.UaBase.CloseSessionResponse[](CloseSessionResponseCollection values)
		{
			if (values != null)
			{
				// ToArray fills a fresh array, so replacing one of its slots later leaves the
				// collection unchanged.
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		public object Clone()
		{
			// Presizing the clone to the current Count means the Add calls in the loop never have
			// to grow its storage.
			CloseSessionResponseCollection clone = new CloseSessionResponseCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each element passes through TypeUtils.Clone and is cast back to the element
				// type. The result is a new list that does not share this list's slots. How deep
				// the copy goes is decided by TypeUtils.Clone.
				clone.Add((NormeTra.UaBase.CloseSessionResponse)TypeUtils.Clone(this[ii]));
			}
			
			// Clone returns object, so callers must cast the result back to
			// CloseSessionResponseCollection.
			return clone;
		}
		#endregion
	}
	#endregion

	#region CancelRequestCollection Class
	/// <summary>
	/// Serialized as ListOfCancelRequest with CancelRequest items. Apart from the element type, its
	/// members behave like those of CloseSessionResponseCollection.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCancelRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CancelRequest")]
	public class CancelRequestCollection : List<NormeTra.UaBase.CancelRequest>, ICloneable
	{
		#region Constructors
		public CancelRequestCollection() {}
		
		public CancelRequestCollection(int capacity) : base(capacity) {}
		
		public CancelRequestCollection(IEnumerable<NormeTra.UaBase.CancelRequest> collection) : base(collection) {}
		#endregion
		
		#region Public Methods
		public static implicit operator CancelRequestCollection(NormeTra.UaBase.CancelRequest[] values)
		{
			if (values != null)
			{
				return new CancelRequestCollection(values);
			}
			
			// A null input falls through to here, so the caller still receives a usable empty
			// collection.
			return new CancelRequestCollection();
		}

		public static explicit operator NormeTra.UaBase.CancelRequest[](CancelRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		public object Clone()
		{
			CancelRequestCollection clone = new CancelRequestCollection(this.Count);
			
			// The loop reads Count and each index without any locking, so no other thread may
			// change the list while Clone runs.
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.CancelRequest)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion

	#region CancelResponseCollection Class
	/// <summary>
	/// Serialized as ListOfCancelResponse with CancelResponse items, using the same conversion and
	/// clone rules as above.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCancelResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CancelResponse")]
	public class CancelResponseCollection : List<NormeTra.UaBase.CancelResponse>, ICloneable
	{
		#region Constructors
		public CancelResponseCollection() {}
		
		public CancelResponseCollection(int capacity) : base(capacity) {}
		
		public CancelResponseCollection(IEnumerable<NormeTra.UaBase.CancelResponse> collection) : base(collection) {}
		#endregion
		
		#region Public Methods
		public static implicit operator CancelResponseCollection(NormeTra.UaBase.CancelResponse[] values)
		{
			if (values != null)
			{
				return new CancelResponseCollection(values);
			}
			
			return new CancelResponseCollection();
		}

		public static explicit operator NormeTra.UaBase.CancelResponse[](CancelResponseCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			// Callers using the explicit cast must therefore handle a null result when the
			// collection itself was null.
			return null;
		}
		#endregion
		
		#region ICloneable Members
		public object Clone()
		{
			CancelResponseCollection clone = new CancelResponseCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.CancelResponse)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion

	#region NodeAttributesCollection Class
	/// <summary>
	/// Serialized as ListOfNodeAttributes. Converting a NodeAttributes array to this type is
	/// implicit, so passing an array where this collection is expected compiles without a cast.
	/// </summary>
	[CollectionDataContract(Name = "ListOfNodeAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NodeAttributes")]
	public class NodeAttributesCollection : List<NormeTra.UaBase.NodeAttributes>, ICloneable
	{
		#region Constructors
		public NodeAttributesCollection() {}
		
		public NodeAttributesCollection(int capacity) : base(capacity) {}
		
		public NodeAttributesCollection(IEnumerable<NormeTra.UaBase.NodeAttributes> collection) : base(collection) {}
		#endregion
		
		#region Public Methods
		public static implicit operator NodeAttributesCollection(NormeTra.UaBase.NodeAttributes[] values)
		{
			if (values != null)
			{
				return new NodeAttributesCollection(values);
			}
			
			return new NodeAttributesCollection();
		}

		public static explicit operator NormeTra.UaBase.NodeAttributes[](NodeAttributesCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		public object Clone()
		{
			NodeAttributesCollection clone = new NodeAttributesCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// An empty list skips the loop and returns an empty clone with capacity 0.
				clone.Add((NormeTra.UaBase.NodeAttributes)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion

	#region ObjectAttributesCollection Class
	/// <summary>
	/// Serialized as ListOfObjectAttributes with ObjectAttributes items, following the same pattern
	/// as the classes above.
	/// </summary>
	[CollectionDataContract(Name = "ListOfObjectAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ObjectAttributes")]
	public class ObjectAttributesCollection : List<NormeTra.UaBase.ObjectAttributes>, ICloneable
	{
		#region Constructors
		public ObjectAttributesCollection() {}
		
		public ObjectAttributesCollection(int capacity) : base(capacity) {}
		
		public ObjectAttributesCollection(IEnumerable<NormeTra.UaBase.ObjectAttributes> collection) : base(collection) {}
		#endregion
		
		#region Public Methods
		public static implicit operator ObjectAttributesCollection(NormeTra.UaBase.ObjectAttributes[] values)
		{
			if (values != null)
			{
				return new ObjectAttributesCollection(values);
			}
			
			return new ObjectAttributesCollection();
		}

		public static explicit operator NormeTra.UaBase.ObjectAttributes[](ObjectAttributesCollection values)
		{
			if (values != null)
			{
				// The returned array has exactly Count elements, since ToArray copies only the
				// used part of the list's storage.
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		public object Clone()
		{
			ObjectAttributesCollection clone = new ObjectAttributesCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.ObjectAttributes)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion

	#region VariableAttributesCollection Class
	/// <summary>
	/// Serialized as ListOfVariableAttributes with VariableAttributes items. Its constructors,
	/// conversions and Clone match the other five classes.
	/// </summary>
	[CollectionDataContract(Name = "ListOfVariableAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="VariableAttributes")]
	public class VariableAttributesCollection : List<NormeTra.UaBase.VariableAttributes>, ICloneable
	{
		#region Constructors
		public VariableAttributesCollection() {}
		
		public VariableAttributesCollection(int capacity) : base(capacity) {}
		
		public VariableAttributesCollection(IEnumerable<NormeTra.UaBase.VariableAttributes> collection) : base(collection) {}
		#endregion
		
		#region Public Methods
		public static implicit operator VariableAttributesCollection(NormeTra.UaBase.VariableAttributes[] values)
		{
			if (values != null)
			{
				return new VariableAttributesCollection(values);
			}
			
			return new VariableAttributesCollection();
		}

		public static explicit operator NormeTra.UaBase.VariableAttributes[](VariableAttributesCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		public object Clone()
		{
			VariableAttributesCollection clone = new VariableAttributesCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// The clone keeps the source order, because elements are added in index order from
				// 0 to Count minus 1.
				clone.Add((NormeTra.UaBase.VariableAttributes)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
