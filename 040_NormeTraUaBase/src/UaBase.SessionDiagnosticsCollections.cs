#pragma warning disable 1591 

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of SessionDiagnosticsDataType.
	/// </summary>
    [CollectionDataContract(Name = "ListOfSessionDiagnosticsDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SessionDiagnosticsDataType")]
    public class SessionDiagnosticsDataTypeCollection : System.Collections.Generic.List<SessionDiagnosticsDataType>, System.ICloneable
    {
        #region Constructors

		/// <summary>
		///Initializes the collection.
		/// </summary>
        public SessionDiagnosticsDataTypeCollection() {}
		
		/// <summary>
		///Initializes the collection with a specified initial capacity.
		/// </summary>
		/// <param name="capacity">The capacity with which the collection should be initialized</param>
        public SessionDiagnosticsDataTypeCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		///Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy</param>
        public SessionDiagnosticsDataTypeCollection(System.Collections.Generic.IEnumerable<SessionDiagnosticsDataType> collection) : base(collection) {}

        #endregion
		
        #region Static Operators

		/// <summary>
		/// An implicit operator to cast an array into a collection.
		/// </summary>
		/// <param name="values">The array of values to store in the collection.</param>
		/// <returns>The created collection.</returns>
        public static implicit operator SessionDiagnosticsDataTypeCollection(SessionDiagnosticsDataType[] values)
        {
            // The conversion is asymmetric: a null array gives an empty collection, but converting
            // a null collection back gives null. A round trip from null therefore ends as an empty
            // array, not null.
            if (values != null)
            {
                // The base List constructor copies the array, so later writes to the array do not
                // show up in the collection. The element references themselves are shared, not
                // cloned.
                return new SessionDiagnosticsDataTypeCollection(values);
            }
            
            return new SessionDiagnosticsDataTypeCollection();
        }

		/// <summary>
		/// An explicit operator to cast the collection into an array.
		/// </summary>
		/// <param name="values">The collection to convert into an array.</param>
		/// <returns>The array contained by the collection.</returns>
        public static explicit operator SessionDiagnosticsDataType[](SessionDiagnosticsDataTypeCollection values)
        {
            // A null collection converts to null rather than to an empty array, so callers of this
            // cast must still check for null.
            if (values != null)
            {
                // ToArray returns a new array holding the same element references. Resizing the
                // array does not affect the collection, but changing an element through it does.
                return values.ToArray();
            }
            
            return null;
        }

        #endregion

        #region ICloneable Methods

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		/// <returns>A deep copy of the collection.</returns>
        public object Clone()
        {
            // Capacity is preset to Count so adding every element never makes the list grow. The
            // clone has the same length and order as the source.
            SessionDiagnosticsDataTypeCollection clone = new SessionDiagnosticsDataTypeCollection(this.Count);
            // Each element goes through TypeUtils.Clone instead of being copied by reference, so
            // changing an element of the clone leaves the source untouched. The cast assumes the
            // result is still a SessionDiagnosticsDataType; any other type throws
            // InvalidCastException. Null elements are passed to TypeUtils.Clone as they are.
            for (int ii = 0; ii < this.Count; ii++) clone.Add((SessionDiagnosticsDataType)TypeUtils.Clone(this[ii]));
            return clone;
        }
		#endregion
	}
	
	/// <summary>
	/// A collection of SessionSecurityDiagnosticsDataType.
	/// </summary>
    [CollectionDataContract(Name = "ListOfSessionSecurityDiagnosticsDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SessionSecurityDiagnosticsDataType")]
    public class SessionSecurityDiagnosticsDataTypeCollection : System.Collections.Generic.List<SessionSecurityDiagnosticsDataType>, System.ICloneable
    {
        #region Constructors

		/// <summary>
		///Initializes the collection.
		/// </summary>
        public SessionSecurityDiagnosticsDataTypeCollection() {}
		
		/// <summary>
		///Initializes the collection with a specified initial capacity.
		/// </summary>
		/// <param name="capacity">The capacity with which the collection should be initialized</param>
        public SessionSecurityDiagnosticsDataTypeCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		///Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy</param>
        public SessionSecurityDiagnosticsDataTypeCollection(System.Collections.Generic.IEnumerable<SessionSecurityDiagnosticsDataType> collection) : base(collection) {}

        #endregion
		
        #region Static Operators

		/// <summary>
		/// An implicit operator to cast an array into a collection.
		/// </summary>
		/// <param name="values">The array of values to store in the collection.</param>
		/// <returns>The created collection.</returns>
        public static implicit operator SessionSecurityDiagnosticsDataTypeCollection(SessionSecurityDiagnosticsDataType[] values)
        {
            // A null array becomes an empty collection, while the opposite cast returns null for a
            // null collection.
            if (values != null)
            {
                return new SessionSecurityDiagnosticsDataTypeCollection(values);
            }
            
            return new SessionSecurityDiagnosticsDataTypeCollection();
        }

		/// <summary>
		/// An explicit operator to cast the collection into an array.
		/// </summary>
		/// <param name="values">The collection to convert into an array.</param>
		/// <returns>The array contained by the collection.</returns>
        public static explicit operator SessionSecurityDiagnosticsDataType[](SessionSecurityDiagnosticsDataTypeCollection values)
        {
            // A null collection gives null, not an empty array.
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
		/// <returns>A deep copy of the collection.</returns>
        public object Clone()
        {
            SessionSecurityDiagnosticsDataTypeCollection clone = new SessionSecurityDiagnosticsDataTypeCollection(this.Count);
            // The clone copies each element through TypeUtils.Clone, as in the other collections,
            // so the elements are not shared with the source. A result that is not a
            // SessionSecurityDiagnosticsDataType makes the cast throw.
            for (int ii = 0; ii < this.Count; ii++) clone.Add((SessionSecurityDiagnosticsDataType)TypeUtils.Clone(this[ii]));
            return clone;
        }
		#endregion
	}
	
	/// <summary>
	/// A collection of ServiceCounterDataType.
	/// </summary>
    [CollectionDataContract(Name = "ListOfServiceCounterDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ServiceCounterDataType")]
    public class ServiceCounterDataTypeCollection : System.Collections.Generic.List<ServiceCounterDataType>, System.ICloneable
    {
        #region Constructors

		/// <summary>
		///Initializes the collection.
		/// </summary>
        public ServiceCounterDataTypeCollection() {}
		
		/// <summary>
		///Initializes the collection with a specified initial capacity.
		/// </summary>
		/// <param name="capacity">The capacity with which the collection should be initialized</param>
        public ServiceCounterDataTypeCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		///Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy</param>
        public ServiceCounterDataTypeCollection(System.Collections.Generic.IEnumerable<ServiceCounterDataType> collection) : base(collection) {}

        #endregion
		
        #region Static Operators

		/// <summary>
		/// An implicit operator to cast an array into a collection.
		/// </summary>
		/// <param name="values">The array of values to store in the collection.</param>
		/// <returns>The created collection.</returns>
        public static implicit operator ServiceCounterDataTypeCollection(ServiceCounterDataType[] values)
        {
            // A null array becomes an empty collection. The explicit cast back does not mirror
            // this and yields null.
            if (values != null)
            {
                return new ServiceCounterDataTypeCollection(values);
            }
            
            return new ServiceCounterDataTypeCollection();
        }

		/// <summary>
		/// An explicit operator to cast the collection into an array.
		/// </summary>
		/// <param name="values">The collection to convert into an array.</param>
		/// <returns>The array contained by the collection.</returns>
        public static explicit operator ServiceCounterDataType[](ServiceCounterDataTypeCollection values)
        {
            // A null collection gives null rather than an empty array.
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
		/// <returns>A deep copy of the collection.</returns>
        public object Clone()
        {
            ServiceCounterDataTypeCollection clone = new ServiceCounterDataTypeCollection(this.Count);
            // Elements are copied through TypeUtils.Clone one at a time, in index order. The cast
            // throws if the copy is not a ServiceCounterDataType.
            for (int ii = 0; ii < this.Count; ii++) clone.Add((ServiceCounterDataType)TypeUtils.Clone(this[ii]));
            return clone;
        }
		#endregion
	}
	
	/// <summary>
	/// A collection of StatusResult.
	/// </summary>
    [CollectionDataContract(Name = "ListOfStatusResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="StatusResult")]
    public class StatusResultCollection : System.Collections.Generic.List<StatusResult>, System.ICloneable
    {
        #region Constructors

		/// <summary>
		///Initializes the collection.
		/// </summary>
        public StatusResultCollection() {}
		
		/// <summary>
		///Initializes the collection with a specified initial capacity.
		/// </summary>
		/// <param name="capacity">The capacity with which the collection should be initialized</param>
        public StatusResultCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		///Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy</param>
        public StatusResultCollection(System.Collections.Generic.IEnumerable<StatusResult> collection) : base(collection) {}

        #endregion
		
        #region Static Operators

		/// <summary>
		/// An implicit operator to cast an array into a collection.
		/// </summary>
		/// <param name="values">The array of values to store in the collection.</param>
		/// <returns>The created collection.</returns>
        public static implicit operator StatusResultCollection(StatusResult[] values)
        {
            // A null array becomes an empty collection, while a null collection converts back to
            // null.
            if (values != null)
            {
                return new StatusResultCollection(values);
            }
            
            return new StatusResultCollection();
        }

		/// <summary>
		/// An explicit operator to cast the collection into an array.
		/// </summary>
		/// <param name="values">The collection to convert into an array.</param>
		/// <returns>The array contained by the collection.</returns>
        public static explicit operator StatusResult[](StatusResultCollection values)
        {
            // A null collection yields null; a non-null one yields a new array that holds the same
            // element references.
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
		/// <returns>A deep copy of the collection.</returns>
        public object Clone()
        {
            StatusResultCollection clone = new StatusResultCollection(this.Count);
            // Each StatusResult is copied through TypeUtils.Clone, so the clone shares no element
            // with the source. The cast throws if the copy has a different type.
            for (int ii = 0; ii < this.Count; ii++) clone.Add((StatusResult)TypeUtils.Clone(this[ii]));
            return clone;
        }
		#endregion
	}
}
#pragma warning restore 1591
