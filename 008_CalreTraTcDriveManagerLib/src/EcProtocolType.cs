namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// CoE variants are 10 to 13, CoE_Unknown is 100 and SoE comes after all of them, so a CoE
    /// check can test the range from CoE_DS402 up to SoE (or up to 100).
    /// </summary>
    public enum EcProtocolType
    {
        Unknown = 0,

        CoE_DS402 = 10,
        CoE_MDP742 = 11,
        CoE_MDP703 = 12,
        CoE_MDPZero = 13,
        CoE_Unknown = 100,
        FoE = 101,
        AoE = 102,

        SoE = 200,
        // Names of the drive manager's pages that no member above stands for.
        ElbGsv = 1200,
    }
}
