/*
 * Keeps a set of echo chart layers, each holding a RepeatDataCollector. Every collector's time
 * offset is set to a negative multiple of one duration, so layer n is shifted back by n durations.
 * That duration comes from a parent handler of CollectDurationInformation when it sets
 * UseParentDuration; otherwise the collection's own DurationLength is used. EchoAmount is counted
 * from the collectors present, and setting it adds or removes layers at the end. Layers without a
 * collector are refused on add and removed once their last collector goes. DurationLength and
 * Visibility pass through validation events and are recorded as undoable commands.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;

    public class EchoChartLayerCollection : ChartLayerBase
    {
        /// <summary>
        /// This is the backing field for DurationLength. Every change to it, direct or through
        /// undo/redo, is followed by RefreshDurations.
        /// </summary>
        private long _DurationLength;
        private bool _Visibility;

        public EchoChartLayerCollection()
        {
            Name = "Echo Chart Layers";
            Suffix = ".svecl";

            // The value is set through the property setter, so unless validation refuses it, it
            // raises change notifications and appends an undo command like any other change.
            Visibility = true;
        }

        public EchoChartLayerCollection(EchoChartLayerCollection echoChartLayerCollection)
            : base(echoChartLayerCollection)
        {
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public long DurationLength
        {
            get
            {
                return _DurationLength;
            }
            set
            {
                // Nothing happens, and no command is recorded, when the value is unchanged or a
                // validation handler refuses it.
                if (_DurationLength != value && OnDurationLengthValidating(value))
                {
                    // The command text shows the new value first, then the old one.
                    var measurement = new MeasurementCommand(string.Format("{0}.DurationLength <{1}->{2}>", Title, value, _DurationLength), Namespace);
                    measurement.PreValue = _DurationLength;
                    measurement.SetValue = value;
                    // Undo and redo repeat the same before/set/after sequence as the direct path.
                    // OnDurationLengthChanged therefore also recalculates the layer offsets on
                    // undo and redo.
                    measurement.UndoAction = delegate (object preVal)
                    {
                        OnBeforeDurationLengthChanged();
                        _DurationLength = (long)preVal;
                        OnDurationLengthChanged();
                    };
                    measurement.RedoAction = delegate (object setVal)
                    {
                        OnBeforeDurationLengthChanged();
                        _DurationLength = (long)setVal;
                        OnDurationLengthChanged();
                    };

                    // The value is applied here directly. The command is appended afterwards so
                    // that it can be undone or redone later.
                    OnBeforeDurationLengthChanged();
                    _DurationLength = value;
                    OnDurationLengthChanged();
                    UndoRedoManager.Instance.Append(measurement);
                }
            }
        }

        protected internal virtual bool OnDurationLengthValidating(long value)
        {
            return RaiseValidationEvent(DurationLengthValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> DurationLengthValidating;

        protected internal virtual void OnBeforeDurationLengthChanged()
        {
            RaisePropertyChanging("DurationLength");
        }

        public event EventHandler DurationLengthChanged;

        protected internal virtual void OnDurationLengthChanged()
        {
            RaisePropertyChanged("DurationLength", DurationLengthChanged, true);
            // After the change is announced, every collector's offset is recomputed from the
            // duration now in effect.
            RefreshDurations();
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public int EchoAmount
        {
            get
            {
                // This counts RepeatDataCollector members under the chart layers, not the layers
                // themselves. The value is derived, which is why it is excluded from XML.
                return GetSubMember<ChartLayer, RepeatDataCollector>().Count();
            }
            set
            {
                // No undo command is created here. The change is carried out by adding or removing
                // layers.
                updateEchoAmount(value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public bool Visibility
        {
            get
            {
                return _Visibility;
            }
            set
            {
                if (_Visibility != value && OnVisibilityValidating(value))
                {
                    var measurement = new MeasurementCommand(string.Format("{0}.Visibility <{1}->{2}>", Title, value, _Visibility), Namespace);
                    measurement.PreValue = _Visibility;
                    measurement.SetValue = value;
                    measurement.UndoAction = delegate (object preVal)
                    {
                        OnBeforeVisibilityChanged();
                        _Visibility = (bool)preVal;
                        OnVisibilityChanged();
                    };
                    measurement.RedoAction = delegate (object setVal)
                    {
                        OnBeforeVisibilityChanged();
                        _Visibility = (bool)setVal;
                        OnVisibilityChanged();
                    };

                    OnBeforeVisibilityChanged();
                    _Visibility = value;
                    OnVisibilityChanged();
                    UndoRedoManager.Instance.Append(measurement);
                }
            }
        }

        protected internal virtual bool OnVisibilityValidating(bool value)
        {
            return RaiseValidationEvent(VisibilityValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> VisibilityValidating;

        protected internal virtual void OnBeforeVisibilityChanged()
        {
            RaisePropertyChanging("Visibility");
        }

        public event EventHandler VisibilityChanged;

        protected internal virtual void OnVisibilityChanged()
        {
            RaisePropertyChanged("Visibility", VisibilityChanged, true);
        }

        #region CollectParentInformation

        /// <summary>
        /// This event is raised by getParentDurationInfo. A handler can fill in the DurationArgs to
        /// supply a parent duration instead of DurationLength.
        /// </summary>
        internal event EventHandler<DurationArgs> CollectDurationInformation;

        #endregion CollectParentInformation

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            var echoOrg = org as EchoChartLayerCollection;
            if (echoOrg != null)
            {
                // Both values are copied through their setters, so validation, notifications and
                // undo commands apply as for a direct change.
                DurationLength = echoOrg.DurationLength;
                Visibility = echoOrg.Visibility;
            }
        }

        public override void Highlight()
        {
            // Highlighting is passed to each chart layer, and the base Highlight is not called.
            foreach (var layer in GetSubMember<ChartLayer>())
            {
                layer.Highlight();
            }
        }

        /// <summary>
        /// Adds a new member to this container (it's sub-children).
        /// </summary>
        /// <param name="add">The member to add.</param>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // Only a ChartLayer that already contains at least one RepeatDataCollector is
            // accepted. Any other member is silently ignored.
            if (add is ChartLayer chartLayer && chartLayer.Any<RepeatDataCollector>())
            {
                base._AddMember(add);
            }
        }

        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);

            if (Added is ChartLayer chartLayer)
            {
                // A new layer gets the content-changed subscription and its offset, computed from
                // its position.
                addedChartLayer(chartLayer);
                return;
            }
            if (Added is RepeatDataCollector repeatDataCollector)
            {
                addedRepeatDataCollector(repeatDataCollector);
                return;
            }
            return;
        }

        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);

            // Removal undoes the subscriptions made on add, so handlers on removed members do not
            // stay attached.
            if (Removed is ChartLayer chartLayer)
            {
                removedChartLayer(chartLayer);
                return;
            }
            if (Removed is RepeatDataCollector repeatDataCollector)
            {
                removedRepeatDataCollector(repeatDataCollector);
                return;
            }
            return;
        }

        #region Adding/Removing member(event subscribe/unsubscribe)

        private void addedChartLayer(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                // The subscription lets a layer that loses its last collector be removed.
                // RefreshDuration then sets this layer's offset immediately.
                chartLayer.MemberContentChanged += ChartLayer_MemberContentChanged;
                RefreshDuration(chartLayer);
            }
        }

        private void removedChartLayer(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                chartLayer.MemberContentChanged -= ChartLayer_MemberContentChanged;
            }
        }

        private void addedRepeatDataCollector(RepeatDataCollector repeatDataCollector)
        {
            if (repeatDataCollector != null)
            {
                // This subscription keeps the collector's TimeRefreshMode locked to
                // ParentTimeOffset.
                repeatDataCollector.TimeRefreshModeValidating += RepeatDataCollector_TimeRefreshModeValidating;
            }
        }

        private void removedRepeatDataCollector(RepeatDataCollector repeatDataCollector)
        {
            if (repeatDataCollector != null)
            {
                repeatDataCollector.TimeRefreshModeValidating -= RepeatDataCollector_TimeRefreshModeValidating;
            }
        }

        private void RepeatDataCollector_TimeRefreshModeValidating(object sender, ValidatingEventArgs e)
        {
            // Validation is cancelled unless the proposed value is a TimeRefreshMode equal to
            // ParentTimeOffset. Values of any other type are also cancelled.
            e.Cancel = (e.Value is TimeRefreshMode v) ? v != TimeRefreshMode.ParentTimeOffset : true;
        }

        #endregion Adding/Removing member(event subscribe/unsubscribe)

        #region EchoAmount

        private void updateEchoAmount(int echoAmount)
        {
            // For example, with EchoAmount at 2, a request of 5 adds 3 layers and a request of 0
            // removes 2. An equal request does nothing.
            if (EchoAmount < echoAmount)
            {
                updateEchoAmount_AddNewLayer(echoAmount - EchoAmount);
            }
            else if (EchoAmount > echoAmount)
            {
                updateEchoAmount_RemoveLayer(EchoAmount - echoAmount);
            }
        }

        private void updateEchoAmount_AddNewLayer(int addAmount)
        {
            // We need to remember the chartlayer-insert-number
            // to update the timeoffsets when there are multiple
            // newly added chartlayers.
            var insert = SubMember.OfType<ChartLayer>().Count();
            for (int i = 0; i < addAmount; i++)
            {
                var repeatDataCollector = new RepeatDataCollector();
                var chartLayer = new ChartLayer();
                chartLayer.Name = string.Format("Echo {0}", ++insert);

                // The collector is added to the layer before the layer is added here, because
                // _AddMember rejects layers without a collector.
                chartLayer.AddMember(repeatDataCollector);
                AddMember(chartLayer);
            }
        }

        private void updateEchoAmount_RemoveLayer(int removeAmount)
        {
            for (int i = 0; i < removeAmount; i++)
            {
                // Each pass removes whichever layer is currently last, so echoes are removed from
                // the end.
                RemoveMember(GetSubMember<ChartLayer>().LastOrDefault());
            }
        }

        private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (sender is ChartLayer chartLayer)
            {
                if (e.Removed != null)
                {
                    // Only removals that include a RepeatDataCollector are examined.
                    if (e.Removed.Any(x => x is RepeatDataCollector))
                    {
                        // We don't want empty chartlayers, remove self.
                        // IF length == 0 then Layer has become empty -> remove.
                        if (!chartLayer.Any<RepeatDataCollector>())
                        {
                            // Removing the layer triggers OnSubMemberRemoved, which drops this
                            // subscription.
                            RemoveMember(chartLayer);
                        }
                    }
                }
            }
        }

        #endregion EchoAmount

        #region RefreshLayerDurations
        internal void RefreshDurations()
        {
            RefreshDurations(getUseDurationLength());
        }

        internal void RefreshDurations(long usedDurationLength)
        {
            // Numbering starts at 1, so the first echo is already one duration back. With a
            // duration of 1000, the offsets become -1000, -2000, -3000 and so on in collector
            // order.
            var offsetAmount = 1;
            foreach (var repeatDataCollector in GetSubMember<ChartLayer, RepeatDataCollector>())
            {
                RefreshDuration(repeatDataCollector, offsetAmount++, usedDurationLength);
            }
        }

        internal void RefreshDuration(ChartLayer chartLayer)
        {
            if (Contains(chartLayer, false))
            {
                // This is the layer's 1-based position among the chart layers, used as the offset
                // multiple.
                var offsetAmount = GetSubMember<ChartLayer>().ToList().IndexOf(chartLayer) + 1;
                var usedDurationLength = getUseDurationLength();
                // Only the layer's first collector is updated here.
                RefreshDuration(chartLayer.FirstOrDefault<RepeatDataCollector>(), offsetAmount, usedDurationLength);
            }
        }

        internal void RefreshDuration(RepeatDataCollector repeatDataCollector, int offsetAmount, long usedDurationLength)
        {
            if (repeatDataCollector != null)
            {
                // The mode is set before the offset. Its validation event reaches
                // RepeatDataCollector_TimeRefreshModeValidating, which allows only this mode.
                repeatDataCollector.TimeRefreshMode = TimeRefreshMode.ParentTimeOffset;
                // For example, a used duration of 500 at position 3 gives an offset of -1500.
                repeatDataCollector.TimeOffset = usedDurationLength * offsetAmount * -1;
            }
        }
        #endregion RefreshLayerDurations

        /// <summary>
        /// Inform parent for proper duration.
        /// </summary>
        private DurationArgs getParentDurationInfo()
        {
            // If no handler is attached, the newly constructed args are returned unchanged.
            var duratioNinfor = new DurationArgs();
            this.CollectDurationInformation?.Invoke(this, duratioNinfor);
            return duratioNinfor;
        }

        private long getUseDurationLength()
        {
            var duratioNinfor = getParentDurationInfo();
            // The parent's duration wins only when a handler set UseParentDuration; otherwise the
            // local DurationLength is used.
            return duratioNinfor.UseParentDuration ? duratioNinfor.DurationLength : DurationLength;
        }
    }
}
