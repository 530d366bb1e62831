#pragma warning disable 1591

namespace NormeTra.UaBase
{
	using System;
    using System.Linq;
    using System.Runtime.Serialization;
	using System.Collections.Generic;
	
	/// <summary>
	/// A collection of SetMonitoringModeRequest
	/// </summary>
    [CollectionDataContract(Name = "ListOfSetMonitoringModeRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SetMonitoringModeRequest")]
    public class SetMonitoringModeRequestCollection : List<SetMonitoringModeRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SetMonitoringModeRequestCollection() {}
            
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public SetMonitoringModeRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specifed collection.
        /// </summary>
        public SetMonitoringModeRequestCollection(IEnumerable<SetMonitoringModeRequest> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// A static operator that converts an array of SetMonitoringModeRequest to a collection instance.
        /// </summary>
        public static implicit operator SetMonitoringModeRequestCollection(SetMonitoringModeRequest[] values)
        {
            // A null array converts to an empty collection rather than null, so callers receiving
            // this conversion can always enumerate the result.
            if (values != null)
            {
                // The list constructor copies the array's element references into new storage, so
                // later changes to the array's length do not affect this collection.
                return new SetMonitoringModeRequestCollection(values);
            }
            
            return new SetMonitoringModeRequestCollection();
        }

        /// <summary>
        /// A static operator that converts a collection to an array instance.
        /// </summary>
        public static explicit operator SetMonitoringModeRequest[](SetMonitoringModeRequestCollection values)
        {
            // Conversion back to an array is not symmetric with the implicit one: a null
            // collection yields null, not an empty array.
            if (values != null)
            {
                // ToArray produces a new array each time; the elements are the same references as
                // in the list, not copies.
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
            // Presizing to Count avoids regrowth while the loop adds exactly Count items.
            var clone = new SetMonitoringModeRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, so the clone
                // shares no element references beyond what that call returns.
                clone.Add((SetMonitoringModeRequest)TypeUtils.Clone(this[ii]));
            }
                
            return clone;
        }
        #endregion
    }
}
