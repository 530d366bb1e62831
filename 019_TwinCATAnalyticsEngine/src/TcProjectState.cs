namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// The engine's project states as its members compare them with their integer ProjectState
    /// (the values of AlyEngineState): Config while the network is edited, Prepared while a run
    /// starts, Process while it runs.
    /// </summary>
    public static class TcProjectState
    {
        public const int Config = (int)AlyEngineState.Config;
        public const int Prepared = (int)AlyEngineState.Start;
        public const int Process = (int)AlyEngineState.Run;
    }
}
