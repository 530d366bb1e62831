#pragma warning disable 1591

namespace NormeTra.UaBase
{
	using System;
    using System.Linq;
    using System.Runtime.Serialization;
	using System.Collections.Generic;
	
	/// <summary>
	/// A collection of SetTriggeringResponse
	/// </summary>
    [CollectionDataContract(Name = "ListOfSetTriggeringResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetTriggeringResponse")]
    public class SetTriggeringResponseCollection : List<SetTriggeringResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SetTriggeringResponseCollection() {}
            
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public SetTriggeringResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specifed collection.
        /// </summary>
        public SetTriggeringResponseCollection(IEnumerable<SetTriggeringResponse> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// A static operator that converts an array of SetTriggeringResponse to a collection instance.
        /// </summary>
        public static implicit operator SetTriggeringResponseCollection(SetTriggeringResponse[] values)
        {
            // A null array converts to an empty collection, so the result of this conversion is
            // never null.
            if (values != null)
            {
                // The list gets its own storage filled with the array's element references.
                return new SetTriggeringResponseCollection(values);
            }
            
            return new SetTriggeringResponseCollection();
        }

        /// <summary>
        /// A static operator that converts a collection to an array instance.
        /// </summary>
        public static explicit operator SetTriggeringResponse[](SetTriggeringResponseCollection values)
        {
            // A null collection converts to a null array rather than an empty one.
            if (values != null)
            {
                // A new array is built on each call, holding the list's element references.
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
            // Initial capacity equals Count, matching the number of items the loop adds.
            var clone = new SetTriggeringResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, so the clone and
                // the source do not share those element references.
                clone.Add((SetTriggeringResponse)TypeUtils.Clone(this[ii]));
            }
                
            return clone;
        }
        #endregion
    }
}
