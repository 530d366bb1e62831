#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region ServiceFaultCollection Class

    ///<summary>
    /// A collection of ServiceFault objects.
    ///</summary>
    [CollectionDataContract(Name = "ListOfServiceFault", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ServiceFault")]
    public class ServiceFaultCollection : List<ServiceFault>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ServiceFaultCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ServiceFaultCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ServiceFaultCollection(IEnumerable<ServiceFault> collection) : base(collection) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ServiceFaultCollection(ServiceFault[] values)
        {
            // A null array converts to an empty collection, so consumers never see a null list
            // from this conversion.
            if (values != null)
            {
                // Copies the elements into a new list, independent of the source array afterwards.
                return new ServiceFaultCollection(values);
            }
            
            return new ServiceFaultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ServiceFault[](ServiceFaultCollection values)
        {
            // A null collection converts to a null array, the opposite of the array-to-collection
            // rule, which yields an empty list.
            if (values != null)
            {
                // The new array shares element references with the collection.
                return values.ToArray();
            }

            return null;
        }
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {   
            // Preallocating to Count keeps the copy loop from resizing the list.
            ServiceFaultCollection clone = new ServiceFaultCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each fault is cloned separately, so changing a copied element leaves the
                // original untouched.
                clone.Add((ServiceFault)TypeUtils.Clone(this[ii]));    
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
