using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region AccessLevelExTypeCollection Class
    #if (!OPCUA_EXCLUDE_AccessLevelExTypeCollection)
    /// <summary>
    /// A collection of AccessLevelExType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfAccessLevelExType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AccessLevelExType")]
    public class AccessLevelExTypeCollection : List<NormeTra.UaBase.AccessLevelExType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public AccessLevelExTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public AccessLevelExTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public AccessLevelExTypeCollection(IEnumerable<NormeTra.UaBase.AccessLevelExType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AccessLevelExTypeCollection(NormeTra.UaBase.AccessLevelExType[] values)
        {
            if (values != null)
            {
                return new AccessLevelExTypeCollection(values);
            }

            return new AccessLevelExTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.AccessLevelExType[](AccessLevelExTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            AccessLevelExTypeCollection clone = new AccessLevelExTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.AccessLevelExType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region EventNotifierTypeCollection Class
    #if (!OPCUA_EXCLUDE_EventNotifierTypeCollection)
    /// <summary>
    /// A collection of EventNotifierType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfEventNotifierType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="EventNotifierType")]
    public class EventNotifierTypeCollection : List<NormeTra.UaBase.EventNotifierType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public EventNotifierTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public EventNotifierTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public EventNotifierTypeCollection(IEnumerable<NormeTra.UaBase.EventNotifierType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EventNotifierTypeCollection(NormeTra.UaBase.EventNotifierType[] values)
        {
            if (values != null)
            {
                return new EventNotifierTypeCollection(values);
            }

            return new EventNotifierTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.EventNotifierType[](EventNotifierTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            EventNotifierTypeCollection clone = new EventNotifierTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.EventNotifierType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region StructureTypeCollection Class
    #if (!OPCUA_EXCLUDE_StructureTypeCollection)
    /// <summary>
    /// A collection of StructureType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfStructureType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="StructureType")]
    public class StructureTypeCollection : List<NormeTra.UaBase.StructureType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public StructureTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public StructureTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public StructureTypeCollection(IEnumerable<NormeTra.UaBase.StructureType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StructureTypeCollection(NormeTra.UaBase.StructureType[] values)
        {
            if (values != null)
            {
                return new StructureTypeCollection(values);
            }

            return new StructureTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.StructureType[](StructureTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            StructureTypeCollection clone = new StructureTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.StructureType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ApplicationTypeCollection Class
    #if (!OPCUA_EXCLUDE_ApplicationTypeCollection)
    /// <summary>
    /// A collection of ApplicationType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfApplicationType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ApplicationType")]
    public class ApplicationTypeCollection : List<NormeTra.UaBase.ApplicationType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ApplicationTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ApplicationTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ApplicationTypeCollection(IEnumerable<NormeTra.UaBase.ApplicationType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ApplicationTypeCollection(NormeTra.UaBase.ApplicationType[] values)
        {
            if (values != null)
            {
                return new ApplicationTypeCollection(values);
            }

            return new ApplicationTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ApplicationType[](ApplicationTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ApplicationTypeCollection clone = new ApplicationTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.ApplicationType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region MessageSecurityModeCollection Class
    #if (!OPCUA_EXCLUDE_MessageSecurityModeCollection)
    /// <summary>
    /// A collection of MessageSecurityMode objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfMessageSecurityMode", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MessageSecurityMode")]
    public class MessageSecurityModeCollection : List<NormeTra.UaBase.MessageSecurityMode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public MessageSecurityModeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public MessageSecurityModeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public MessageSecurityModeCollection(IEnumerable<NormeTra.UaBase.MessageSecurityMode> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator MessageSecurityModeCollection(NormeTra.UaBase.MessageSecurityMode[] values)
        {
            if (values != null)
            {
                return new MessageSecurityModeCollection(values);
            }

            return new MessageSecurityModeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.MessageSecurityMode[](MessageSecurityModeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            MessageSecurityModeCollection clone = new MessageSecurityModeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.MessageSecurityMode)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region UserTokenTypeCollection Class
    #if (!OPCUA_EXCLUDE_UserTokenTypeCollection)
    /// <summary>
    /// A collection of UserTokenType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfUserTokenType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="UserTokenType")]
    public class UserTokenTypeCollection : List<NormeTra.UaBase.UserTokenType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public UserTokenTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public UserTokenTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public UserTokenTypeCollection(IEnumerable<NormeTra.UaBase.UserTokenType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UserTokenTypeCollection(NormeTra.UaBase.UserTokenType[] values)
        {
            if (values != null)
            {
                return new UserTokenTypeCollection(values);
            }

            return new UserTokenTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.UserTokenType[](UserTokenTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            UserTokenTypeCollection clone = new UserTokenTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.UserTokenType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SecurityTokenRequestTypeCollection Class
    #if (!OPCUA_EXCLUDE_SecurityTokenRequestTypeCollection)
    /// <summary>
    /// A collection of SecurityTokenRequestType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfSecurityTokenRequestType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SecurityTokenRequestType")]
    public class SecurityTokenRequestTypeCollection : List<NormeTra.UaBase.SecurityTokenRequestType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SecurityTokenRequestTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public SecurityTokenRequestTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public SecurityTokenRequestTypeCollection(IEnumerable<NormeTra.UaBase.SecurityTokenRequestType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator SecurityTokenRequestTypeCollection(NormeTra.UaBase.SecurityTokenRequestType[] values)
        {
            if (values != null)
            {
                return new SecurityTokenRequestTypeCollection(values);
            }

            return new SecurityTokenRequestTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.SecurityTokenRequestType[](SecurityTokenRequestTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SecurityTokenRequestTypeCollection clone = new SecurityTokenRequestTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.SecurityTokenRequestType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region NodeAttributesMaskCollection Class
    #if (!OPCUA_EXCLUDE_NodeAttributesMaskCollection)
    /// <summary>
    /// A collection of NodeAttributesMask objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfNodeAttributesMask", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NodeAttributesMask")]
    public class NodeAttributesMaskCollection : List<NormeTra.UaBase.NodeAttributesMask>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public NodeAttributesMaskCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public NodeAttributesMaskCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public NodeAttributesMaskCollection(IEnumerable<NormeTra.UaBase.NodeAttributesMask> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator NodeAttributesMaskCollection(NormeTra.UaBase.NodeAttributesMask[] values)
        {
            if (values != null)
            {
                return new NodeAttributesMaskCollection(values);
            }

            return new NodeAttributesMaskCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.NodeAttributesMask[](NodeAttributesMaskCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            NodeAttributesMaskCollection clone = new NodeAttributesMaskCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.NodeAttributesMask)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region AttributeWriteMaskCollection Class
    #if (!OPCUA_EXCLUDE_AttributeWriteMaskCollection)
    /// <summary>
    /// A collection of AttributeWriteMask objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfAttributeWriteMask", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AttributeWriteMask")]
    public class AttributeWriteMaskCollection : List<NormeTra.UaBase.AttributeWriteMask>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public AttributeWriteMaskCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public AttributeWriteMaskCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public AttributeWriteMaskCollection(IEnumerable<NormeTra.UaBase.AttributeWriteMask> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AttributeWriteMaskCollection(NormeTra.UaBase.AttributeWriteMask[] values)
        {
            if (values != null)
            {
                return new AttributeWriteMaskCollection(values);
            }

            return new AttributeWriteMaskCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.AttributeWriteMask[](AttributeWriteMaskCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            AttributeWriteMaskCollection clone = new AttributeWriteMaskCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.AttributeWriteMask)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region BrowseDirectionCollection Class
    #if (!OPCUA_EXCLUDE_BrowseDirectionCollection)
    /// <summary>
    /// A collection of BrowseDirection objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfBrowseDirection", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="BrowseDirection")]
    public class BrowseDirectionCollection : List<NormeTra.UaBase.BrowseDirection>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public BrowseDirectionCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public BrowseDirectionCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public BrowseDirectionCollection(IEnumerable<NormeTra.UaBase.BrowseDirection> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator BrowseDirectionCollection(NormeTra.UaBase.BrowseDirection[] values)
        {
            if (values != null)
            {
                return new BrowseDirectionCollection(values);
            }

            return new BrowseDirectionCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.BrowseDirection[](BrowseDirectionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            BrowseDirectionCollection clone = new BrowseDirectionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.BrowseDirection)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region BrowseResultMaskCollection Class
    #if (!OPCUA_EXCLUDE_BrowseResultMaskCollection)
    /// <summary>
    /// A collection of BrowseResultMask objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfBrowseResultMask", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="BrowseResultMask")]
    public class BrowseResultMaskCollection : List<NormeTra.UaBase.BrowseResultMask>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public BrowseResultMaskCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public BrowseResultMaskCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public BrowseResultMaskCollection(IEnumerable<NormeTra.UaBase.BrowseResultMask> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator BrowseResultMaskCollection(NormeTra.UaBase.BrowseResultMask[] values)
        {
            if (values != null)
            {
                return new BrowseResultMaskCollection(values);
            }

            return new BrowseResultMaskCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.BrowseResultMask[](BrowseResultMaskCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            BrowseResultMaskCollection clone = new BrowseResultMaskCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.BrowseResultMask)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region FilterOperatorCollection Class
    #if (!OPCUA_EXCLUDE_FilterOperatorCollection)
    /// <summary>
    /// A collection of FilterOperator objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfFilterOperator", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="FilterOperator")]
    public class FilterOperatorCollection : List<NormeTra.UaBase.FilterOperator>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public FilterOperatorCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public FilterOperatorCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public FilterOperatorCollection(IEnumerable<NormeTra.UaBase.FilterOperator> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator FilterOperatorCollection(NormeTra.UaBase.FilterOperator[] values)
        {
            if (values != null)
            {
                return new FilterOperatorCollection(values);
            }

            return new FilterOperatorCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.FilterOperator[](FilterOperatorCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            FilterOperatorCollection clone = new FilterOperatorCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.FilterOperator)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region TimestampsToReturnCollection Class
    #if (!OPCUA_EXCLUDE_TimestampsToReturnCollection)
    /// <summary>
    /// A collection of TimestampsToReturn objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfTimestampsToReturn", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TimestampsToReturn")]
    public class TimestampsToReturnCollection : List<NormeTra.UaBase.TimestampsToReturn>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public TimestampsToReturnCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public TimestampsToReturnCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public TimestampsToReturnCollection(IEnumerable<NormeTra.UaBase.TimestampsToReturn> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator TimestampsToReturnCollection(NormeTra.UaBase.TimestampsToReturn[] values)
        {
            if (values != null)
            {
                return new TimestampsToReturnCollection(values);
            }

            return new TimestampsToReturnCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.TimestampsToReturn[](TimestampsToReturnCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            TimestampsToReturnCollection clone = new TimestampsToReturnCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.TimestampsToReturn)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region HistoryUpdateTypeCollection Class
    #if (!OPCUA_EXCLUDE_HistoryUpdateTypeCollection)
    /// <summary>
    /// A collection of HistoryUpdateType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfHistoryUpdateType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="HistoryUpdateType")]
    public class HistoryUpdateTypeCollection : List<NormeTra.UaBase.HistoryUpdateType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public HistoryUpdateTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public HistoryUpdateTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public HistoryUpdateTypeCollection(IEnumerable<NormeTra.UaBase.HistoryUpdateType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator HistoryUpdateTypeCollection(NormeTra.UaBase.HistoryUpdateType[] values)
        {
            if (values != null)
            {
                return new HistoryUpdateTypeCollection(values);
            }

            return new HistoryUpdateTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.HistoryUpdateType[](HistoryUpdateTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            HistoryUpdateTypeCollection clone = new HistoryUpdateTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.HistoryUpdateType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region PerformUpdateTypeCollection Class
    #if (!OPCUA_EXCLUDE_PerformUpdateTypeCollection)
    /// <summary>
    /// A collection of PerformUpdateType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfPerformUpdateType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PerformUpdateType")]
    public class PerformUpdateTypeCollection : List<NormeTra.UaBase.PerformUpdateType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public PerformUpdateTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public PerformUpdateTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public PerformUpdateTypeCollection(IEnumerable<NormeTra.UaBase.PerformUpdateType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator PerformUpdateTypeCollection(NormeTra.UaBase.PerformUpdateType[] values)
        {
            if (values != null)
            {
                return new PerformUpdateTypeCollection(values);
            }

            return new PerformUpdateTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.PerformUpdateType[](PerformUpdateTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            PerformUpdateTypeCollection clone = new PerformUpdateTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.PerformUpdateType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region MonitoringModeCollection Class
    #if (!OPCUA_EXCLUDE_MonitoringModeCollection)
    /// <summary>
    /// A collection of MonitoringMode objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfMonitoringMode", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MonitoringMode")]
    public class MonitoringModeCollection : List<NormeTra.UaBase.MonitoringMode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public MonitoringModeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public MonitoringModeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public MonitoringModeCollection(IEnumerable<NormeTra.UaBase.MonitoringMode> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator MonitoringModeCollection(NormeTra.UaBase.MonitoringMode[] values)
        {
            if (values != null)
            {
                return new MonitoringModeCollection(values);
            }

            return new MonitoringModeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.MonitoringMode[](MonitoringModeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            MonitoringModeCollection clone = new MonitoringModeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.MonitoringMode)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region DataChangeTriggerCollection Class
    #if (!OPCUA_EXCLUDE_DataChangeTriggerCollection)
    /// <summary>
    /// A collection of DataChangeTrigger objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfDataChangeTrigger", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DataChangeTrigger")]
    public class DataChangeTriggerCollection : List<NormeTra.UaBase.DataChangeTrigger>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public DataChangeTriggerCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DataChangeTriggerCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public DataChangeTriggerCollection(IEnumerable<NormeTra.UaBase.DataChangeTrigger> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator DataChangeTriggerCollection(NormeTra.UaBase.DataChangeTrigger[] values)
        {
            if (values != null)
            {
                return new DataChangeTriggerCollection(values);
            }

            return new DataChangeTriggerCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.DataChangeTrigger[](DataChangeTriggerCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            DataChangeTriggerCollection clone = new DataChangeTriggerCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.DataChangeTrigger)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region DeadbandTypeCollection Class
    #if (!OPCUA_EXCLUDE_DeadbandTypeCollection)
    /// <summary>
    /// A collection of DeadbandType objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfDeadbandType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DeadbandType")]
    public class DeadbandTypeCollection : List<NormeTra.UaBase.DeadbandType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public DeadbandTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DeadbandTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public DeadbandTypeCollection(IEnumerable<NormeTra.UaBase.DeadbandType> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator DeadbandTypeCollection(NormeTra.UaBase.DeadbandType[] values)
        {
            if (values != null)
            {
                return new DeadbandTypeCollection(values);
            }

            return new DeadbandTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.DeadbandType[](DeadbandTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            DeadbandTypeCollection clone = new DeadbandTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.DeadbandType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region RedundancySupportCollection Class
    #if (!OPCUA_EXCLUDE_RedundancySupportCollection)
    /// <summary>
    /// A collection of RedundancySupport objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfRedundancySupport", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RedundancySupport")]
    public class RedundancySupportCollection : List<NormeTra.UaBase.RedundancySupport>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public RedundancySupportCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public RedundancySupportCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public RedundancySupportCollection(IEnumerable<NormeTra.UaBase.RedundancySupport> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RedundancySupportCollection(NormeTra.UaBase.RedundancySupport[] values)
        {
            if (values != null)
            {
                return new RedundancySupportCollection(values);
            }

            return new RedundancySupportCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.RedundancySupport[](RedundancySupportCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RedundancySupportCollection clone = new RedundancySupportCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.RedundancySupport)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ServerStateCollection Class
    #if (!OPCUA_EXCLUDE_ServerStateCollection)
    /// <summary>
    /// A collection of ServerState objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfServerState", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ServerState")]
    public class ServerStateCollection : List<NormeTra.UaBase.ServerState>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ServerStateCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ServerStateCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ServerStateCollection(IEnumerable<NormeTra.UaBase.ServerState> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ServerStateCollection(NormeTra.UaBase.ServerState[] values)
        {
            if (values != null)
            {
                return new ServerStateCollection(values);
            }

            return new ServerStateCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ServerState[](ServerStateCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ServerStateCollection clone = new ServerStateCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.ServerState)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ModelChangeStructureVerbMaskCollection Class
    #if (!OPCUA_EXCLUDE_ModelChangeStructureVerbMaskCollection)
    /// <summary>
    /// A collection of ModelChangeStructureVerbMask objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfModelChangeStructureVerbMask", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ModelChangeStructureVerbMask")]
    public class ModelChangeStructureVerbMaskCollection : List<NormeTra.UaBase.ModelChangeStructureVerbMask>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ModelChangeStructureVerbMaskCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ModelChangeStructureVerbMaskCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ModelChangeStructureVerbMaskCollection(IEnumerable<NormeTra.UaBase.ModelChangeStructureVerbMask> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ModelChangeStructureVerbMaskCollection(NormeTra.UaBase.ModelChangeStructureVerbMask[] values)
        {
            if (values != null)
            {
                return new ModelChangeStructureVerbMaskCollection(values);
            }

            return new ModelChangeStructureVerbMaskCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ModelChangeStructureVerbMask[](ModelChangeStructureVerbMaskCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ModelChangeStructureVerbMaskCollection clone = new ModelChangeStructureVerbMaskCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.ModelChangeStructureVerbMask)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region AxisScaleEnumerationCollection Class
    #if (!OPCUA_EXCLUDE_AxisScaleEnumerationCollection)
    /// <summary>
    /// A collection of AxisScaleEnumeration objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfAxisScaleEnumeration", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AxisScaleEnumeration")]
    public class AxisScaleEnumerationCollection : List<NormeTra.UaBase.AxisScaleEnumeration>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public AxisScaleEnumerationCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public AxisScaleEnumerationCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public AxisScaleEnumerationCollection(IEnumerable<NormeTra.UaBase.AxisScaleEnumeration> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AxisScaleEnumerationCollection(NormeTra.UaBase.AxisScaleEnumeration[] values)
        {
            if (values != null)
            {
                return new AxisScaleEnumerationCollection(values);
            }

            return new AxisScaleEnumerationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.AxisScaleEnumeration[](AxisScaleEnumerationCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            AxisScaleEnumerationCollection clone = new AxisScaleEnumerationCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.AxisScaleEnumeration)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ExceptionDeviationFormatCollection Class
    #if (!OPCUA_EXCLUDE_ExceptionDeviationFormatCollection)
    /// <summary>
    /// A collection of ExceptionDeviationFormat objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name="ListOfExceptionDeviationFormat", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ExceptionDeviationFormat")]
    public class ExceptionDeviationFormatCollection : List<NormeTra.UaBase.ExceptionDeviationFormat>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ExceptionDeviationFormatCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ExceptionDeviationFormatCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ExceptionDeviationFormatCollection(IEnumerable<NormeTra.UaBase.ExceptionDeviationFormat> collection) : base(collection) {}
        #endregion
        
        #region Static Implicit Operators
#if (!UAP10)
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ExceptionDeviationFormatCollection(NormeTra.UaBase.ExceptionDeviationFormat[] values)
        {
            if (values != null)
            {
                return new ExceptionDeviationFormatCollection(values);
            }

            return new ExceptionDeviationFormatCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ExceptionDeviationFormat[](ExceptionDeviationFormatCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
#endif
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ExceptionDeviationFormatCollection clone = new ExceptionDeviationFormatCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NormeTra.UaBase.ExceptionDeviationFormat)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
