#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Text;
#endregion

namespace NormeTra.UaBase
{
    #region BrowsePath Class
    #if (!OPCUA_EXCLUDE_BrowsePath)
    /// <summary>
	/// A class that describes a path.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class BrowsePath : IEncodeable, ICloneable, IFormattable
    {
        #region Private Fields
        private NodeId m_startingNode;
        private RelativePath m_relativePath;
        #endregion

        #region Public Constructor
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public BrowsePath()
        {
            Initialize();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            m_startingNode = null;
            m_relativePath = new RelativePath();
        }
        #endregion
        
        #region Public Properties
        /// <summary>
		/// Storage for the StartingNode property.
        /// </summary>
        [DataMember(Name = "StartingNode", IsRequired = false, Order = 1)]
        public NodeId StartingNode
        {
            get { return m_startingNode;  }
            set { m_startingNode = value; }
        }

        /// <summary>
		/// Storage for the RelativePath property.
        /// </summary>
        [DataMember(Name = "RelativePath", IsRequired = false, Order = 2)]
        public RelativePath RelativePath
        {
            get { return m_relativePath;  }
            set { m_relativePath = value; }
        }
        #endregion
        
        #region Virtual IEncodeable Methods
        /// <summary cref="IEncodeable.TypeId" />
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.BrowsePath; }
        }

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.BrowsePath_Encoding_DefaultBinary; }
        }

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.BrowsePath_Encoding_DefaultXml; }
        }

        /// <summary cref="IEncodeable.Encode(IEncoder)" />
		public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("StartingNode", StartingNode);
            encoder.WriteEncodeable("RelativePath", this.RelativePath, typeof(RelativePath));

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
		public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            StartingNode = decoder.ReadNodeId("StartingNode");
            this.RelativePath = (RelativePath)decoder.ReadEncodeable("RelativePath", typeof(RelativePath));

            decoder.PopNamespace();
        }
        
        /// <summary cref="IEncodeable.IsEqual" />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            BrowsePath value = encodeable as BrowsePath;

            if (value == null)
            {
                return false;
            }
            
            if (!TypeUtils.IsEqual(m_startingNode, value.m_startingNode))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_relativePath, value.m_relativePath))
            {
                return false;
            }

            return true;
        }
        #endregion
        
        #region ICloneable Members

        /// <summary cref="ICloneable.Clone" />
        public virtual object Clone()
        {
            BrowsePath clone = (BrowsePath)this.MemberwiseClone();

            clone.m_startingNode = (NodeId)TypeUtils.Clone(m_startingNode);
            clone.m_relativePath = (RelativePath)TypeUtils.Clone(m_relativePath);

            return clone;
        } 
        #endregion
        
        #region User Data
        public object UserData { get; set; }
        #endregion

        #region IFormattable Member

        /// <summary>
        /// Creates a display version of the browse path.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the browse path as a string.
        /// </summary>
        /// <param name="format">Must be null or empty.</param>
        /// <exception cref="FormatException"></exception>
        /// <returns>Formatted string</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!string.IsNullOrEmpty(format))
            {
                throw new FormatException(
                    "The format string is not supported. '" + format + "'");
            }

            StringBuilder buffer = new StringBuilder();
            buffer.Append(StartingNode);
            buffer.Append("->");

            foreach (RelativePathElement element in RelativePath.Elements)
            {
                if (!element.IsInverse && element.ReferenceTypeId == ReferenceTypeIds.HierarchicalReferences)
                {
                    buffer.Append('/');
                }
                else if (!element.IsInverse && element.ReferenceTypeId == ReferenceTypeIds.Aggregates)
                {
                    buffer.Append('.');
                }
                else
                {
                    buffer.Append('<');

                    if (element.IsInverse)
                    {
                        buffer.Append('!');
                    }

                    buffer.Append(element.ReferenceTypeId);
                    buffer.Append('>');
                }

                buffer.Append(element.TargetName);
            }

            return buffer.ToString();
        }

        #endregion
    }
    #endif
    #endregion
}
