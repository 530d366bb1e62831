using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of CreateSubscriptionRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCreateSubscriptionRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateSubscriptionRequest")]
    public class CreateSubscriptionRequestCollection : List<CreateSubscriptionRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CreateSubscriptionRequestCollection() {}
        
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        /// <param name="capacity"></param>
        public CreateSubscriptionRequestCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection"></param>
        public CreateSubscriptionRequestCollection(IEnumerable<CreateSubscriptionRequest> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values"></param>
        public static implicit operator CreateSubscriptionRequestCollection(CreateSubscriptionRequest[] values)
        {
            // Null becomes an empty collection here, so code receiving this conversion need not
            // test for null.
            if (values != null)
            {
                // The new list holds the same request objects as the array; no item is duplicated.
                return new CreateSubscriptionRequestCollection(values);
            }
            
            return new CreateSubscriptionRequestCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values"></param>
        public static explicit operator CreateSubscriptionRequest[](CreateSubscriptionRequestCollection values)
        {
            // Unlike the array-to-collection direction, a null collection maps to a null array.
            if (values != null)
            {
                // Only the array is new; request objects are shared between it and the collection.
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
            // Capacity equals Count, so adding every cloned item needs no reallocation.
            CreateSubscriptionRequestCollection clone = new CreateSubscriptionRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Cloning each request through TypeUtils keeps edits to the copy from reaching
                // items in this collection.
                clone.Add((CreateSubscriptionRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
