namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of ModelChangeStructureDataType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfModelChangeStructureDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ModelChangeStructureDataType")]
    public class ModelChangeStructureDataTypeCollection : System.Collections.Generic.List<ModelChangeStructureDataType>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ModelChangeStructureDataTypeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public ModelChangeStructureDataTypeCollection(int capacity)
        :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ModelChangeStructureDataTypeCollection(System.Collections.Generic.IEnumerable<ModelChangeStructureDataType> collection)
        :
            base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ModelChangeStructureDataTypeCollection(ModelChangeStructureDataType[] values)
        {
            // A null array becomes an empty collection rather than null, so callers can enumerate
            // the result at once.
            if (values != null)
            {
                // The new collection copies the array's references, so later writes to the array's
                // slots do not show up here, but the elements themselves are shared.
                return new ModelChangeStructureDataTypeCollection(values);
            }

            // The empty result means a round trip back to an array yields a zero-length array, not
            // the null passed in.
            return new ModelChangeStructureDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ModelChangeStructureDataType[](ModelChangeStructureDataTypeCollection values)
        {
            // Unlike the implicit conversion from an array, this one keeps null as null, so the
            // two conversions are not symmetric for null input.
            if (values != null)
            {
                // ToArray makes a new array of the same references; the elements are not copied.
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count, so the list is not regrown while the copies are added.
            var clone = new ModelChangeStructureDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone rather than being added by reference,
                // so a change to an item in the copy does not reach the item in this list. The
                // cast relies on Clone returning the same element type.
                clone.Add((ModelChangeStructureDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            // The copy has the same order and count as this list; an empty list yields an empty
            // copy, not null.
            return clone;
        }
    }

    /// <summary>
    /// A collection of SemanticChangeStructureDataType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfSemanticChangeStructureDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SemanticChangeStructureDataType")]
    public class SemanticChangeStructureDataTypeCollection : System.Collections.Generic.List<SemanticChangeStructureDataType>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SemanticChangeStructureDataTypeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public SemanticChangeStructureDataTypeCollection(int capacity)
        :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public SemanticChangeStructureDataTypeCollection(System.Collections.Generic.IEnumerable<SemanticChangeStructureDataType> collection)
        :
            base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator SemanticChangeStructureDataTypeCollection(SemanticChangeStructureDataType[] values)
        {
            // A null array gives an empty collection, never null.
            if (values != null)
            {
                return new SemanticChangeStructureDataTypeCollection(values);
            }

            // An array converted back from this result has zero length, not null.
            return new SemanticChangeStructureDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator SemanticChangeStructureDataType[](SemanticChangeStructureDataTypeCollection values)
        {
            // Null maps to null here, while the conversion from an array turns null into an empty
            // collection.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity matches Count, so adding the copies never grows the buffer.
            var clone = new SemanticChangeStructureDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone, so the copy shares no element
                // with this list.
                clone.Add((SemanticChangeStructureDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            // Order and count match the source; an empty list gives an empty copy.
            return clone;
        }
    }

    /// <summary>
    /// A collection of Range objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfRange", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "Range")]
    public class RangeCollection : System.Collections.Generic.List<Range>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public RangeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public RangeCollection(int capacity)
        :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public RangeCollection(System.Collections.Generic.IEnumerable<Range> collection)
        :
            base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RangeCollection(Range[] values)
        {
            // A null array becomes an empty collection.
            if (values != null)
            {
                return new RangeCollection(values);
            }

            return new RangeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator Range[](RangeCollection values)
        {
            // Null stays null in this direction, unlike the conversion from an array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity matches Count, so adding the copies never grows the buffer.
            var clone = new RangeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each Range is copied through TypeUtils.Clone, so edits to the copy leave this
                // list's items unchanged.
                clone.Add((Range)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }

    /// <summary>
    /// A collection of EUInformation objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfEUInformation", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EUInformation")]
    public class EUInformationCollection : System.Collections.Generic.List<EUInformation>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public EUInformationCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public EUInformationCollection(int capacity)
        :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public EUInformationCollection(System.Collections.Generic.IEnumerable<EUInformation> collection)
        :
            base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EUInformationCollection(EUInformation[] values)
        {
            // A null array becomes an empty collection.
            if (values != null)
            {
                return new EUInformationCollection(values);
            }

            return new EUInformationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator EUInformation[](EUInformationCollection values)
        {
            // Null stays null in this direction, unlike the conversion from an array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity matches Count, so adding the copies never grows the buffer.
            var clone = new EUInformationCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone, so the copy shares no
                // EUInformation instance with this list.
                clone.Add((EUInformation)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }

    /// <summary>
    /// A collection of ComplexNumberType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfComplexNumberType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ComplexNumberType")]
    public class ComplexNumberTypeCollection : System.Collections.Generic.List<ComplexNumberType>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ComplexNumberTypeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public ComplexNumberTypeCollection(int capacity)
        :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ComplexNumberTypeCollection(System.Collections.Generic.IEnumerable<ComplexNumberType> collection)
        :
            base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ComplexNumberTypeCollection(ComplexNumberType[] values)
        {
            // A null array becomes an empty collection.
            if (values != null)
            {
                return new ComplexNumberTypeCollection(values);
            }

            return new ComplexNumberTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ComplexNumberType[](ComplexNumberTypeCollection values)
        {
            // Null stays null in this direction, unlike the conversion from an array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity matches Count, so adding the copies never grows the buffer.
            var clone = new ComplexNumberTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, so the copy holds
                // its own instances.
                clone.Add((ComplexNumberType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }

    /// <summary>
    /// A collection of DoubleComplexNumberType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfDoubleComplexNumberType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DoubleComplexNumberType")]
    public class DoubleComplexNumberTypeCollection : System.Collections.Generic.List<DoubleComplexNumberType>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DoubleComplexNumberTypeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public DoubleComplexNumberTypeCollection(int capacity)
        :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public DoubleComplexNumberTypeCollection(System.Collections.Generic.IEnumerable<DoubleComplexNumberType> collection)
        :
            base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator DoubleComplexNumberTypeCollection(DoubleComplexNumberType[] values)
        {
            // A null array becomes an empty collection.
            if (values != null)
            {
                return new DoubleComplexNumberTypeCollection(values);
            }

            return new DoubleComplexNumberTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator DoubleComplexNumberType[](DoubleComplexNumberTypeCollection values)
        {
            // Null stays null in this direction, unlike the conversion from an array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity matches Count, so adding the copies never grows the buffer.
            var clone = new DoubleComplexNumberTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone, so the copy holds its own
                // instances.
                clone.Add((DoubleComplexNumberType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
}
