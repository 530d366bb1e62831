using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of ServerStatusDataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfServerStatusDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ServerStatusDataType")]
    public class ServerStatusDataTypeCollection : List<ServerStatusDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ServerStatusDataTypeCollection() {}
        
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ServerStatusDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ServerStatusDataTypeCollection(IEnumerable<ServerStatusDataType> collection) : base(collection) {}
        #endregion
        
        #region Static Operator Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ServerStatusDataTypeCollection(ServerStatusDataType[] values)
        {
            // A null array becomes an empty collection, never null, so callers can iterate the
            // result without a null check.
            if (values != null)
            {
                return new ServerStatusDataTypeCollection(values);
            }

            return new ServerStatusDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ServerStatusDataType[](ServerStatusDataTypeCollection values)
        {
            // Unlike the implicit conversion, a null collection maps back to a null array, so the
            // two conversions are not symmetric for null.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion
        
        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids regrowth while the copies are added.
            ServerStatusDataTypeCollection clone = new ServerStatusDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each entry is copied through TypeUtils.Clone rather than shared, so changes to
                // the clone's items do not reach this collection; a null entry is passed to
                // TypeUtils.Clone as it stands.
                clone.Add((ServerStatusDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
