#pragma warning disable 1591

namespace NormeTra.UaBase
{
	using System;
    using System.Linq;
    using System.Runtime.Serialization;
	using System.Collections.Generic;
	
	/// <summary>
	/// A collection of SetMonitoringModeResponse
	/// </summary>
    [CollectionDataContract(Name = "ListOfSetMonitoringModeResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetMonitoringModeResponse")]
    public class SetMonitoringModeResponseCollection : List<SetMonitoringModeResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SetMonitoringModeResponseCollection() {}
            
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public SetMonitoringModeResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specifed collection.
        /// </summary>
        public SetMonitoringModeResponseCollection(IEnumerable<SetMonitoringModeResponse> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// A static operator that converts an array of SetMonitoringModeResponse to a collection instance.
        /// </summary>
        public static implicit operator SetMonitoringModeResponseCollection(SetMonitoringModeResponse[] values)
        {
            // Null becomes an empty collection, so code using the implicit conversion never has to
            // check for null.
            if (values != null)
            {
                // Elements are copied by reference into new list storage; the array itself is not
                // kept.
                return new SetMonitoringModeResponseCollection(values);
            }
            
            return new SetMonitoringModeResponseCollection();
        }

        /// <summary>
        /// A static operator that converts a collection to an array instance.
        /// </summary>
        public static explicit operator SetMonitoringModeResponse[](SetMonitoringModeResponseCollection values)
        {
            // A null collection maps to a null array, so the round trip from a null array through
            // both conversions gives an empty array, not null.
            if (values != null)
            {
                // Returns a fresh array holding the same element references as the list.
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
            // Capacity matches the source Count, so adding every element needs no reallocation.
            var clone = new SetMonitoringModeResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements go through TypeUtils.Clone one by one, which is what makes this copy
                // deep rather than a shared-reference list.
                clone.Add((SetMonitoringModeResponse)TypeUtils.Clone(this[ii]));
            }
                
            return clone;
        }
        #endregion
    }
}
