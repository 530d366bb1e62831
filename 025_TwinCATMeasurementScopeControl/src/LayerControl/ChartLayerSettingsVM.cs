/*
 * Keeps one chart layer's settings row in step with its model: the eye (visibility) state, the
 * full-graph flag, button visibility and a one-line summary of the layer's data. When a model is
 * attached, it subscribes to the layer style's visibility, the layer's member changes, each
 * RefDataCollector's member changes, each AcquisitionInterpreter's acquisition swaps and each
 * acquisition's name changes. OnBeforeRelatedMemberChanged undoes these subscriptions while the
 * old model is still reachable. The first RepeatDataCollector, if there is one, serves as the
 * anchor timestamp member. Without one, the summary lists the X and Y acquisition names instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Represents a Chart Layer in the Chart Layer Section of the Scope Control.
    /// </summary>
    public class ChartLayerSettingsVM : AnchorTimeBasedLayerVM
    {

        #region Constructors
        /// <summary>
        /// This Constructor will initialize a Chart Layer ViewModel.
        /// </summary>
        /// <param name="chartLayer">Chart Layer Model.</param>
        /// <param name="scopeProject">ScopeProject to use. Provides Extra Information for AcquisitionMetaData.</param>
        /// <param name="parentChart">parent Chart Model</param>
        public ChartLayerSettingsVM(ChartLayer chartLayer, ScopeProjectBase scopeProject, Chart parentChart) : base(chartLayer, scopeProject)
        {
            //Add the Layer Settings
            this.AddSubSetting(new LayerDataVM(chartLayer, scopeProject));
            this.AddSubSetting(new StyleVM(chartLayer, parentChart));

            //Set some visibilities
            this.VisibleCM = true;
            this.CanMoveDown = true;
            this.CanMoveUp = true;
            this.CanRemoveLayer = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Chart Layer behind the ViewModel
        /// </summary>
        public ChartLayer ChartLayer
        {
            // Yields null whenever the related member is absent or is not a ChartLayer, which is
            // why most callers below test it before use.
            get { return this.RelatedMember as ChartLayer; }
        }
        #endregion

        #region Public_Methods

        /// <summary>
        /// Highlights the Layer in the chart.
        /// </summary>
        internal void HighlightLayer()
        {
            if (this.ChartLayer != null)
                this.ChartLayer.Highlight();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Hooks every interpreter the collector already holds, then listens for interpreters added
        /// or removed later. It refreshes the summary last so the text includes the new collector.
        /// </summary>
        private void addedRefDataCollector(RefDataCollector refDataCollector)
        {
            foreach (AcquisitionInterpreter ati in refDataCollector.GetSubMember<AcquisitionInterpreter>())
            {
                this.addedAcquisitionInterpreter(ati);
            }

            refDataCollector.MemberContentChanged += this.RefDataCollector_MemberContentChanged;
            this._RefreshShortInformation();
        }
        /// <summary>
        /// Mirrors addedRefDataCollector in reverse but leaves the summary as it is.
        /// </summary>
        private void removedRefDataCollector(RefDataCollector refDataCollector)
        {
            foreach (AcquisitionInterpreter ati in refDataCollector.GetSubMember<AcquisitionInterpreter>())
            {
                this.removedAcquisitionInterpreter(ati);
            }

            refDataCollector.MemberContentChanged -= this.RefDataCollector_MemberContentChanged;
        }
        /// <summary>
        /// Hooks the interpreter's current acquisition first. The before/after events then let the
        /// name subscription follow the interpreter when its acquisition is swapped.
        /// </summary>
        private void addedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            addedAcquisition(acquisitionInterpreter.Acquisition);

            acquisitionInterpreter.BeforeAcquisitionChanged += this.AcquisitionInterpreter_BeforeAcquisitionChanged;
            acquisitionInterpreter.AcquisitionChanged += this.AcquisitionInterpreter_AcquisitionChanged;
        }
        private void removedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            removedAcquisition(acquisitionInterpreter.Acquisition);

            acquisitionInterpreter.BeforeAcquisitionChanged -= this.AcquisitionInterpreter_BeforeAcquisitionChanged;
            acquisitionInterpreter.AcquisitionChanged -= this.AcquisitionInterpreter_AcquisitionChanged;
        }
        /// <summary>
        /// The summary is refreshed even for a null acquisition, so an interpreter without data
        /// still shows up as "empty".
        /// </summary>
        private void addedAcquisition(Acquisition acquisition)
        {
            this._RefreshShortInformation();

            if (acquisition != null)
                acquisition.NameChanged += this.Acquisition_NameChanged;
        }
        private void removedAcquisition(Acquisition acquisition)
        {
            if (acquisition != null)
                acquisition.NameChanged -= this.Acquisition_NameChanged;
        }

        #endregion

        #region protected_Methods
        /// <summary>
        /// called, before that the related Member is changed. (Model will be removed from VM)
        /// </summary>
        protected override void OnBeforeRelatedMemberChanged()
        {
            // Both handlers are detached under the same Style check that guarded their attachment
            // in OnRelatedMemberChanged.
            if (this.ChartLayer.Style != null)
            {
                this.ChartLayer.Style.VisibleChanged -= this.ChartLayer_VisibleChanged;
                this.ChartLayer.MemberContentChanged -= this.ChartLayer_MemberContentChanged;
            }

            // Collector, interpreter and acquisition handlers are removed here, before the base
            // call, while ChartLayer still returns the old model.
            foreach (RefDataCollector refDataCollector in this.ChartLayer.GetSubMember<RefDataCollector>())
            {
                this.removedRefDataCollector(refDataCollector);
            }

            base.OnBeforeRelatedMemberChanged();
        }
        /// <summary>
        /// Called, when the Member is changed (Model is set to the VM).
        /// </summary>
        protected override void OnRelatedMemberChanged()
        {
            // The base call runs first so that RelatedMember, and thus ChartLayer, already refer
            // to the new model.
            base.OnRelatedMemberChanged();

            if (this.ChartLayer != null && this.ChartLayer.Style != null)
            {
                this.ChartLayer.Style.VisibleChanged += this.ChartLayer_VisibleChanged;
                this.Eye_Value = this.ChartLayer.Style.Visible;

                RepeatDataCollector resedc = this.ChartLayer.FirstOrDefault<RepeatDataCollector>();
                if (resedc != null)
                    this.FullGraph_Value = resedc.ShowFullGraph;

                this.ChartLayer.MemberContentChanged += this.ChartLayer_MemberContentChanged;

                // Null when the layer has no RepeatDataCollector; _RefreshShortInformation then
                // builds the acquisition summary instead of calling the base.
                AnchorTimestampMember = ChartLayer.FirstOrDefault<RepeatDataCollector>();

                RefreshButtonVisibilities();

                // Collectors are attached after the anchor is set, so the summary refresh inside
                // addedRefDataCollector already sees the final anchor.
                foreach (RefDataCollector refDataCollector in this.ChartLayer.GetSubMember<RefDataCollector>())
                {
                    this.addedRefDataCollector(refDataCollector);
                }


            }

        }
        /// <summary>
        /// Called when the Eye Checkbox is checked/unchecked.
        /// </summary>
        protected override void OnEye_ValueChanged()
        {
            base.OnEye_ValueChanged();
            if (this.ChartLayer != null && this.ChartLayer.Style != null)
            {
                this.ChartLayer.Style.Visible = this.Eye_Value;
            }
        }

        /// <summary>
        /// when the expanded state is changed this should be called
        /// </summary>
        protected override void OnIsExpandedChanged()
        {
            base.OnIsExpandedChanged();
            // Highlighting happens only when the row opens, not when it closes.
            if (this.IsExpanded)
                this.HighlightLayer();
        }
        /// <summary>
        /// Called when the FullGraph Property changed.
        /// </summary>
        protected override void OnFullGraph_ValueChanged()
        {
            base.OnFullGraph_ValueChanged();
            if (this.ChartLayer != null)
            {
                // Only the first RepeatDataCollector is updated, which is the same one that
                // OnRelatedMemberChanged read the flag from.
                RepeatDataCollector resedc = this.ChartLayer.FirstOrDefault<RepeatDataCollector>();
                if (resedc != null)
                    resedc.ShowFullGraph = this.FullGraph_Value;
            }
        }


        /// <summary>
        /// Uses the base summary when an anchor member exists. Otherwise it describes the first
        /// RefDataCollector, e.g. X interpreter on acquisition "Time" and Y interpreter with no
        /// acquisition gives "Contains Acquisitions: X: Time , Y: empty". With no RefDataCollector,
        /// LayerShortInformation is left unchanged.
        /// </summary>
        protected override void _RefreshShortInformation()
        {
            if (this.AnchorTimestampMember != null)
            {
                base._RefreshShortInformation();
            }
            else
            {
                ChartLayer cl = this.RelatedMember as ChartLayer;
                if (cl != null)
                {
                    RefDataCollector refDataCollector = cl.FirstOrDefault<RefDataCollector>();
                    if (refDataCollector != null)
                    {
                        StringBuilder str = new StringBuilder();

                        str.Append("Contains Acquisitions: ");
                        // Only the first interpreter of each usage is named; any further X or Y
                        // interpreters do not appear in the text.
                        AcquisitionInterpreter xInterpreter = refDataCollector.FirstOrDefault<AcquisitionInterpreter>((x) => x.Usage == DataUsage.X);
                        AcquisitionInterpreter yInterpreter = refDataCollector.FirstOrDefault<AcquisitionInterpreter>((x) => x.Usage == DataUsage.Y);

                        if (xInterpreter != null)
                        {
                            str.Append("X: ");
                            if (xInterpreter.Acquisition == null)
                                str.Append("empty");
                            else
                                str.Append(xInterpreter.Acquisition.Name);
                            str.Append(" , Y: ");
                        }
                        // The Y part is written even when there is no X interpreter, e.g. just
                        // "Contains Acquisitions: Speed" or "Contains Acquisitions: empty".
                        if (yInterpreter == null || yInterpreter.Acquisition == null)
                            str.Append("empty");
                        else
                            str.Append(yInterpreter.Acquisition.Name);

                        this.LayerShortInformation = str.ToString();
                    }
                }
            }
        }


        protected override void OnMoveDown(object args)
        {
            base.OnMoveDown(args);
            // The view model's move runs first, then the model is moved; a missing ChartLayer
            // skips only the model step.
            this.ChartLayer?.MoveDown();
        }
        protected override void OnMoveUp(object args)
        {
            base.OnMoveUp(args);
            this.ChartLayer?.MoveUp();
        }
        //visibility changes on the ChartLayer
        private void ChartLayer_VisibleChanged(object sender, EventArgs e)
        {
            // Only a ChannelStyle sender updates the eye state; other senders are ignored.
            ChannelStyle channelStyle = sender as ChannelStyle;
            if (channelStyle != null)
            {
                this.Eye_Value = channelStyle.Visible;
            }
        }
        /// <summary>
        /// Whenever the anchor changes, the full-graph flag is reloaded from it; a null or
        /// non-RepeatDataCollector anchor leaves the flag unchanged.
        /// </summary>
        protected override void OnAnchorTimestampMemberChanged()
        {
            base.OnAnchorTimestampMemberChanged();

            RepeatDataCollector resedc = this.AnchorTimestampMember as RepeatDataCollector;
            if (resedc != null)
                this.FullGraph_Value = resedc.ShowFullGraph;
        }
        //Change of the data collectors inside the ChartLayer
        private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // RepeatDataCollector changes re-query the layer rather than using the changed item.
            // As a result the anchor stays the first remaining collector, or becomes null once the
            // last one is removed.
            if (e.Added != null)
            {
                foreach (MeasurementMemberBase mmb in e.Added)
                {
                    RefDataCollector addedRefDataCollector = mmb as RefDataCollector;
                    if (addedRefDataCollector != null)
                    {
                        this.addedRefDataCollector(addedRefDataCollector);
                        continue;
                    }
                    else if (mmb is RepeatDataCollector)
                    {
                        this.AnchorTimestampMember = this.ChartLayer.FirstOrDefault<RepeatDataCollector>();
                        continue;
                    }
                }
            }

            if (e.Removed != null)
            {
                foreach (MeasurementMemberBase mmb in e.Removed)
                {
                    RefDataCollector removedRefDataCollector = mmb as RefDataCollector;
                    if (removedRefDataCollector != null)
                    {
                        this.removedRefDataCollector(removedRefDataCollector);
                        continue;
                    }
                    else if (mmb is RepeatDataCollector)
                    {
                        this.AnchorTimestampMember = this.ChartLayer.FirstOrDefault<RepeatDataCollector>();
                        continue;
                    }
                }
            }

            // Runs for every content change, because whether the FullGraph button shows depends on
            // a RepeatDataCollector being present.
            this.RefreshButtonVisibilities();
        }
        /// <summary>
        /// Only interpreters are tracked. Other member types in the collector are ignored, and
        /// removals do not refresh the summary.
        /// </summary>
        private void RefDataCollector_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (AcquisitionInterpreter addedAcquistionInterpreter in e.Added.OfType<AcquisitionInterpreter>())
                {
                    this.addedAcquisitionInterpreter(addedAcquistionInterpreter);
                }
            }
            if (e.Removed != null)
            {
                foreach (AcquisitionInterpreter removedAcquistionInterpreter in e.Removed.OfType<AcquisitionInterpreter>())
                {
                    this.removedAcquisitionInterpreter(removedAcquistionInterpreter);
                }
            }
        }
        /// <summary>
        /// Paired with the Before handler: the old acquisition loses its name subscription there,
        /// the new one gains it here, and the summary is refreshed.
        /// </summary>
        private void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter ati = sender as AcquisitionInterpreter;
            if (ati != null)
                this.addedAcquisition(ati.Acquisition);

        }
        private void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter ati = sender as AcquisitionInterpreter;
            if (ati != null)
                this.removedAcquisition(ati.Acquisition);

        }

        /// <summary>
        /// Renaming a tracked acquisition rewrites the summary.
        /// </summary>
        private void Acquisition_NameChanged(object sender, EventArgs e)
        {
            this._RefreshShortInformation();
        }
        protected override void RefreshButtonVisibilities()
        {
            this.Echo_BtnVisible = true;
            this.Eye_BtnVisible = true;
            // The FullGraph button shows only when the layer holds a RepeatDataCollector, so it is
            // false whenever ChartLayer is null.
            this.FullGraph_BtnVisible = ChartLayer != null && ChartLayer.FirstOrDefault<RepeatDataCollector>() != null;
        }
        #endregion
    }
}
