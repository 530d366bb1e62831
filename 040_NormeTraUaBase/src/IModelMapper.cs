/*
 * Maps model instances to handles, and reads or writes values as DataValue through a mapping;
 * SetValue returns a bool.
 */
namespace NormeTra.UaBase
{
    using NormeTra.UaSchema;

    public interface IModelMapper
    {
        ModelHandle GetModelHandle(StringTable namespaceUris, object instance);

        DataValue GetValue(IMapperContext context, ModelMapping mapping);

        bool SetValue(IMapperContext context, ModelMapping mapping, DataValue value);
    }
}
