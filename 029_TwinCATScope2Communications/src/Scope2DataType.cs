/*
 * Numbers the sample data types: VOID is 0 and the implicit members count up from BIT = 1 to IMAGE
 * = 14, while STRING_VAR is set apart at 128; a member inserted before IMAGE would shift every
 * later number.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum Scope2DataType : uint
    {
        VOID = 0x00000000,
        BIT,
        INT16,
        INT32,
        INT64,
        INT8,
        REAL32,
        REAL64,
        UINT16,
        UINT32,
        UINT64,
        UINT8,
        BIT_ARRAY_8,
        STRING_255,
        IMAGE,
        STRING_VAR     = 128
    }
}
