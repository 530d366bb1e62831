using System.ServiceModel;

namespace NormeTra.UaBase
{   
    /// <summary>
    /// A WCF message for sending all UA requests.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public class InvokeServiceMessage
    {        
        /// <summary>
        /// Gets or sets the request part of the message.
        /// </summary>
        /// <value>The invoke service request.</value>
        [MessageBodyMember(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", Order=0)]
        public byte[] InvokeServiceRequest;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeServiceMessage"/> class.
        /// </summary>
        public InvokeServiceMessage()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeServiceMessage"/> class.
        /// </summary>
        /// <param name="InvokeServiceRequest">The invoke service request.</param>
        public InvokeServiceMessage(
			byte[] InvokeServiceRequest)
        {
            // The array is stored by reference, not copied. With IsWrapped=false the field is the
            // body element itself, named after the field in the given namespace, so renaming the
            // field changes what goes on the wire.
            this.InvokeServiceRequest = InvokeServiceRequest;
        }
    }

    /// <summary>
    /// A WCF message for return all UA responses.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public class InvokeServiceResponseMessage
    {        
        /// <summary>
        /// Gets or sets the response part of the message.
        /// </summary>
        /// <value>The invoke service response.</value>
        [MessageBodyMember(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", Order=0)]
        public byte[] InvokeServiceResponse;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeServiceResponseMessage"/> class.
        /// </summary>
        public InvokeServiceResponseMessage()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeServiceResponseMessage"/> class.
        /// </summary>
        /// <param name="InvokeServiceResponse">The invoke service response.</param>
        public InvokeServiceResponseMessage(
			byte[] InvokeServiceResponse)
        {
            // As with the request, the field name and namespace form the body element, and the
            // array is kept by reference.
            this.InvokeServiceResponse = InvokeServiceResponse;
        }
    }
}
