#pragma warning disable 1591

namespace NormeTra.UaBase
{
	using System;
    using System.Linq;
    using System.Runtime.Serialization;
	using System.Collections.Generic;
	
	/// <summary>
	/// A collection of SetTriggeringRequest
	/// </summary>
    [CollectionDataContract(Name = "ListOfSetTriggeringRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetTriggeringRequest")]
    public class SetTriggeringRequestCollection : List<SetTriggeringRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SetTriggeringRequestCollection() {}
            
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public SetTriggeringRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specifed collection.
        /// </summary>
        public SetTriggeringRequestCollection(IEnumerable<SetTriggeringRequest> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// A static operator that converts an array of SetTriggeringRequest to a collection instance.
        /// </summary>
        public static implicit operator SetTriggeringRequestCollection(SetTriggeringRequest[] values)
        {
            // Null input yields an empty collection instead of null, keeping the implicit
            // conversion free of null results.
            if (values != null)
            {
                // The new list holds the same element references as the array but has its own
                // storage.
                return new SetTriggeringRequestCollection(values);
            }
            
            return new SetTriggeringRequestCollection();
        }

        /// <summary>
        /// A static operator that converts a collection to an array instance.
        /// </summary>
        public static explicit operator SetTriggeringRequest[](SetTriggeringRequestCollection values)
        {
            // Unlike the implicit conversion, null passes through as null here.
            if (values != null)
            {
                // Each call builds a new array; elements are shared with the list, not copied.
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
            // Presized to the source Count since exactly that many items are added.
            var clone = new SetTriggeringRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied via TypeUtils.Clone and cast back to its type; the result
                // is a separate list of copied items.
                clone.Add((SetTriggeringRequest)TypeUtils.Clone(this[ii]));
            }
                
            return clone;
        }
        #endregion
    }
}
