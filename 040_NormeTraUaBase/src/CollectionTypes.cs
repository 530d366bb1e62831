/*
 * Four list types here follow one pattern: each derives from List of its element type, is marked
 * so a data contract serializer writes it as a named list whose entries carry the given item name,
 * converts from an array implicitly and back to an array explicitly, and copies itself element by
 * element. A null array converts to an empty collection, but a null collection converts to a null
 * array, so the two conversions are not exact inverses. Cloning presizes the new list to the
 * current count and passes each element through TypeUtils.Clone, casting the result back to the
 * element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region DeleteNodesResponseCollection Class
    #pragma warning disable 1591

    /// <summary>
    /// The contract name and item name set the XML element names in serialized form, independent of
    /// the class name, so editing these strings changes what a peer must read.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteNodesResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteNodesResponse")]
    public class DeleteNodesResponseCollection : List<DeleteNodesResponse>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DeleteNodesResponseCollection() {}

        /// <remarks />
        public DeleteNodesResponseCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DeleteNodesResponseCollection(IEnumerable<DeleteNodesResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DeleteNodesResponseCollection(DeleteNodesResponse[] values)
        {
            // A null array yields an empty collection rather than null, so code that assigns a
            // possibly missing array still gets a list it can enumerate and add to.
            if (values != null)
            {
                // The List constructor copies the array's element references into its own storage;
                // later resizing or reassigning slots of the array does not affect the collection,
                // though the element objects themselves are shared.
                return new DeleteNodesResponseCollection(values);
            }
            
            return new DeleteNodesResponseCollection();
        }

        /// <remarks />
        public static explicit operator DeleteNodesResponse[](DeleteNodesResponseCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array holding the same element references in list order,
                // so writing to the array leaves the collection unchanged.
                return values.ToArray();
            }
            
            // Only a null collection gives null here; an empty collection gives an empty array,
            // unlike the implicit operator, which never returns null.
            return null;
        }
        #endregion
        
        #region ICloneable Methods

        /// <remarks />
        public object Clone()
        {
            // Presizing to Count means the list never regrows during the loop; for example, a
            // source of 10 entries starts the clone with capacity 10.
            DeleteNodesResponseCollection clone = new DeleteNodesResponseCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are added in index order, so the clone keeps the source ordering; the
                // cast turns the object returned by TypeUtils.Clone back into the element type.
                clone.Add((DeleteNodesResponse)TypeUtils.Clone(this[ii]));
            }

            // Returned as object to satisfy ICloneable, so callers cast it back to the collection
            // type.
            return clone;
        }
        #endregion
    }
    #pragma warning restore 1591
    #endregion

    #region DeleteReferencesRequestCollection Class
    #pragma warning disable 1591

    /// <summary>
    /// Same serialization pattern as above, with this list's own contract and item names.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteReferencesRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteReferencesRequest")]
    public class DeleteReferencesRequestCollection : List<DeleteReferencesRequest>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DeleteReferencesRequestCollection() {}

        /// <remarks />
        public DeleteReferencesRequestCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DeleteReferencesRequestCollection(IEnumerable<DeleteReferencesRequest> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DeleteReferencesRequestCollection(DeleteReferencesRequest[] values)
        {
            if (values != null)
            {
                // Element references are copied from the array; the element objects stay shared.
                return new DeleteReferencesRequestCollection(values);
            }
            
            return new DeleteReferencesRequestCollection();
        }

        /// <remarks />
        public static explicit operator DeleteReferencesRequest[](DeleteReferencesRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            // An empty collection still converts to an empty array; only null gives null.
            return null;
        }
        #endregion
        
        #region ICloneable Methods

        /// <remarks />
        public object Clone()
        {
            DeleteReferencesRequestCollection clone = new DeleteReferencesRequestCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is cloned separately and appended in order, so the new list has the
                // same count and ordering.
                clone.Add((DeleteReferencesRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #pragma warning restore 1591
    #endregion

    #region DeleteReferencesResponseCollection Class
    #pragma warning disable 1591

    /// <summary>
    /// The contract and item names here decide how this list appears when serialized.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteReferencesResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteReferencesResponse")]
    public class DeleteReferencesResponseCollection : List<DeleteReferencesResponse>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public DeleteReferencesResponseCollection() {}

        /// <remarks />
        public DeleteReferencesResponseCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public DeleteReferencesResponseCollection(IEnumerable<DeleteReferencesResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator DeleteReferencesResponseCollection(DeleteReferencesResponse[] values)
        {
            if (values != null)
            {
                return new DeleteReferencesResponseCollection(values);
            }
            
            // Null input gives an empty collection, so a null array never propagates as a null
            // collection.
            return new DeleteReferencesResponseCollection();
        }

        /// <remarks />
        public static explicit operator DeleteReferencesResponse[](DeleteReferencesResponseCollection values)
        {
            if (values != null)
            {
                // Produces a fresh array; changes to it do not reach the collection.
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region ICloneable Methods

        /// <remarks />
        public object Clone()
        {
            DeleteReferencesResponseCollection clone = new DeleteReferencesResponseCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The cast restores the element type from the object that TypeUtils.Clone returns.
                clone.Add((DeleteReferencesResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #pragma warning restore 1591
    #endregion

    #region ViewDescriptionCollection Class
    #pragma warning disable 1591

    /// <summary>
    /// Serialized as a named list whose entries use the item name given here.
    /// </summary>
    [CollectionDataContract(Name = "ListOfViewDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ViewDescription")]
    public class ViewDescriptionCollection : List<ViewDescription>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public ViewDescriptionCollection() {}

        /// <remarks />
        public ViewDescriptionCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public ViewDescriptionCollection(IEnumerable<ViewDescription> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator ViewDescriptionCollection(ViewDescription[] values)
        {
            if (values != null)
            {
                return new ViewDescriptionCollection(values);
            }
            
            // A missing array becomes an empty collection rather than null.
            return new ViewDescriptionCollection();
        }

        /// <remarks />
        public static explicit operator ViewDescription[](ViewDescriptionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            // Null maps back to null, while an empty collection maps to an empty array.
            return null;
        }
        #endregion
        
        #region ICloneable Methods

        /// <remarks />
        public object Clone()
        {
            ViewDescriptionCollection clone = new ViewDescriptionCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Index order is kept, so the clone lists elements in the same sequence as the
                // source.
                clone.Add((ViewDescription)TypeUtils.Clone(this[ii]));
            }

            // Callers receive object and must cast it to ViewDescriptionCollection.
            return clone;
        }
        #endregion
    }
    #pragma warning restore 1591
    #endregion
}
