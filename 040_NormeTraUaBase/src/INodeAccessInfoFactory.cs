/*
 * Builds an INodeAccessInfo from the schema's NodeAccessInfo description.
 */
namespace NormeTra.UaBase
{
    public interface INodeAccessInfoFactory
    {
        INodeAccessInfo NodeAccessInfoFromShema(NormeTra.UaSchema.NodeAccessInfo nodeAccessInfo);
    }
}
