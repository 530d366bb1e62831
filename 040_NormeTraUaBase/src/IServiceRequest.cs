/*
 * Service requests are encodeable, cloneable and carry a settable RequestHeader.
 */
namespace NormeTra.UaBase
{
    using System;

    public interface IServiceRequest : IEncodeable, ICloneable
    {
        RequestHeader RequestHeader { get; set; }
    }
}
