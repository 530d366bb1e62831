/*
 * Exposes the IServerBase that a service host works with.
 */
namespace NormeTra.UaBase
{
    public interface IServiceHostBase
    {
        IServerBase Server { get; }
    }
}
