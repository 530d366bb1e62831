/*
 * Scope data types with codes 0 to 14, and STRING_VAR set apart at 128.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum DMScopeWrapperDataType
    {
        VOID = 0,
        BIT = 1,
        INT16 = 2,
        INT32 = 3,
        INT64 = 4,
        INT8 = 5,
        REAL32 = 6,
        REAL64 = 7,
        UINT16 = 8,
        UINT32 = 9,
        UINT64 = 10,
        UINT8 = 11,
        BIT_ARRAY_8 = 12,
        STRING_255 = 13,
        IMAGE = 14,
        STRING_VAR = 128
    }
}
