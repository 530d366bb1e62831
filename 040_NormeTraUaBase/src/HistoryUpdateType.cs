/*
 * Numbered history update kinds, serialized as data contract members in the OPC UA types
 * namespace.
 */
namespace NormeTra.UaBase
{
    using System.Runtime.Serialization;

    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum HistoryUpdateType
    {
        /// <summary>
        /// Each wire name adds the number to the member name, as in Insert_1.
        /// </summary>
        [EnumMember(Value="Insert_1")]
        Insert = 1,
        [EnumMember(Value="Replace_2")]
        Replace = 2,
        [EnumMember(Value="Update_3")]
        Update = 3,
        [EnumMember(Value="Delete_4")]
        Delete = 4
    }
}
