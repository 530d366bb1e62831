namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Bereitsteller grundlegender Konsanten
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Minimaler Wert für den logarithmischen Scala
        /// </summary>
        internal const double MinLogVal = -324;

        /// <summary>
        /// Größe des Empfindlichen nahen Bereiches eines Graphen.
        /// </summary>
        public const int CursorHitDelta = 10;

        /// <summary>
        /// Größe des Empfindlichen nahen Bereichen eines Graphens
        /// </summary>
        public const float CursorHitDeltaF = 10;
    }
}
