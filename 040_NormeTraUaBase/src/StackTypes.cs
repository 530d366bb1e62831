/*
 * Defines five list types for publish, republish and subscription-transfer request and response
 * messages. Each carries a data-contract name of the form ListOf followed by the item type, so the
 * whole list serializes as one named element with one child per item. Every class offers the same
 * three ways in and out: an implicit conversion from an array, an explicit conversion back to an
 * array, and Clone. Clone builds a new list of equal size and runs each element through
 * TypeUtils.Clone, so what the copy's elements are depends on what that helper returns. The two
 * conversions treat null differently, which matters when a value is converted there and back.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace NormeTra.UaBase
{
    #region PublishRequestCollection Class

    /// <remarks />
    [CollectionDataContract(Name="ListOfPublishRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PublishRequest")]
    public class PublishRequestCollection : List<NormeTra.UaBase.PublishRequest>, ICloneable
    {
        #region Static Operators
        /// <summary cref="ICloneable.Clone" />
        public static implicit operator PublishRequestCollection(PublishRequest[] values)
        {
            // A null array is kept away from the base constructor, which throws on a null
            // collection, and is routed to the empty list below instead.
            if (values != null)
            {
                return new PublishRequestCollection(values);
            }
            
            // This conversion never yields null: a null array and a zero-length array both become
            // an empty list.
            return new PublishRequestCollection();
        }
        
        /// <summary cref="Array.ToArray" />
        public static explicit operator PublishRequest[](PublishRequestCollection values)
        {
            // Unlike the implicit conversion, this direction keeps null as null rather than
            // producing an empty array.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            // The clone is sized to the current Count up front, so adding every element never
            // forces the list to regrow; a Count of zero gives an empty list with zero capacity.
            PublishRequestCollection clone = new PublishRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The object that TypeUtils.Clone returns is cast back to PublishRequest; a value
                // of another type would make the cast throw InvalidCastException, while a null
                // result is added as a null entry.
                clone.Add((NormeTra.UaBase.PublishRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
            
        #region Constructors
        /// <summary />
        public PublishRequestCollection() {}

        /// <summary />
        public PublishRequestCollection(int capacity) : base(capacity) {}

        /// <summary />
        public PublishRequestCollection(IEnumerable<NormeTra.UaBase.PublishRequest> collection) : base(collection) {}
        #endregion
    }
#endregion

    #region PublishResponseCollection Class

    /// <remarks />
    [CollectionDataContract(Name="ListOfPublishResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PublishResponse")]
    public class PublishResponseCollection : List<NormeTra.UaBase.PublishResponse>, ICloneable
    {
        #region Static Operators
        /// <summary cref="ICloneable.Clone" />
        public static implicit operator PublishResponseCollection(PublishResponse[] values)
        {
            // Same null handling as the request list: null becomes a new empty
            // PublishResponseCollection, so code that reads Count after the conversion needs no
            // null check of its own.
            if (values != null)
            {
                return new PublishResponseCollection(values);
            }
            
            return new PublishResponseCollection();
        }
        
        /// <summary cref="Array.ToArray" />
        public static explicit operator PublishResponse[](PublishResponseCollection values)
        {
            // The null test comes first because calling ToArray on a null reference would throw
            // NullReferenceException.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            // The loop copies by position, so the clone keeps the source order; with three
            // responses, the clone holds three entries at positions 0, 1 and 2.
            PublishResponseCollection clone = new PublishResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast is needed because the value TypeUtils.Clone returns is not typed as
                // PublishResponse. The clone is a new list instance, so adding to it or removing
                // from it leaves the source list unchanged.
                clone.Add((NormeTra.UaBase.PublishResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
            
        #region Constructors
        /// <summary />
        public PublishResponseCollection() {}

        /// <summary />
        public PublishResponseCollection(int capacity) : base(capacity) {}

        /// <summary />
        public PublishResponseCollection(IEnumerable<NormeTra.UaBase.PublishResponse> collection) : base(collection) {}
        #endregion
    }
#endregion

    #region RepublishRequestCollection Class

    /// <remarks />
    [CollectionDataContract(Name="ListOfRepublishRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RepublishRequest")]
    public class RepublishRequestCollection : List<NormeTra.UaBase.RepublishRequest>, ICloneable
    {
        #region Static Operators
        /// <summary cref="ICloneable.Clone" />
        public static implicit operator RepublishRequestCollection(RepublishRequest[] values)
        {
            // The base constructor copies the array's element references into a new list. Later
            // changes to the array's slots do not alter the list, though both still refer to the
            // same RepublishRequest objects.
            if (values != null)
            {
                return new RepublishRequestCollection(values);
            }
            
            return new RepublishRequestCollection();
        }
        
        /// <summary cref="Array.ToArray" />
        public static explicit operator RepublishRequest[](RepublishRequestCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array holding the list's current references, so the array
                // and the list share elements but not storage.
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            // Sizing and order follow the other Clone methods: Count sets the capacity, and index
            // ii in the source maps to index ii in the copy.
            RepublishRequestCollection clone = new RepublishRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.RepublishRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
            
        #region Constructors
        /// <summary />
        public RepublishRequestCollection() {}

        /// <summary />
        public RepublishRequestCollection(int capacity) : base(capacity) {}

        /// <summary />
        public RepublishRequestCollection(IEnumerable<NormeTra.UaBase.RepublishRequest> collection) : base(collection) {}
        #endregion
    }
#endregion

    #region RepublishResponseCollection Class

    /// <remarks />
    [CollectionDataContract(Name="ListOfRepublishResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RepublishResponse")]
    public class RepublishResponseCollection : List<NormeTra.UaBase.RepublishResponse>, ICloneable
    {
        #region Static Operators
        /// <summary cref="ICloneable.Clone" />
        public static implicit operator RepublishResponseCollection(RepublishResponse[] values)
        {
            if (values != null)
            {
                return new RepublishResponseCollection(values);
            }
            
            // An empty source array and a null one end in the same state here: both produce a list
            // with Count 0.
            return new RepublishResponseCollection();
        }
        
        /// <summary cref="Array.ToArray" />
        public static explicit operator RepublishResponse[](RepublishResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            RepublishResponseCollection clone = new RepublishResponseCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned one at a time, so a list of n items makes n calls to
                // TypeUtils.Clone.
                clone.Add((NormeTra.UaBase.RepublishResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
            
        #region Constructors
        /// <summary />
        public RepublishResponseCollection() {}

        /// <summary />
        public RepublishResponseCollection(int capacity) : base(capacity) {}

        /// <summary />
        public RepublishResponseCollection(IEnumerable<NormeTra.UaBase.RepublishResponse> collection) : base(collection) {}
        #endregion
    }
#endregion

    #region TransferSubscriptionsRequestCollection Class

    /// <remarks />
    [CollectionDataContract(Name="ListOfTransferSubscriptionsRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TransferSubscriptionsRequest")]
    public class TransferSubscriptionsRequestCollection : List<NormeTra.UaBase.TransferSubscriptionsRequest>, ICloneable
    {
        #region Static Operators
        /// <summary cref="ICloneable.Clone" />
        public static implicit operator TransferSubscriptionsRequestCollection(TransferSubscriptionsRequest[] values)
        {
            if (values != null)
            {
                // Items enter in array order, so index i of the array becomes index i of the list.
                return new TransferSubscriptionsRequestCollection(values);
            }
            
            return new TransferSubscriptionsRequestCollection();
        }
        
        /// <summary cref="Array.ToArray" />
        public static explicit operator TransferSubscriptionsRequest[](TransferSubscriptionsRequestCollection values)
        {
            if (values != null)
            {
                // Because a null list gives a null array, callers of this conversion still have to
                // test the result for null.
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            TransferSubscriptionsRequestCollection clone = new TransferSubscriptionsRequestCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.TransferSubscriptionsRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            // Like the other Clone methods, this returns object, so callers cast it to
            // TransferSubscriptionsRequestCollection to use it as a list.
            return clone;
        }
        #endregion
            
        #region Constructors
        /// <summary />
        public TransferSubscriptionsRequestCollection() {}

        /// <summary />
        public TransferSubscriptionsRequestCollection(int capacity) : base(capacity) {}

        /// <summary />
        public TransferSubscriptionsRequestCollection(IEnumerable<NormeTra.UaBase.TransferSubscriptionsRequest> collection) : base(collection) {}
        #endregion
    }
#endregion
}
