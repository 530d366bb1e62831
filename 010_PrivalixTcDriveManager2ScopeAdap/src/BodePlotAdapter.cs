using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;

namespace Privalix.TcDriveManager2.ScopeAdapter
{
    /// <summary>
    /// Bode plot of the drive manager: keeps the record sets (frequency responses), the markers
    /// and comments, draws each set's closed-loop gain and phase over frequency on an XY chart of
    /// its scope project, finds bandwidth, gain and phase margins of a set and exports the plot.
    /// The measurement itself runs in the drive, which nothing here reaches, so StartPlot reports
    /// that it did not start.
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

        /// <summary>The scope project panel showing the Bode chart, created on first access.</summary>
        public object BodeEditorCtrl
        {
            get
            {
                if (panel == null)
                    panel = new ScopeProjectPanel { ScopeProject = Project, SupportWPFRefresh = true };
                return panel;
            }
        }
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
        /// <summary>Getter only: one settings entry per signal generator.</summary>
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
            /// <summary>The set's gain and phase channels on the Bode chart.</summary>
            public Channel[] Channels;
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
        private ScopeProject scopeProject;
        private ScopeProjectPanel panel;

        /// <summary>
        /// The scope project of the plot, built on first use: a data pool and an XY chart "Bode"
        /// with a gain and a phase axis group, stacked.
        /// </summary>
        private ScopeProject Project
        {
            get
            {
                if (scopeProject == null)
                {
                    scopeProject = new ScopeProject();
                    scopeProject.AddMember(new DataPool());
                    var chart = new XYChart();
                    scopeProject.AddMember(chart);
                    chart.Validate();
                    chart.Style.StackedAxes = true;
                    chart.Name = "Bode";
                    foreach (string title in new[] { "Gain [dB]", "Phase [deg]" })
                    {
                        var group = new AxisGroup();
                        chart.AddMember(group);
                        group.Name = title.Split(' ')[0];
                        group.SubMember.OfType<ValueAxis>().First().Title = title;
                    }
                }
                return scopeProject;
            }
        }

        /// <summary>
        /// Draws a set on the Bode chart: its frequencies, closed-loop gains and phases become
        /// sequences of the data pool (values not from a target), the frequency plotted on X of both
        /// the set's gain and phase channels.
        /// </summary>
        private void Plot(BodeSet set)
        {
            var points = set.Response.FrequencyResponse.OrderBy(v => v.fFrequency).ToList();
            var groups = Groups;
            var frequency = Sequence(set.Name + " Frequency", points.Select(v => v.fFrequency));
            set.Channels = new[]
            {
                AddChannel(groups[0], set.Name + " Gain", frequency, Sequence(set.Name + " Gain", points.Select(v => v.fClosedLoopGain))),
                AddChannel(groups[1], set.Name + " Phase", frequency, Sequence(set.Name + " Phase", points.Select(v => v.fClosedLoopPhase)))
            };
            ShowSet(set);
        }

        /// <summary>The gain and the phase axis group of the Bode chart.</summary>
        private List<AxisGroup> Groups => Project.SubMember.OfType<XYChart>().First().SubMember.OfType<AxisGroup>().ToList();

        private CustomSequence Sequence(string name, IEnumerable<double> values)
        {
            var sequence = new CustomSequence { Name = name };
            sequence.AddData(values.Cast<object>().ToList());
            Project.DataPool.AddMember(sequence);
            return sequence;
        }

        private static Channel AddChannel(AxisGroup group, string name, Acquisition x, Acquisition y)
        {
            var channel = new Channel();
            var channelStyle = new ChannelStyle();
            channelStyle.AddMember(new SeriesStyle());
            channel.AddMember(channelStyle);
            group.AddMember(channel);
            channel.Name = name;
            channel.AddMember(new AcquisitionInterpreter { Acquisition = y, Usage = DataUsage.Y });
            channel.AddMember(new AcquisitionInterpreter { Acquisition = x, Usage = DataUsage.X });
            return channel;
        }

        /// <summary>Gives the set's channels its color and shows them unless its visibility mode is 0.</summary>
        private void ShowSet(BodeSet set)
        {
            foreach (var channel in set.Channels)
            {
                // line, marks and fill in the set's color, and the channel's own
                SeriesStyle style = channel.SubMember.OfType<ChannelStyle>().First().SubMember.OfType<SeriesStyle>().First();
                style.MarkColor = set.Color;
                style.FillColor = Color.FromArgb(style.FillColor.A, set.Color);
                style.DisplayColor = channel.DisplayColor = set.Color;
                channel.Enabled = set.Visibility != 0;
            }
            panel?.Refresh();
        }

        /// <summary>Takes a set's channels off the chart and its sequences out of the data pool.</summary>
        private void Unplot(BodeSet set)
        {
            var sequences = set.Channels.SelectMany(c => c.SubMember.OfType<AcquisitionInterpreter>()).Select(i => i.Acquisition).Distinct().ToList();
            for (int i = 0; i < set.Channels.Length; i++)
                Groups[i].RemoveMember(set.Channels[i]);
            scopeProject.DataPool.RemoveMemberRange(sequences.ToArray());
            panel?.Refresh();
        }

        #region Methods

        /// <summary>Adds a record set with the default color and visibility (the set colors in turn without one).</summary>
        protected void AddBodeSet(DMAutotuningBodePlotFrequencyResponseWrapper response, string sName)
        {
            var set = new BodeSet
            {
                Name = string.IsNullOrEmpty(sName) ? "Bode " + (sets.Count + 1) : sName,
                Color = defaultSetColor ?? BodeSetColors[sets.Count % BodeSetColors.Length],
                Visibility = defaultSetVisibility,
                Response = response
            };
            sets.Add(set);
            Plot(set);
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

        /// <summary>Releases the chart's panel and project with the sets and markers.</summary>
        public void Dispose()
        {
            sets.Clear();
            markers.Clear();
            panel?.Dispose();
            scopeProject?.Dispose();
            panel = null;
            scopeProject = null;
        }


        public void ResetPlot()
        {
            sets.ForEach(Unplot);
            sets.Clear();
            markers.Clear();
            comment = null;
            BodePlotError = TcDM2BodeplotError.None;
        }


        public void RemoveBodeSet(int nIndex)
        {
            Unplot(sets[nIndex]);
            sets.RemoveAt(nIndex);
        }

        public void SetBodeSetColor(int setIdx, Color color)
        {
            sets[setIdx].Color = color;
            ShowSet(sets[setIdx]);
        }


        public void SetDefaultBodeSetColor(Color color)
        {
            defaultSetColor = color;
        }


        public void SetBodeSetVisibility(int setIdx, int visibilityMode)
        {
            sets[setIdx].Visibility = visibilityMode;
            ShowSet(sets[setIdx]);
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
