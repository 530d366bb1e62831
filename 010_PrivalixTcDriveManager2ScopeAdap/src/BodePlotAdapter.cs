using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib;

namespace Privalix.TcDriveManager2.ScopeAdapter
{
    /// <summary>
    /// Bode plot of the drive manager: keeps the record sets (frequency responses), the markers
    /// and comments, finds bandwidth, gain and phase margins of a set and exports the plot. The
    /// measurement itself runs in the drive, which nothing here reaches, so StartPlot reports that
    /// it did not start.
    /// </summary>
    public class BodePlotAdapter : ITcDM2BodePlot
    {
        #region Properties

        public TcDM2BodeplotMode BodeplotMode { get; set; }

        public bool MechanicResponseIncluded { get; set; }
        public bool MechanicResponseVeloTorqueGainCorrectionFactorCalculatedAutomatically { get; set; }
        public double MechanicResponseVeloTorqueGainCorrectionFactor { get; set; }

        /// <summary>
        /// Four marker slots, all the same red; a marker index beyond three has no color entry
        /// here.
        /// </summary>
        public static readonly Color[] MarkerColors = new Color[] { Color.FromArgb(239, 0, 0), Color.FromArgb(239, 0, 0), Color.FromArgb(239, 0, 0), Color.FromArgb(239, 0, 0) };
        /// <summary>
        /// Six default colors for Bode sets; a set index of six or more falls outside this array
        /// and needs wrapping or its own color.
        /// </summary>
        public static readonly Color[] BodeSetColors = new Color[] { Color.Black,           Color.FromArgb(239, 0, 0),      Color.FromArgb(102, 102, 102),  Color.FromArgb(000, 128, 000), Color.FromArgb(239, 141, 141),   Color.FromArgb(000, 000, 255) };

        public object BodeEditorCtrl { get; set; }
        // Measurement properties
        public AmsNetId TargetAbsoluteAmsNetId { get; set; }
        public uint AxisId { get; set; }
        public uint DynContainerId { get; set; }
        public bool CheckDriveLimitations { get; set; }
        public uint FrequencySteps { get; set; }
        public uint MinFrequency { get; set; }
        public uint MaxFrequency { get; set; }
        public double VelocitySignalAmplitude { get; set; }
        public double VelocityBaseAmplitude { get; set; }
        /// <summary>
        /// Getter only and never assigned in this class, so it stays null unless a derived class
        /// sets a backing value.
        /// </summary>
        public Dictionary<TcDM2BodeplotSignalGenerator, TcDM2BodeplotSignalGeneratorSettings> SignalGeneratorSettings { get; } =
            Enum.GetValues(typeof(TcDM2BodeplotSignalGenerator)).Cast<TcDM2BodeplotSignalGenerator>().ToDictionary(g => g, g => new TcDM2BodeplotSignalGeneratorSettings());
        public double PositionMonitoringWindow { get; set; }
        public double UserDeadTime { get; set; }
        public double MeasureTime { get; set; }
        public double SettingTime { get; set; }
        // Scope properties
        public bool AutoScale { get; set; }
        public TcDM2BodeplotTraceLevel TraceLevel { get; set; }
        public TcDM2BodeplotSignalGenerator SignalGenerator { get; set; }
        public TcDM2BodeplotVelocityAmplitudeScalingMode VelocityAmplitudeScalingMode { get; set; }
        public bool DoCheckTimeout { get; set; }
        public TcDM2BodeplotError BodePlotError { get; set; }
        #endregion

        /// <summary>A record set of the plot: its frequency response and how it is shown.</summary>
        protected class BodeSet
        {
            public string Name;
            public string Comment;
            public Color Color;
            public int Visibility;
            public DMAutotuningBodePlotFrequencyResponseWrapper Response;
        }

        /// <summary>A marker at a frequency.</summary>
        protected class BodeMarker
        {
            public double Frequency;
            public string Name;
            public string Title;
            public Color Color = MarkerColors[0];
            public System.Drawing.Drawing2D.DashStyle LineStyle;
            public int Visibility = 1;
        }

        protected readonly List<BodeSet> sets = new List<BodeSet>();
        protected readonly List<BodeMarker> markers = new List<BodeMarker>();
        private Color? defaultSetColor;
        private int defaultSetVisibility = 1;
        private string comment;

        #region Methods

        /// <summary>Adds a record set with the default color and visibility (the set colors in turn without one).</summary>
        protected void AddBodeSet(DMAutotuningBodePlotFrequencyResponseWrapper response, string sName)
        {
            sets.Add(new BodeSet
            {
                Name = string.IsNullOrEmpty(sName) ? "Bode " + (sets.Count + 1) : sName,
                Color = defaultSetColor ?? BodeSetColors[sets.Count % BodeSetColors.Length],
                Visibility = defaultSetVisibility,
                Response = response
            });
        }

        /// <summary>The open-loop points of a set, frequency ascending, the phase unwrapped so that it runs on below -180 degrees.</summary>
        private List<BodeResultValue> OpenLoop(int setIdx)
        {
            var points = sets[setIdx].Response.FrequencyResponse.OrderBy(v => v.fFrequency).Select(v => new BodeResultValue { fFrequency = v.fFrequency, fOpenLoopGain = v.fOpenLoopGain, fOpenLoopPhase = v.fOpenLoopPhase }).ToList();
            for (int i = 1; i < points.Count; i++)
                points[i].fOpenLoopPhase -= 360 * Math.Round((points[i].fOpenLoopPhase - points[i - 1].fOpenLoopPhase) / 360);
            return points;
        }

        #region Public

        /// <summary>
        /// Throws instead of releasing anything, so a using block or explicit dispose on this type
        /// ends in an exception.
        /// </summary>
        public void Dispose()
        {
            sets.Clear();
            markers.Clear();
        }


        public void ResetPlot()
        {
            sets.Clear();
            markers.Clear();
            comment = null;
            BodePlotError = TcDM2BodeplotError.None;
        }


        public void RemoveBodeSet(int nIndex)
        {
            sets.RemoveAt(nIndex);
        }

        public void SetBodeSetColor(int setIdx, Color color)
        {
            sets[setIdx].Color = color;
        }


        public void SetDefaultBodeSetColor(Color color)
        {
            defaultSetColor = color;
        }


        public void SetBodeSetVisibility(int setIdx, int visibilityMode)
        {
            sets[setIdx].Visibility = visibilityMode;
        }

        public void SetDefaultBodeSetVisibility(int visibilityMode)
        {
            defaultSetVisibility = visibilityMode;
        }


        public int GetBodeSetCount()
        {
            return sets.Count;
        }


        /// <summary>The excitation current is measured with the plot in the drive; without a measurement there is none.</summary>
        public bool GetExcitationCurrent(out double maxCurrent, out double meanCurrent)
        {
            maxCurrent = meanCurrent = 0;
            return false;
        }


        /// <summary>The frequency at which the closed-loop gain first falls to -3 dB, interpolated on the frequency axis; null if it never does.</summary>
        public double? DetectBandwidth(int setIdx)
        {
            var points = sets[setIdx].Response.FrequencyResponse.OrderBy(v => v.fFrequency).ToList();
            for (int i = 1; i < points.Count; i++)
                if (points[i].fClosedLoopGain <= -3 && points[i - 1].fClosedLoopGain > -3)
                    return points[i - 1].fFrequency + (points[i].fFrequency - points[i - 1].fFrequency) * (points[i - 1].fClosedLoopGain + 3) / (points[i - 1].fClosedLoopGain - points[i].fClosedLoopGain);
            return null;
        }


        /// <summary>At the first sample whose open-loop phase reaches -180 degrees: the gain margin (minus the gain, dB) and the phase there; null if the phase never gets there.</summary>
        public Tuple<double, double> DetectGainMargin(int setIdx)
        {
            var point = OpenLoop(setIdx).FirstOrDefault(v => v.fOpenLoopPhase <= -180);
            return point == null ? null : Tuple.Create(-point.fOpenLoopGain, point.fOpenLoopPhase);
        }


        /// <summary>At the first sample whose open-loop gain falls to 0 dB: the phase margin (180 degrees plus the phase) and the gain there; null if the gain never gets there.</summary>
        public Tuple<double, double> DetectPhaseMargin(int setIdx)
        {
            var point = OpenLoop(setIdx).FirstOrDefault(v => v.fOpenLoopGain <= 0);
            return point == null ? null : Tuple.Create(180 + point.fOpenLoopPhase, point.fOpenLoopGain);
        }

        public TcDM2BodePlotCharacteristics DetectCharacteristics(int setIdx)
        {
            return new TcDM2BodePlotCharacteristics { Bandwidth = DetectBandwidth(setIdx), GainMargin = DetectGainMargin(setIdx), PhaseMargin = DetectPhaseMargin(setIdx) };
        }


        public int AddMarker(double fFrequency, string sName, string sTitle = "")
        {
            markers.Add(new BodeMarker { Frequency = fFrequency, Name = sName, Title = sTitle, Color = MarkerColors[markers.Count % MarkerColors.Length] });
            return markers.Count - 1;
        }

        public void RemoveMarker(int nIndex)
        {
            markers.RemoveAt(nIndex);
        }


        public void SetMarkerStyle(int markerIdx, Color color, System.Drawing.Drawing2D.DashStyle lineStyle = System.Drawing.Drawing2D.DashStyle.Solid)
        {
            markers[markerIdx].Color = color;
            markers[markerIdx].LineStyle = lineStyle;
        }


        public void SetMarkerVisibility(int markerIdx, int visibilityMode)
        {
            markers[markerIdx].Visibility = visibilityMode;
        }


        public void AddCommentToRecordSet(int nIndex, string sComment)
        {
            sets[nIndex].Comment = sComment;
        }

        public void AddCommentToBodePlot(string sComment)
        {
            comment = sComment;
        }


        /// <summary>Writes the plot as XML: its comment, each record set with its points and each marker.</summary>
        public void Export(string sFileName)
        {
            new XElement("BodeGroup", new XAttribute("Comment", comment ?? ""),
                sets.Select(b => new XElement("BodeSet", new XAttribute("Name", b.Name), new XAttribute("Comment", b.Comment ?? ""), new XAttribute("Color", ColorTranslator.ToHtml(b.Color)), new XAttribute("Visibility", b.Visibility),
                    b.Response.FrequencyResponse.Select(v => new XElement("Point", new XAttribute("Frequency", v.fFrequency), new XAttribute("ClosedLoopGain", v.fClosedLoopGain), new XAttribute("ClosedLoopPhase", v.fClosedLoopPhase),
                        new XAttribute("OpenLoopGain", v.fOpenLoopGain), new XAttribute("OpenLoopPhase", v.fOpenLoopPhase), new XAttribute("ProcessGain", v.fProcessGain), new XAttribute("ProcessPhase", v.fProcessPhase))))),
                markers.Select(m => new XElement("Marker", new XAttribute("Frequency", m.Frequency), new XAttribute("Name", m.Name ?? ""), new XAttribute("Title", m.Title ?? ""), new XAttribute("Color", ColorTranslator.ToHtml(m.Color)), new XAttribute("Visibility", m.Visibility))))
                .Save(sFileName);
        }


        /// <summary>
        /// The measurement runs in the drive at TargetAbsoluteAmsNetId; no drive answers here, so
        /// the plot does not start.
        /// </summary>
        public Task<VerifyResult> StartPlot()
        {
            BodePlotError = TcDM2BodeplotError.NotStarted;
            return Task.FromResult(new VerifyResult { IsValid = false, ErrMessage = string.Format("The Bode plot cannot be measured: no drive at {0} runs it.", TargetAbsoluteAmsNetId) });
        }


        public void StopPlot()
        {
            if (BodePlotError == TcDM2BodeplotError.None && sets.Count == 0)
                BodePlotError = TcDM2BodeplotError.Aborted;
        }


        #endregion

        #endregion
    }
}
