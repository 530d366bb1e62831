namespace TwinCAT.XAE
{
    /// <summary>
    /// Defines unique constants to identify process specific trace sources
    /// </summary>
    /// <remarks>Do not use the ID space below 10000 - that is reserved for the VS3X Framework</remarks>
    public enum XaeTraceSourceID
    {

        VSX = 10000,
        /// <summary>
        /// Unnumbered members continue from the previous one, so AutomationInterface is 10001 and
        /// PlcCommands 10011.
        /// </summary>
        AutomationInterface,
        Plc = 10010,
        PlcCommands,
        SymFileCreator,
        GlobalFind,
        VsxCCW,
        DCO,
        /// <summary>
        /// PlcEditor is 10016. Members added after it must stay below Safety at 10020.
        /// </summary>
        PlcEditor,

        //Unique SMX IDs
        Safety = 10020


    }


}
