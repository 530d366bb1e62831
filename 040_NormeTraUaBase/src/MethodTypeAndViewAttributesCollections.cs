/*
 * Six list types hold the attribute records of method, object type, variable type, reference type,
 * data type and view nodes, so they can be serialized as named lists and copied. Each class
 * derives from List<T> and adds the same three things: constructors that forward to the base list,
 * conversions to and from arrays, and a Clone that builds a new list from the results of
 * TypeUtils.Clone on each element. The classes share no state and need no call order. Converting a
 * null array gives an empty list, but converting a null list back gives null.
 */
namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Name sets the element the whole list is serialized under and ItemName the element for each
    /// entry, so renaming either changes the serialized form that readers of this data expect.
    /// </summary>
    [CollectionDataContract(Name="ListOfMethodAttributes", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MethodAttributes")]
    public class MethodAttributesCollection : List<MethodAttributes>, ICloneable
    {
        public MethodAttributesCollection()
        {
        }

        /// <summary>
        /// Capacity only reserves room; Count stays 0 until items are added.
        /// </summary>
        public MethodAttributesCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// The sequence's items are added in enumeration order; a null sequence makes the base
        /// constructor throw ArgumentNullException.
        /// </summary>
        public MethodAttributesCollection(IEnumerable<MethodAttributes> collection) : base(collection)
        {
        }

        /// <summary>
        /// A null array becomes an empty list rather than null, so code that assigns an array can
        /// index or enumerate the result without a null check.
        /// </summary>
        public static implicit operator MethodAttributesCollection(MethodAttributes[] values)
        {
            if (values != null)
            {
                return new MethodAttributesCollection(values);
            }
            return new MethodAttributesCollection();
        }

        /// <summary>
        /// Unlike the conversion above, null stays null here; a null array taken through both
        /// conversions comes back as a zero-length array, not null.
        /// </summary>
        public static explicit operator MethodAttributes[](MethodAttributesCollection values)
        {
            if (values == null)
            {
                return null;
            }
            return values.ToArray();
        }

        /// <summary>
        /// The copy has the same Count and order as this list, and each slot holds whatever
        /// TypeUtils.Clone returned for the element at that index.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count lets the loop add every element without the list regrowing.
            MethodAttributesCollection collection = new MethodAttributesCollection(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                // The cast throws InvalidCastException if TypeUtils.Clone returns an object of
                // another type.
                collection.Add((MethodAttributes)TypeUtils.Clone(base[i]));
            }
            return collection;
        }
    }

    /// <summary>
    /// The serialized names here differ from the method list only in the node kind, so each list
    /// keeps its own element names.
    /// </summary>
    [CollectionDataContract(Name="ListOfObjectTypeAttributes", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ObjectTypeAttributes")]
    public class ObjectTypeAttributesCollection : List<ObjectTypeAttributes>, ICloneable
    {
        public ObjectTypeAttributesCollection()
        {
        }

        public ObjectTypeAttributesCollection(int capacity) : base(capacity)
        {
        }

        public ObjectTypeAttributesCollection(IEnumerable<ObjectTypeAttributes> collection) : base(collection)
        {
        }

        /// <summary>
        /// With a null array the result is an empty list; with three elements the result has Count
        /// 3 in the same order.
        /// </summary>
        public static implicit operator ObjectTypeAttributesCollection(ObjectTypeAttributes[] values)
        {
            if (values != null)
            {
                return new ObjectTypeAttributesCollection(values);
            }
            return new ObjectTypeAttributesCollection();
        }

        /// <summary>
        /// Returns a new array, so later edits to the list do not show in the returned array.
        /// </summary>
        public static explicit operator ObjectTypeAttributes[](ObjectTypeAttributesCollection values)
        {
            if (values == null)
            {
                return null;
            }
            return values.ToArray();
        }

        /// <summary>
        /// Follows the same per-element copy as the method list; the new list is presized to this
        /// list's Count.
        /// </summary>
        public object Clone()
        {
            ObjectTypeAttributesCollection collection = new ObjectTypeAttributesCollection(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                collection.Add((ObjectTypeAttributes)TypeUtils.Clone(base[i]));
            }
            return collection;
        }
    }

    /// <summary>
    /// The list and item element names come from this attribute and must match what readers of the
    /// serialized data use.
    /// </summary>
    [CollectionDataContract(Name="ListOfVariableTypeAttributes", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="VariableTypeAttributes")]
    public class VariableTypeAttributesCollection : List<VariableTypeAttributes>, ICloneable
    {
        public VariableTypeAttributesCollection()
        {
        }

        public VariableTypeAttributesCollection(int capacity) : base(capacity)
        {
        }

        public VariableTypeAttributesCollection(IEnumerable<VariableTypeAttributes> collection) : base(collection)
        {
        }

        /// <summary>
        /// Null input still yields a usable, empty list.
        /// </summary>
        public static implicit operator VariableTypeAttributesCollection(VariableTypeAttributes[] values)
        {
            if (values != null)
            {
                return new VariableTypeAttributesCollection(values);
            }
            return new VariableTypeAttributesCollection();
        }

        /// <summary>
        /// A null list maps to a null array, and an empty list maps to a zero-length array.
        /// </summary>
        public static explicit operator VariableTypeAttributes[](VariableTypeAttributesCollection values)
        {
            if (values == null)
            {
                return null;
            }
            return values.ToArray();
        }

        /// <summary>
        /// An empty list clones to an empty list without calling TypeUtils.Clone.
        /// </summary>
        public object Clone()
        {
            VariableTypeAttributesCollection collection = new VariableTypeAttributesCollection(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                collection.Add((VariableTypeAttributes)TypeUtils.Clone(base[i]));
            }
            return collection;
        }
    }

    /// <summary>
    /// Serialized under its own list and item element names, like the other collections here.
    /// </summary>
    [CollectionDataContract(Name="ListOfReferenceTypeAttributes", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ReferenceTypeAttributes")]
    public class ReferenceTypeAttributesCollection : List<ReferenceTypeAttributes>, ICloneable
    {
        public ReferenceTypeAttributesCollection()
        {
        }

        public ReferenceTypeAttributesCollection(int capacity) : base(capacity)
        {
        }

        public ReferenceTypeAttributesCollection(IEnumerable<ReferenceTypeAttributes> collection) : base(collection)
        {
        }

        /// <summary>
        /// Replaces null with an empty list, matching the other array conversions here.
        /// </summary>
        public static implicit operator ReferenceTypeAttributesCollection(ReferenceTypeAttributes[] values)
        {
            if (values != null)
            {
                return new ReferenceTypeAttributesCollection(values);
            }
            return new ReferenceTypeAttributesCollection();
        }

        public static explicit operator ReferenceTypeAttributes[](ReferenceTypeAttributesCollection values)
        {
            if (values == null)
            {
                return null;
            }
            return values.ToArray();
        }

        /// <summary>
        /// Each element is copied at the index it came from, so the order of the result matches
        /// this list.
        /// </summary>
        public object Clone()
        {
            ReferenceTypeAttributesCollection collection = new ReferenceTypeAttributesCollection(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                collection.Add((ReferenceTypeAttributes)TypeUtils.Clone(base[i]));
            }
            return collection;
        }
    }

    /// <summary>
    /// The attribute fixes the list and item element names the data type attribute records are
    /// serialized under.
    /// </summary>
    [CollectionDataContract(Name="ListOfDataTypeAttributes", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DataTypeAttributes")]
    public class DataTypeAttributesCollection : List<DataTypeAttributes>, ICloneable
    {
        public DataTypeAttributesCollection()
        {
        }

        public DataTypeAttributesCollection(int capacity) : base(capacity)
        {
        }

        public DataTypeAttributesCollection(IEnumerable<DataTypeAttributes> collection) : base(collection)
        {
        }

        /// <summary>
        /// Null gives an empty list; otherwise the array's items are added in order.
        /// </summary>
        public static implicit operator DataTypeAttributesCollection(DataTypeAttributes[] values)
        {
            if (values != null)
            {
                return new DataTypeAttributesCollection(values);
            }
            return new DataTypeAttributesCollection();
        }

        public static explicit operator DataTypeAttributes[](DataTypeAttributesCollection values)
        {
            if (values == null)
            {
                return null;
            }
            return values.ToArray();
        }

        /// <summary>
        /// A result of another type from TypeUtils.Clone fails the cast and stops the copy with an
        /// exception.
        /// </summary>
        public object Clone()
        {
            DataTypeAttributesCollection collection = new DataTypeAttributesCollection(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                collection.Add((DataTypeAttributes)TypeUtils.Clone(base[i]));
            }
            return collection;
        }
    }

    /// <summary>
    /// The view attribute records are serialized under these list and item element names.
    /// </summary>
    [CollectionDataContract(Name="ListOfViewAttributes", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ViewAttributes")]
    public class ViewAttributesCollection : List<ViewAttributes>, ICloneable
    {
        public ViewAttributesCollection()
        {
        }

        public ViewAttributesCollection(int capacity) : base(capacity)
        {
        }

        public ViewAttributesCollection(IEnumerable<ViewAttributes> collection) : base(collection)
        {
        }

        /// <summary>
        /// Null becomes an empty list, as in the other implicit conversions here.
        /// </summary>
        public static implicit operator ViewAttributesCollection(ViewAttributes[] values)
        {
            if (values != null)
            {
                return new ViewAttributesCollection(values);
            }
            return new ViewAttributesCollection();
        }

        /// <summary>
        /// The only conversion that can return null, and it does so just for a null list.
        /// </summary>
        public static explicit operator ViewAttributes[](ViewAttributesCollection values)
        {
            if (values == null)
            {
                return null;
            }
            return values.ToArray();
        }

        /// <summary>
        /// Builds a new list of the same length with one TypeUtils.Clone result per element, in the
        /// original order.
        /// </summary>
        public object Clone()
        {
            ViewAttributesCollection collection = new ViewAttributesCollection(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                collection.Add((ViewAttributes)TypeUtils.Clone(base[i]));
            }
            return collection;
        }
    }
}
