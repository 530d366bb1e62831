namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// SoE is 1, CoE variants are 10 to 13 and CoE_Unknown is 100, so a CoE check can test that
    /// range.
    /// </summary>
    public enum EcProtocolType
    {
        Unknown = 0,

        SoE = 1,

        CoE_DS402 = 10,
        CoE_MDP742 = 11,
        CoE_MDP703 = 12,
        CoE_MDPZero = 13,
        CoE_Unknown = 100,
        FoE = 101,
        AoE = 102,
    }
}
