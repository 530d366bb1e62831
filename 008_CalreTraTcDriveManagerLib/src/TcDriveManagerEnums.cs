using CalreTra.TcDriveBase;
using System;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Being a struct, a default instance has all fields zero and false, not the constructor
    /// defaults of 1 and 20. Only explicit construction applies those.
    /// </summary>
    public struct TcDM2BodeplotSignalGeneratorSettings
    {
        public bool Smoothing { get; set; }
        public uint SmoothingDiameter { get; set; }
        public uint MaxStepsPerResponse { get; set; }

        /// <summary>
        /// With this structure Settings for Sine SweepCreator can be setl.
        /// </summary>
        /// <param name="bSmoothing">Enables the smoothing in the time-domain with the following parameters. 
        /// TRUE: Smoothing is enabled, FALSE: Smoothing is disabled</param>
        /// <param name="fSmoothingDiameter">Length of the smoothing. Diameter of  the smoothing section.
        /// This width has to be an integer multiple of the tracking-period</param>
        /// <param name="fMaxStepsPerResponse">The maximum amout of measurement steps for one response in all ranges.
        /// The generator only takes into account the responses of the left side for the calculation. The maximum amount of steps 
        /// can be multiplied by two to get the maximum amount of steps of both sides.    
        /// It is the user responsibility to only configure sensible values.
        /// Note: This setting has no influence on the result, but prevents the creation of testsignals with a high number of points.
        /// In that such a high number of points, there is no benefit for better resulting results, but causes that the calculation is slow and the DC DM2Bodeplot does not display it anymore.
        /// </param>
        public TcDM2BodeplotSignalGeneratorSettings(bool bSmoothing = false, 
                                                    uint fSmoothingDiameter = 1, 
                                                    uint fMaxStepsPerResponse = 20) 
        {
            this.Smoothing = bSmoothing;
            this.SmoothingDiameter = fSmoothingDiameter;
            this.MaxStepsPerResponse = fMaxStepsPerResponse;
        }
    }

    /// <summary>
    /// All characteristics may be absent. Bandwidth is nullable and the margin tuples are null
    /// until set, each holding a frequency and value pair.
    /// </summary>
    public struct TcDM2BodePlotCharacteristics
    {
        /// <summary>
        /// Bandwidth at Z=-Y [Hz]
        /// </summary>
        public double? Bandwidth { get; set; }
        /// <summary>
        /// Sample Point GM Frequency: ω180, Value GM: 1/|Y(jω180°)|, Frequency unit: rad/s, Gain unit:dB
        /// </summary>
        public Tuple<double, double> GainMargin { get; set; }
        /// <summary>
        /// Sample Point PM: ωgc, Value PM: Y(jωgc), Frequency unit: rad/s, Phase unit: °, 
        /// </summary>
        public Tuple<double, double> PhaseMargin { get; set; }
    }

    public class TcDM2ScopeGraphLineStyle
    {
        public int LineColorValue;

        /// <summary>
        /// Line width starts at 1 while colour and dash style start at their zero defaults.
        /// </summary>
        public float linewidth = 1f;

        public TcDM2ScopeDashStyle dashsytle;
    }

    public class TcDM2PlotLegend
    {
        public string Label { get; set; }
        public int LabelColorValue { get; set; }
        public bool HasMarks { get; set; }
        public double MarkHeight { get; set; }
        public double MarkWidth { get; set; }
        public int MarkColorValue { get; set; }
        public int LineColorValue { get; set; }
        public double LineThickness { get; set; }
        public TcDM2ScopeDashStyle LineDashStyle { get; set; }
        /// <summary>
        /// Virtual so derived legends can tie visibility to their own graph state.
        /// </summary>
        public virtual bool IsGraphVisible { get; set; }
    }

    /// <summary>
    /// Describes one connected position feedback, optionally with a motor type and nameplate.
    /// </summary>
    public class ConnectedFeedback
    {
        public int nConnect { get; set; }
        public AbsolutePositionInterfaceType AbsPositionInterface { get; set; }
        public bool IsDefault { get; set; }
        public bool IsRotary { get; set; }
        public NAMEPLATE ElectronicNameplate { get; set; }
        public DMMotorType DMMotorType { get; set; }
        public DMFeedbackType DMFeedbackType { get; set; }

        /// <summary>
        /// Builds "Interface:X;Rotary" or "Linear", then appends feedback and motor order codes
        /// only when the type, its database entry and a non-empty order code are all present.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Culture.Strings.Interface + ":" + this.AbsPositionInterface.ToString() + ";");
            sb.Append(this.IsRotary ? Culture.Strings.Rotary : Culture.Strings.Linear);
            // The cast reaches OrderCode through the ElementBaseType base of the feedback database
            // type.
            if (this.DMFeedbackType != null && this.DMFeedbackType.DatabaseType != null
                && !string.IsNullOrEmpty(((ElementBaseType)this.DMFeedbackType.DatabaseType).OrderCode))
            {
                sb.AppendFormat(";" + Culture.Strings.Type + ":{0}", ((ElementBaseType)this.DMFeedbackType.DatabaseType).OrderCode);
            }
            if (this.DMMotorType != null && this.DMMotorType.DatabaseType != null
                && !string.IsNullOrEmpty(this.DMMotorType.DatabaseType.OrderCode))
            {
                sb.AppendFormat(";" + Culture.Strings.Motor + ":{0}", this.DMMotorType.DatabaseType.OrderCode);
            }
            return sb.ToString();
        }
    }

    internal class FeedbackInfo
    {
        internal AbsolutePositionInterfaceType AbsItf;
        internal RelativePositionInterfaceType RelativeItf;
        internal bool IsRotary;
    }
}
