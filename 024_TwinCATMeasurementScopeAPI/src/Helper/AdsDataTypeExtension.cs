/*
 * Translates ADS data type ids into two other type sets, the database parameter types of the
 * command block and the scope's own data types, and gives how many bytes a value of each type
 * takes in the database. Each of the three extension methods is a standalone switch with no shared
 * state, so they can be called in any order. The three mappings do not cover the same ids: strings
 * and binary data have a parameter type but no database size and no scope type, so callers that
 * combine them must expect empty, zero or void results for the same input.
 */
using static TF6420DBSrv.ADSCommunication.Tc3_Lib_FBs.FB_PLCDBCmd;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// AdsDataType extension class
    /// </summary>
    internal static class AdsDataTypeExtension
    {
        /*
         * A change of this could require a recreation of a measurement
         */

        /// <summary>
        /// Tc3_Lib_FBs.FB_PLCDBCmd.E_ExpParameterType from an <see cref="AdsDatatypeId"/>
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns>E_ExpParameterType or none</returns>
        internal static E_ExpParameterType ToDbDataType(this AdsDatatypeId DataType)
        {
            // Maps each ADS id to one parameter type; signed and unsigned 8-bit ids both land on
            // the single byte type, so the sign is not carried into the database.
            switch (DataType)
            {
                // VOID gives the same empty result as the default branch, so a caller cannot tell
                // a void type from an id this switch does not list.
                case AdsDatatypeId.ADST_VOID:
                    return E_ExpParameterType.ePT_Empty;
                case AdsDatatypeId.ADST_INT8:
                case AdsDatatypeId.ADST_UINT8:
                    return E_ExpParameterType.ePT_Byte;
                case AdsDatatypeId.ADST_INT16:
                    return E_ExpParameterType.ePT_Int16;
                case AdsDatatypeId.ADST_UINT16:
                    return E_ExpParameterType.ePT_UInt16;
                case AdsDatatypeId.ADST_INT32:
                    return E_ExpParameterType.ePT_Int32;
                case AdsDatatypeId.ADST_UINT32:
                    return E_ExpParameterType.ePT_UInt32;
                case AdsDatatypeId.ADST_INT64:
                    return E_ExpParameterType.ePT_Int64;
                case AdsDatatypeId.ADST_UINT64:
                    return E_ExpParameterType.ePT_UInt64;
                case AdsDatatypeId.ADST_REAL32:
                    return E_ExpParameterType.ePT_Single;
                case AdsDatatypeId.ADST_REAL64:
                    return E_ExpParameterType.ePT_Double;
                // BIGTYPE values are stored as raw binary, with no size given by GetDbSize.
                case AdsDatatypeId.ADST_BIGTYPE:
                    return E_ExpParameterType.ePT_Binary;
                case AdsDatatypeId.ADST_STRING:
                    return E_ExpParameterType.ePT_STRING;
                case AdsDatatypeId.ADST_WSTRING:
                    return E_ExpParameterType.ePT_WSTRING;
                case AdsDatatypeId.ADST_BIT:
                    return E_ExpParameterType.ePT_Bool;
                // ADST_MAXTYPES is the only id that yields the DateTime parameter type.
                case AdsDatatypeId.ADST_MAXTYPES:
                    return E_ExpParameterType.ePT_DateTime;
                // Any id not listed above, for example a 24-bit or 16-bit string type, falls back
                // to the empty parameter type.
                default:
                    return E_ExpParameterType.ePT_Empty;
            }
        }


        /// <summary>
        /// Size of AdsDataType in DB
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns></returns>
        internal static uint GetDbSize(this AdsDatatypeId DataType)
        {
            // Gives the fixed byte width of a value in the database, e.g. REAL32 gives 4 and
            // UINT64 gives 8.
            switch (DataType)
            {
                case AdsDatatypeId.ADST_INT16:
                case AdsDatatypeId.ADST_UINT16:
                    return 2;
                case AdsDatatypeId.ADST_INT32:
                case AdsDatatypeId.ADST_REAL32:
                case AdsDatatypeId.ADST_UINT32:
                    return 4;
                case AdsDatatypeId.ADST_REAL64:
                case AdsDatatypeId.ADST_INT64:
                case AdsDatatypeId.ADST_UINT64:
                    return 8;
                // A single BIT takes a whole byte here, the same as the 8-bit integers.
                case AdsDatatypeId.ADST_INT8:
                case AdsDatatypeId.ADST_UINT8:
                case AdsDatatypeId.ADST_BIT:
                    return 1;
                // Strings, wide strings, BIGTYPE, VOID and all other ids give 0, so a 0 result
                // marks a type with no fixed width in this table.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// converts a <see cref="AdsDatatypeId"/> to a scope data type
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns><see cref="Scope2DataType"/></returns>
        internal static Scope2DataType ToScopeDataType(this AdsDatatypeId DataType)
        {
            // Maps only the numeric and bit ids one to one onto scope types; text and binary ids
            // have no scope counterpart.
            switch (DataType)
            {
                case AdsDatatypeId.ADST_INT8:
                    return Scope2DataType.INT8;
                case AdsDatatypeId.ADST_UINT8:
                    return Scope2DataType.UINT8;
                case AdsDatatypeId.ADST_INT16:
                    return Scope2DataType.INT16;
                case AdsDatatypeId.ADST_UINT16:
                    return Scope2DataType.UINT16;
                case AdsDatatypeId.ADST_INT32:
                    return Scope2DataType.INT32;
                case AdsDatatypeId.ADST_UINT32:
                    return Scope2DataType.UINT32;
                case AdsDatatypeId.ADST_INT64:
                    return Scope2DataType.INT64;
                case AdsDatatypeId.ADST_UINT64:
                    return Scope2DataType.UINT64;
                case AdsDatatypeId.ADST_REAL32:
                    return Scope2DataType.REAL32;
                case AdsDatatypeId.ADST_REAL64:
                    return Scope2DataType.REAL64;
                case AdsDatatypeId.ADST_BIT:
                    return Scope2DataType.BIT;
                // STRING, WSTRING, BIGTYPE, VOID and every other unlisted id become VOID.
                default:
                    return Scope2DataType.VOID;
            }
        }
    }
}
