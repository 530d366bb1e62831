/*
 * Service responses are encodeable, cloneable and carry a settable ResponseHeader.
 */
namespace NormeTra.UaBase
{
    using System;

    public interface IServiceResponse : IEncodeable, ICloneable
    {
        ResponseHeader ResponseHeader { get; set; }
    }
}
