/*
 * Looks up a data type's encoding node id and its structure fields by data type id.
 */
namespace NormeTra.UaBase
{
    public interface IDefinitionHelper
    {
        NodeId EncodingId(NodeId dataTypeId, QualifiedName encodingName);

        StructureFieldDataTypeCollection StructureFields(NodeId dataTypeId);
    }
}
