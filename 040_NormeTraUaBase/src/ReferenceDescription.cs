using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region WriteRequestCollection Class
    /// <summary>
    /// A collection of WriteRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfWriteRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "WriteRequest")]
    public class WriteRequestCollection : List<WriteRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public WriteRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public WriteRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public WriteRequestCollection(System.Collections.Generic.IEnumerable<WriteRequest> collection) : base(collection) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator WriteRequestCollection(WriteRequest[] values)
        {
            // A null array becomes an empty collection rather than null, so code holding the
            // implicit result can enumerate it without a null check.
            if (values != null)
            {
                // The list constructor copies the array's elements, so later changes to the
                // array's slots do not show up in the collection.
                return new WriteRequestCollection(values);
            }
            
            return new WriteRequestCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator WriteRequest[](WriteRequestCollection values)
        {
            // This direction is not symmetric with the implicit operator: a null collection stays
            // null instead of becoming an empty array, so a round trip from a null array ends as
            // an empty array.
            if (values != null)
            {
                // ToArray returns a new array, so writing to its slots does not change the
                // collection.
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Pre-sizing to Count means the loop's Add calls never grow the backing array, and an
            // empty source yields an empty clone with capacity zero.
            WriteRequestCollection clone = new WriteRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is cloned through TypeUtils.Clone, so the new list does not share
                // elements with this one; the cast assumes the clone of a WriteRequest is again a
                // WriteRequest.
                clone.Add((WriteRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
    
    #region WriteResponseCollection Class
    /// <summary>
    /// A collection of WriteResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfWriteResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "WriteResponse")]
    public class WriteResponseCollection : List<WriteResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public WriteResponseCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public WriteResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public WriteResponseCollection(System.Collections.Generic.IEnumerable<WriteResponse> collection) : base(collection) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator WriteResponseCollection(WriteResponse[] values)
        {
            // A null array turns into an empty collection, which keeps the implicit conversion
            // free of null results.
            if (values != null)
            {
                return new WriteResponseCollection(values);
            }
            
            return new WriteResponseCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator WriteResponse[](WriteResponseCollection values)
        {
            // A null collection maps back to null, not to an empty array.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is set to Count so that filling the clone never reallocates.
            WriteResponseCollection clone = new WriteResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are copied through TypeUtils.Clone rather than by reference, so edits
                // to a cloned response do not reach the original.
                clone.Add((WriteResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
    
    #region HistoryUpdateDetailsCollection Class
    /// <summary>
    /// A collection of HistoryUpdateDetails objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfHistoryUpdateDetails", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryUpdateDetails")]
    public class HistoryUpdateDetailsCollection : List<HistoryUpdateDetails>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public HistoryUpdateDetailsCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public HistoryUpdateDetailsCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public HistoryUpdateDetailsCollection(System.Collections.Generic.IEnumerable<HistoryUpdateDetails> collection) : base(collection) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator HistoryUpdateDetailsCollection(HistoryUpdateDetails[] values)
        {
            // A null array gives an empty collection rather than null.
            if (values != null)
            {
                return new HistoryUpdateDetailsCollection(values);
            }
            
            return new HistoryUpdateDetailsCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator HistoryUpdateDetails[](HistoryUpdateDetailsCollection values)
        {
            // A null collection converts to a null array, unlike the opposite direction.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The clone starts with exactly Count slots of capacity.
            HistoryUpdateDetailsCollection clone = new HistoryUpdateDetailsCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Elements may be of a type derived from HistoryUpdateDetails; the cast only
                // requires that the clone is still assignable to the base type.
                clone.Add((HistoryUpdateDetails)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
    
    #region UpdateDataDetailsCollection Class
    /// <summary>
    /// A collection of UpdateDataDetails objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUpdateDataDetails", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UpdateDataDetails")]
    public class UpdateDataDetailsCollection : List<UpdateDataDetails>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UpdateDataDetailsCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public UpdateDataDetailsCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public UpdateDataDetailsCollection(System.Collections.Generic.IEnumerable<UpdateDataDetails> collection) : base(collection) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UpdateDataDetailsCollection(UpdateDataDetails[] values)
        {
            // A null array gives an empty collection.
            if (values != null)
            {
                return new UpdateDataDetailsCollection(values);
            }
            
            return new UpdateDataDetailsCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UpdateDataDetails[](UpdateDataDetailsCollection values)
        {
            // A null collection gives a null array.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity equals Count, so the copy loop does not reallocate.
            UpdateDataDetailsCollection clone = new UpdateDataDetailsCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each entry is cloned through TypeUtils.Clone so the copy shares no entries with
                // the source.
                clone.Add((UpdateDataDetails)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
    
    #region UpdateStructureDataDetailsCollection Class
    /// <summary>
    /// A collection of UpdateStructureDataDetails objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUpdateStructureDataDetails", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UpdateStructureDataDetails")]
    public class UpdateStructureDataDetailsCollection : List<UpdateStructureDataDetails>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UpdateStructureDataDetailsCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public UpdateStructureDataDetailsCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public UpdateStructureDataDetailsCollection(System.Collections.Generic.IEnumerable<UpdateStructureDataDetails> collection) : base(collection) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UpdateStructureDataDetailsCollection(UpdateStructureDataDetails[] values)
        {
            // A null array gives an empty collection.
            if (values != null)
            {
                return new UpdateStructureDataDetailsCollection(values);
            }
            
            return new UpdateStructureDataDetailsCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UpdateStructureDataDetails[](UpdateStructureDataDetailsCollection values)
        {
            // A null collection gives a null array.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The clone is sized to Count before the loop fills it.
            UpdateStructureDataDetailsCollection clone = new UpdateStructureDataDetailsCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Entries are cloned one by one and keep their order, index for index.
                clone.Add((UpdateStructureDataDetails)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
    
    #region UpdateEventDetailsCollection Class
    /// <summary>
    /// A collection of UpdateEventDetails objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUpdateEventDetails", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UpdateEventDetails")]
    public class UpdateEventDetailsCollection : List<UpdateEventDetails>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UpdateEventDetailsCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public UpdateEventDetailsCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public UpdateEventDetailsCollection(System.Collections.Generic.IEnumerable<UpdateEventDetails> collection) : base(collection) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UpdateEventDetailsCollection(UpdateEventDetails[] values)
        {
            // A null array gives an empty collection.
            if (values != null)
            {
                return new UpdateEventDetailsCollection(values);
            }
            
            return new UpdateEventDetailsCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UpdateEventDetails[](UpdateEventDetailsCollection values)
        {
            // A null collection gives a null array.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The clone is sized to Count before filling.
            UpdateEventDetailsCollection clone = new UpdateEventDetailsCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Event details are cloned individually, so the copy owns its own entries.
                clone.Add((UpdateEventDetails)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
}
