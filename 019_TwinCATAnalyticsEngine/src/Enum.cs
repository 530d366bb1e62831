using System;


namespace TwinCAT.Analytics.Engine
{
    #region AlyEngineState
    public enum AlyEngineState
    {
        /// <summary>
        /// Initial state
        /// </summary>
        Init = 0x00000000,
        Config = 0x00000001,
        /// <summary>
        /// Loading 
        /// </summary>
        Load = 0x00000002,

        /// <summary>
        /// Saving
        /// </summary>
        Save = 0x00000003,

        /// <summary>
        /// Start 
        /// </summary>
        Start = 0x0000000A,
        /// <summary>
        /// Engine is running; Start (0x0A) and Run (0x0B) are adjacent.
        /// </summary>
        Run = 0x0000000B,
        /// <summary>
        /// Stop
        /// </summary>
        Stop = 0x00000014,
        /// <summary>
        /// Engine is stopped
        /// </summary>
        Stopped = 0x00000015,

        /// <summary>
        /// Error is the last numeric value; the other phases step by ten from Start (0x0A), Stop
        /// (0x14), so new states fit between without renumbering.
        /// </summary>
        Error = 0x0000001E
    }
    #endregion AlyEngineState

    #region DynamicDataAreaSymbolType
    public enum DynamicDataAreaSymbolType
    {
        Single,
        Array
    };
    #endregion DynamicDataAreaSymbolType

    #region EALYDATATYPE
    public enum EAlyDataType
    {
        /// <summary>
        /// Not initialized
        /// </summary>
        NotInitialized = 0,
        /// <summary>
        /// Members after NotInitialized are numbered implicitly from 1, so inserting or reordering
        /// shifts every later value.
        /// </summary>
        BOOL_,
        BYTE_,
        WORD_,
        DWORD_,
        SINT_,
        USINT_,
        INT_,
        UINT_,
        DINT_,
        UDINT_,
        LINT_,
        ULINT_,
        REAL_,
        LREAL_,
        LWORD_
    }
    #endregion EALYDATATYPE

    #region LinkMode
    public enum LinkMode
    {
        None,
        /// <summary>
        /// Source reads hardware into the engine; Sink writes engine values back out.
        /// </summary>
        Source,	// HW to Engine
        Sink	// Engine to HW
    };
    #endregion LinkMode
}
