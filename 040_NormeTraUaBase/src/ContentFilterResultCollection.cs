using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region ContentFilterResultCollection Class
    /// <summary>
    /// A collection of ContentFilterResult objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfContentFilterResult", Namespace=Namespaces.OpcUaXsd, ItemName="ContentFilterResult")]
    public class ContentFilterResultCollection : List<ContentFilterResult>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ContentFilterResultCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ContentFilterResultCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ContentFilterResultCollection(IEnumerable<ContentFilterResult> collection) : base (collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">An array to convert.</param>
        /// <returns>A collection of the specified values.</returns>
        public static implicit operator ContentFilterResultCollection(ContentFilterResult[] values)
        {
            // A null array yields an empty collection, so this implicit conversion never produces
            // null.
            if (values != null)
            {
                return new ContentFilterResultCollection(values);
            }
 
            return new ContentFilterResultCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">A collection to convert.</param>
        /// <returns>An array with all elements in the collection.</returns>
        public static explicit operator ContentFilterResult[](ContentFilterResultCollection values)
        {
            // Null maps to null here, while the reverse conversion turns null into an empty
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
            // The capacity is preset to Count because exactly one clone per source item is added.
            ContentFilterResultCollection clone = new ContentFilterResultCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Results are cloned item by item through TypeUtils.Clone, so the copy shares no
                // ContentFilterResult instances with the source.
                clone.Add((ContentFilterResult)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
