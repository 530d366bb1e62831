using System;

namespace NormeTra.UaBase
{
	#region AnonymousIdentityToken Class
	/// <summary>
	/// A token representing an anonymous user.
	/// </summary>
	#if !NET_1_1 && !NET_1_0
	[System.Runtime.Serialization.DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	#endif
	public class AnonymousIdentityToken : UserIdentityToken
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public AnonymousIdentityToken()
		{
			Initialize();
		}

		#if !NET_1_1 && !NET_1_0
		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		private void Initialize(System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
		}
		#endif

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
		}
		#endregion
		
		#region Public Overrides
		/// <summary>
		/// Gets the id of the data type.
		/// </summary>
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AnonymousIdentityToken; }
		}

		/// <summary>
		/// Gets the id of the default binary encoding for the type.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AnonymousIdentityToken_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// Gets the id of the default Xml encoding for the type.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AnonymousIdentityToken_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object to a message.
		/// </summary>
		/// <param name="encoder">The encoder to use.</param>
		/// <exception cref="System.Exception">Thrown if any encoding error occurs.</exception>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object from a message.
		/// </summary>
		/// <param name="decoder">The decoder to use.</param>
		/// <exception cref="System.Exception">Thrown if any decoding error occurs.</exception>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");			
			decoder.PopNamespace();
		}
		
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}
			
			AnonymousIdentityToken value = encodeable as AnonymousIdentityToken;
			
			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		/// <returns>A deep copy of the object.</returns>
		public override object Clone()
		{
			AnonymousIdentityToken clone = (AnonymousIdentityToken)base.Clone();
			return clone;
		}
		#endregion
	}
	#endregion
}
