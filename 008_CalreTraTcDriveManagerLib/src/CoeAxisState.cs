namespace CalreTra.TcDriveManagerLib
{
    // Resharper disable InconsistentNaming
    public enum CoeAxisState
    {
        /// <summary>
        /// Mirrors AXIS NOT READY
        /// </summary>
        NotReady = ( 0 ),

        /// <summary>
        /// Mirrors AXIS READY
        /// </summary>
        AxisReady = ( 1 ),

        /// <summary>
        /// Mirrors AXIS_OP
        /// </summary>
        AxisOp = ( 1 << 0 ) | ( 1 << 1 ) | ( 1 << 2 ),

        /// <summary>
        ///  Mirrors AXIS NOT READY | CoeUnorderedAxisStateBitPos.ErrorMode
        /// </summary>
        NotReadyWithError = ( 0 ) | ( 1 << 3 ),

        /// <summary>
        /// Mirrors AXIS_OP | CoeUnorderedAxisStateBitPos.ErrorMode
        /// </summary>
        AxisOpWithError = ( 1 << 0 ) | ( 1 << 1 ) | ( 1 << 2 ) | ( 1 << 3 )

    }
}
