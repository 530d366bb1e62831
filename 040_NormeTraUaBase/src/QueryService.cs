/*
 * Defines three list-based collections for query request and response messages, each mapped by its
 * data contract attribute to a named list type whose elements carry a fixed item name. Each
 * collection converts implicitly from an array and explicitly back to one, and implements
 * ICloneable by copying element by element. The three classes share no state and work the same
 * way, differing only in element type.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace NormeTra.UaBase
{
	#region QueryFirstRequestCollection Class
	/// <remarks />
	[CollectionDataContract(Name="ListOfQueryFirstRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryFirstRequest")]
	public class QueryFirstRequestCollection : List<QueryFirstRequest>, ICloneable
	{    
		#region Public Methods
		/// <remarks />
		public QueryFirstRequestCollection()
		{
		}

		/// <remarks />
		public QueryFirstRequestCollection(int capacity): base(capacity)
		{
		}

		/// <remarks />
		public QueryFirstRequestCollection(IEnumerable<QueryFirstRequest> collection): base(collection)
		{
		}

        /// <remarks />
        public static implicit operator QueryFirstRequestCollection(QueryFirstRequest[] values)
        {
            // A null array becomes an empty collection, not null, so code that assigns an array
            // always gets a list it can add to or count.
            if (values != null)
            {
                return new QueryFirstRequestCollection(values);
            }

            // Reached only for a null input; the result has zero elements and default capacity.
            return new QueryFirstRequestCollection();
        }

        /// <remarks />
        public static explicit operator QueryFirstRequest[](QueryFirstRequestCollection values)
        {
            // The reverse conversion is not symmetric: a null collection gives a null array, so a
            // round trip from a null array ends as an empty array, not null.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
		
		/// <remarks />
		public object Clone()
		{
			// Capacity is set to Count up front so the adds below fill the list without regrowing
			// it; for an empty source the capacity is 0 and the loop is skipped.
			QueryFirstRequestCollection clone = new QueryFirstRequestCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				// Each element goes through TypeUtils.Clone and is cast back, so the copy holds
				// whatever that call returns for each item, in the same order and at the same
				// index.
				clone.Add((QueryFirstRequest)TypeUtils.Clone(this[ii]));
			}

			// Returned as object to satisfy ICloneable, so callers must cast back to the
			// collection type.
			return clone;
		}
		#endregion
	} 	
	#endregion

	#region QueryFirstResponseCollection Class
	/// <remarks />
	[CollectionDataContract(Name="ListOfQueryFirstResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryFirstResponse")]
	public class QueryFirstResponseCollection : List<QueryFirstResponse>, ICloneable
	{    
		#region Public Methods
		/// <remarks />
		public QueryFirstResponseCollection()
		{
		}

		/// <remarks />
		public QueryFirstResponseCollection(int capacity): base(capacity)
		{
		}

		/// <remarks />
		public QueryFirstResponseCollection(IEnumerable<QueryFirstResponse> collection): base(collection)
		{
		}

        /// <remarks />
        public static implicit operator QueryFirstResponseCollection(QueryFirstResponse[] values)
        {
            // Same rule as the request list: a null array yields an empty response collection.
            if (values != null)
            {
                return new QueryFirstResponseCollection(values);
            }

            return new QueryFirstResponseCollection();
        }

        /// <remarks />
        public static explicit operator QueryFirstResponse[](QueryFirstResponseCollection values)
        {
            // A null collection yields a null array here as well.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
		
		/// <remarks />
		public object Clone()
		{
			QueryFirstResponseCollection clone = new QueryFirstResponseCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				// Elements are copied one at a time, in index order, into a list presized to the
				// source Count.
				clone.Add((QueryFirstResponse)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	} 	
	#endregion

	#region QueryNextRequestCollection Class
	/// <remarks />
	[CollectionDataContract(Name="ListOfQueryNextRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryNextRequest")]
	public class QueryNextRequestCollection : List<QueryNextRequest>, ICloneable
	{    
		#region Public Methods
		/// <remarks />
		public QueryNextRequestCollection()
		{
		}

		/// <remarks />
		public QueryNextRequestCollection(int capacity): base(capacity)
		{
		}

		/// <remarks />
		public QueryNextRequestCollection(IEnumerable<QueryNextRequest> collection): base(collection)
		{
		}

        /// <remarks />
        public static implicit operator QueryNextRequestCollection(QueryNextRequest[] values)
        {
            // A null array again gives an empty collection, never null.
            if (values != null)
            {
                return new QueryNextRequestCollection(values);
            }

            return new QueryNextRequestCollection();
        }

        /// <remarks />
        public static explicit operator QueryNextRequest[](QueryNextRequestCollection values)
        {
            // Null in gives null out, unlike the array-to-collection direction.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
		
		/// <remarks />
		public object Clone()
		{
			QueryNextRequestCollection clone = new QueryNextRequestCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				// Index order is kept, so item ii of the clone corresponds to item ii of the
				// source.
				clone.Add((QueryNextRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	} 	
	#endregion
}
