namespace CalreTra.TcDriveManagerLib
{
    using Privalix.TcDriveCommon.Unit;
    using CalreTra.TcBaseData;
    using CalreTra.TcDriveBase;
    using CalreTra.TcDriveBase.Models;

    /// <summary>
    /// the result
    /// </summary>
    public class AxisMainResult
    {



        /// <summary>
        /// the drive gear ratio of feedback 1
        /// </summary>
        public GearRatio DrvGearRatioFb1 { get;  internal set; }


        /// <summary>
        /// the NCPosScaling
        /// </summary>
        public ScalingFactor NcPosScaling { get; internal set; }

        /// <summary>
        /// the ncVelocityScaling factor
        /// </summary>
        public double NcVeloScaling { get; internal set; }

        /// <summary>
        /// the nc encoder mask
        /// </summary>
        public ulong NcEncMask { get; internal set; }

        /// <summary>
        /// the nc encoder sub-mask
        /// </summary>
        public ulong NcEncSubMask { get; internal set; }

        /// <summary>
        /// the nc modulo value
        /// </summary>
        public double? NcEncModuloFactor { get; internal set; }

        /// <summary>
        /// the ncReference system 
        /// </summary>
        public uint NcEncReferenceSystem { get; internal set; }

        /// <summary>
        /// the nc offset
        /// </summary>
        public double? NcEncOffset { get; internal set; }

        /// <summary>
        /// the nc encoder soft end min control
        /// </summary>
        public NcAxisDefTypeEncoderEncParamSoftEndMinControl NcEncSoftEndMinControl { get; internal set; }

        /// <summary>
        /// the nc encoder soft enc max control 
        /// </summary>
        public NcAxisDefTypeEncoderEncParamSoftEndMaxControl NcEncSoftEndMaxControl { get; internal set; }


        /// <summary>
        /// the mc encoder mask
        /// </summary>
        public int McEncMask { get; internal set; }


        /// <summary>
        /// the value of the absolute nc encoder reference system
        /// </summary>
        public static readonly uint AbsoluteNcEncReferenceSystem  = 1;


        /// <summary>
        /// the mc velocity scaling
        /// </summary>
        public double McVeloScaling { get; internal set; }
    }
}
