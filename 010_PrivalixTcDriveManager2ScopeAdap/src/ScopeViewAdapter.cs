/*
 * Puts the drive manager's scope view onto a scope project panel that shows YT charts of channels
 * read over ADS, and maps the scope's states, recording and file saving onto the drive manager's
 * interface. The panel and its project, which holds a data pool, are built once by InitControl.
 * Only Control and RefreshControlSettings call InitControl; the other methods work on whatever
 * panel already exists. RefreshControlSettings finds the chart, axis groups and channels by name
 * and creates only the missing ones, so repeated calls update the same members in place.
 * StartRecord and StopRecord step the project through its states, ResetControl stops and
 * disconnects it and clears its charts, and SaveAs picks the output format from the file
 * extension.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcBaseData;

#endregion

namespace Privalix.TcDriveManager2.ScopeAdapter
{
    public class ScopeViewAdapter : ITcDM2ScopeView
    {
        #region Members

        /// <summary>
        /// Created lazily by InitControl and never set back to null, not even by Dispose.
        /// </summary>
        private ScopeProjectPanel scopeProjectPanel;

        #endregion Members
        #region Constructor

        public ScopeViewAdapter()
        {
        }

        #endregion Constructor
        #region Properties

        /// <summary>
        /// Any scope state not listed here gives Unknown. So does an exception, for example reading
        /// this before the panel has been created, because the null access throws inside the try.
        /// </summary>
        public TcDM2ScopeViewState State
        {
            get
            {
                try
                {
                    if (scopeProjectPanel.ScopeProject.ScopeState == ScopeViewState.Config)
                        return TcDM2ScopeViewState.Config;
                    if (scopeProjectPanel.ScopeProject.ScopeState == ScopeViewState.Connected)
                        return TcDM2ScopeViewState.Connected;
                    if (scopeProjectPanel.ScopeProject.ScopeState == ScopeViewState.Record)
                        return TcDM2ScopeViewState.Record;
                    if (scopeProjectPanel.ScopeProject.ScopeState == ScopeViewState.Running)
                        return TcDM2ScopeViewState.Running;
                    if (scopeProjectPanel.ScopeProject.ScopeState == ScopeViewState.Reply)
                        return TcDM2ScopeViewState.Reply;
                }
                catch
                { }
                return TcDM2ScopeViewState.Unknown;
            }
        }

        public string FileExtenstion4Data
        {
            get { return @"svdx"; }
        }

        public string FileExtenstion4Config
        {
            get
            {
                // When TcRegistry has no measurement base install path the tcscope extension is
                // reported, otherwise tcscopex. SaveAs accepts both: tcscopex is saved directly,
                // tcscope goes through the converter.
                if (TcRegistry.GetMeasurementBaseInstallPath() == null)
                {
                    return @"tcscope";
                }
                else
                {
                    return @"tcscopex";
                }
            }
        }

        public object Control
        {
            get
            {
                // The panel has to exist before it is handed out, so asking for the control
                // creates it.
                InitControl();
                return scopeProjectPanel;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Does nothing once the panel exists, so any caller can run it first. The catch only
        /// rethrows the exception unchanged.
        /// </summary>
        private void InitControl()
        {
            try
            {
                if (scopeProjectPanel == null)
                {
                    this.scopeProjectPanel = new ScopeProjectPanel();
                    this.scopeProjectPanel.ScopeProject = new ScopeProject();
                    // The acquisitions of the channels are kept in the project's data pool.
                    this.scopeProjectPanel.ScopeProject.AddMember(new DataPool());
                    this.scopeProjectPanel.SupportWPFRefresh = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stops any recording before disconnecting, and disconnects only outside Config. Only
        /// Chart members are removed, so the project and its data pool stay, and a later
        /// RefreshControlSettings builds new charts into the same project.
        /// </summary>
        public void ResetControl()
        {
            if (this.scopeProjectPanel?.ScopeProject != null)
            {
                this.StopRecord();
                if (this.scopeProjectPanel.ScopeProject.ScopeState != ScopeViewState.Config)
                    this.scopeProjectPanel.ScopeProject.Disconnect();

                var chartMembers = this.scopeProjectPanel.ScopeProject.SubMember
                    ?.OfType<Chart>();
                if (chartMembers != null && chartMembers.Count() > 0)
                {
                    this.scopeProjectPanel.ScopeProject
                        .RemoveMemberRange(chartMembers.ToArray());
                }

                this.scopeProjectPanel.Refresh();
                this.scopeProjectPanel.Update();
                this.scopeProjectPanel.ValidateChildren();
            }
        }

        /// <summary>
        /// Returns false only for a null wrapper and true after the chart has been updated. Axis
        /// groups and channels already on the chart keep their enabled state, name and colors.
        /// Every call rewrites only the axis caption, the acquisition addressing and the scale
        /// factor.
        /// </summary>
        public bool RefreshControlSettings(DMScopeChartWrapper dmChartWrapper)
        {
            try
            {
                InitControl();

                if (dmChartWrapper != null)
                {
                    if (this.scopeProjectPanel?.ScopeProject != null)
                    {
                        Chart chart = this.scopeProjectPanel.ScopeProject.SubMember
                             .OfType<Chart>().FirstOrDefault(c => c.Name == dmChartWrapper.Name);

                        if (chart == null)
                        {
                            //add YTChart
                            chart = new YTChart();
                            this.scopeProjectPanel.ScopeProject.AddMember(chart);
                            // Gives the new chart its default style.
                            chart.Validate();
                            chart.Style.StackedAxes = true;
                            chart.Name = dmChartWrapper.Name;
                        }

                        foreach (DMScopeAxisWrapper dmAxisWrapper in dmChartWrapper.Axes)
                        {
                            AxisGroup axisGroup = chart.SubMember
                                .OfType<AxisGroup>().FirstOrDefault(a => a.Name == dmAxisWrapper.Name);

                            if (axisGroup == null)
                            {
                                //add axisgroup for YT-Chart
                                axisGroup = new AxisGroup();
                                chart.AddMember(axisGroup);
                                axisGroup.Name = dmAxisWrapper.Name;
                                // Enabled and the axis color are taken from the wrapper only when
                                // the axis group is created.
                                axisGroup.Enabled = dmAxisWrapper.Enabled;

                                ValueAxis va = axisGroup.SubMember
                                    .OfType<ValueAxis>().First();

                                // A placeholder title; the caption below replaces it on this same
                                // pass.
                                va.Title = dmAxisWrapper.Name;
                                va.ScalingMode = ScaleModes.AutoGrowNShrink;

                                AxisStyle axisStyle = va.SubMember
                                    .OfType<AxisStyle>().First();

                                axisStyle.ShowName = UseTitleFrom.True;
                                axisStyle.DisplayColor = Color.FromArgb(dmAxisWrapper.ColorValue);
                            }

                            // The unit is added in brackets when one is given. Example: Caption
                            // "Velocity" with UnitNumerator "mm/s" gives "Velocity [mm/s]"; with
                            // no scale or an empty unit the title is just "Velocity".
                            String caption = dmAxisWrapper.Caption;
                            if (dmAxisWrapper.SelectedDMScopeScale != null && !string.IsNullOrEmpty(dmAxisWrapper.SelectedDMScopeScale.UnitNumerator))
                            {
                                caption += @" [" + dmAxisWrapper.SelectedDMScopeScale.UnitNumerator + @"]";
                            }

                            axisGroup.SubMember
                                .OfType<ValueAxis>().First().Title = caption;

                            foreach (DMScopeChannelWrapper dmChannelWrapper in dmAxisWrapper.Channels)
                            {
                                Channel channel = axisGroup.Channels.FirstOrDefault(a => a.Name == dmChannelWrapper.Name);

                                if (channel == null)
                                {
                                    //add channel
                                    channel = new Channel();
                                    // The chart is not told of channels below its axis groups, so
                                    // the channel brings its style with the series style (and its
                                    // interpreter its usage, below).
                                    var channelStyle = new ChannelStyle();
                                    channelStyle.AddMember(new SeriesStyle());
                                    channel.AddMember(channelStyle);
                                    axisGroup.AddMember(channel);
                                    channel.Name = dmChannelWrapper.Name;
                                    channel.AddMember(new AcquisitionInterpreter()
                                    {
                                        Acquisition = new AdsAcquisition(),
                                        // plotted on Y, as the chart would set it
                                        Usage = DataUsage.Y
                                    });

                                    SeriesStyle seriesStyle = channel.SubMember.OfType<ChannelStyle>().First().SubMember.OfType<SeriesStyle>().First();
                                    seriesStyle.DisplayColor = seriesStyle.MarkColor = Color.FromArgb(dmChannelWrapper.ColorValue);
                                }

                                // For channels created above, the acquisition is the
                                // AdsAcquisition attached at creation, so each call overwrites its
                                // address and type with the wrapper's values.
                                AdsAcquisition aac = channel.SubMember
                                    .OfType<AcquisitionInterpreter>().First().Acquisition as AdsAcquisition;

                                aac.AmsNetId = dmChannelWrapper.AmsNetId;
                                aac.TargetPort = dmChannelWrapper.TargetPort;
                                aac.IndexGroup = dmChannelWrapper.IndexGroup;
                                aac.IndexOffset = dmChannelWrapper.IndexOffset;
                                // With SymbolBased false the acquisition is addressed by index
                                // group and offset; the symbol name is stored alongside it.
                                aac.SymbolBased = false;
                                aac.SymbolName = dmChannelWrapper.SymbolName;
                                aac.DataType = (Scope2DataType)dmChannelWrapper.DataType;
                                aac.VariableSize = dmChannelWrapper.VariableSize;

                                channel.SubMember
                                    .OfType<AcquisitionInterpreter>().First().ScaleFactor = dmChannelWrapper.ScaleFactor;
                            }
                        }

                        // Redraws the panel so the new or changed members are shown straight away.
                        this.scopeProjectPanel.Refresh();
                        this.scopeProjectPanel.Update();
                        this.scopeProjectPanel.ValidateChildren();

                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Like SaveConfig, this only passes the name on to SaveAs, so the file extension, not the
        /// method called, decides what is written.
        /// </summary>
        public void SaveRecord(string filename)
        {
            SaveAs(filename);
        }

        /// <summary>
        /// These are three separate ifs, and each one reads the state again. When one step changes
        /// the state, the next check can still apply in the same call, for example Reply to Config
        /// by disconnecting, then starting the record. Starting all charts happens only if the
        /// project is then Connected.
        /// </summary>
        public void StartRecord()
        {
            try
            {
                if (this.scopeProjectPanel?.ScopeProject?.ScopeState == ScopeViewState.Reply)
                {
                    scopeProjectPanel.ScopeProject.Disconnect(false);
                }
                if (this.scopeProjectPanel?.ScopeProject?.ScopeState == ScopeViewState.Config)
                {
                    scopeProjectPanel.ScopeProject.StartRecord();
                }
                if (this.scopeProjectPanel?.ScopeProject?.ScopeState == ScopeViewState.Connected)
                {
                    scopeProjectPanel.ScopeProject.StartAllCharts(true);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void StopRecord()
        {
            try
            {
                // Stops only in Running or Record and does nothing in any other state, so
                // ResetControl can call it whatever the state is.
                if (this.scopeProjectPanel?.ScopeProject?.ScopeState is ScopeViewState.Running or ScopeViewState.Record)
                {
                    this.scopeProjectPanel.ScopeProject.StopRecord();
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SaveConfig(string filename)
        {
            SaveAs(filename);
        }

        /// <summary>
        /// Nothing is saved while the charts run; during a record the configuration is saved and the
        /// project itself refuses the data (.svdx only once stopped). An extension other than
        /// tcscopex, tcscope or svdx is silently ignored; the match is case sensitive, so ".TCSCOPEX" is not saved
        /// either.
        /// </summary>
        public void SaveAs(string filename)
        {
            try
            {
                if (this.scopeProjectPanel?.ScopeProject?.ScopeState != ScopeViewState.Running)
                {
                    if (Path.GetExtension(filename).Equals(@".tcscopex"))
                    {
                        this.scopeProjectPanel?.ScopeProject.SaveToFile(filename);
                    }
                    else if (Path.GetExtension(filename).Equals(@".tcscope"))
                    {
                        // The tcscope format is written by converting the live project, not by
                        // saving it directly.
                        ScopeConverterSVProjectToTcScope.ConvertScopeProjectToTcScope(this.scopeProjectPanel.ScopeProject, filename);
                    }
                    else if (Path.GetExtension(filename).Equals(@".svdx"))
                    {
                        this.scopeProjectPanel.ScopeProject.SaveData(filename);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public List<ITcDM2ScopeViewAxis> GetAxes()
        {
            try
            {
                // Only the first YT chart is looked at. The null-conditional chain gives null when
                // the panel or project is missing.
                var axesmembers = this.scopeProjectPanel?.ScopeProject?.SubMember?.OfType<YTChart>().First().SubMember.OfType<AxisGroup>();
                if (axesmembers != null && axesmembers.Count() > 0)
                {
                    List<ITcDM2ScopeViewAxis> tcDM2ScopeViewAxes = new List<ITcDM2ScopeViewAxis> { };

                    foreach (AxisGroup axisGroup in axesmembers)
                    {
                        // Each adapter gets the shared panel together with its axis group, so both
                        // refer to the same live project.
                        tcDM2ScopeViewAxes.Add(new ScopeAxisAdapter(this.scopeProjectPanel, axisGroup));
                    }

                    return tcDM2ScopeViewAxes;
                }
                // Returned both when there is no panel and when the chart has no axis groups.
                return null;
            }
            catch
            {
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                // Disposes the panel only if it exists and has not been disposed yet; the
                // comparison with false is false for a null panel.
                if (this.scopeProjectPanel?.IsDisposed == false)
                    this.scopeProjectPanel.Dispose();
            }
            catch
            {
                throw;
            }
        }
        #endregion Methods
    }
}
