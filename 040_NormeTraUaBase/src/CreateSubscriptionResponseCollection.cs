using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of CreateSubscriptionResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCreateSubscriptionResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateSubscriptionResponse")]
    public class CreateSubscriptionResponseCollection : List<CreateSubscriptionResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CreateSubscriptionResponseCollection() {}
        
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        /// <param name="capacity"></param>
        public CreateSubscriptionResponseCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection"></param>
        public CreateSubscriptionResponseCollection(IEnumerable<CreateSubscriptionResponse> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values"></param>
        public static implicit operator CreateSubscriptionResponseCollection(CreateSubscriptionResponse[] values)
        {
            // A null array turns into an empty collection, so the result can always be iterated.
            if (values != null)
            {
                // The element references are copied, not the responses, so both containers point
                // at the same objects.
                return new CreateSubscriptionResponseCollection(values);
            }
            
            return new CreateSubscriptionResponseCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values"></param>
        public static explicit operator CreateSubscriptionResponse[](CreateSubscriptionResponseCollection values)
        {
            // Null maps back to null here, so converting a null array in and back out returns an
            // empty array rather than null.
            if (values != null)
            {
                // The returned array shares its response objects with the collection.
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
            // Sizing by Count means the loop below fills the list without growing it.
            CreateSubscriptionResponseCollection clone = new CreateSubscriptionResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each response is cloned individually so the result is a deep copy, independent
                // of this collection's items.
                clone.Add((CreateSubscriptionResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
