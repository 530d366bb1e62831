namespace TwinCAT.Measurement.Scope.Control.Presenter
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using TwinCAT.Scope2.Charting.ChartingBase;
	using TCM = TwinCAT.Measurement;
	using TAPI = TwinCAT.Measurement.Scope.API;
	using TAPIM = TwinCAT.Measurement.Scope.API.Model;
	using TwinCAT.Measurement.Scope.API.Model;
	using TwinCAT.Measurement.ProjectBase;
	using TwinCAT.Scope2.ScopeClient;
    using System.ComponentModel;
    using TwinCAT.Measurement.Scope.API;
    using System.Windows.Forms;
    using TwinCAT.Scope2;
	using TwinCAT.Scope2.Communications;
	using static TwinCAT.Measurement.Scope.API.Model.Channel;
	using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

	/// <summary>
	/// Provides methods to create and manage ChannelPresenter as Winforms Controls
	/// </summary>
	public class ChannelPresenter_3D : BasePresenter
	{
        #region Fields

        /// <summary>
        /// Holds one presenter per AcquisitionInterpreter of the channel, in the order they were
        /// added. GetTypeCode takes the first presenter that matches a usage.
        /// </summary>
        private List<AcquisitionInterpreterPresenter_3D> AcquisitionInterpreterPresenter;

		private TAPIM.Channel _ChannelModel;

		private TAPIM.ChannelStyle _Style;

		private TAPIM.SeriesStyle _SStyle;

		private TAPIM.CapStyle _CStyle;

		private TAPIM.DynamicStyleContainer _DynamicStyle;

		private I3DGraph _ChannelView;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelPresenter_3D"/> class.
        /// </summary>
        /// <param name="ChannelModel">ScopeView channel</param>
        public ChannelPresenter_3D(TAPIM.Channel ChannelModel)
        {
            // The list must exist before ChannelModel is assigned, because OnChannelModelChanged
            // adds one presenter to it for each interpreter.
            this.AcquisitionInterpreterPresenter = new System.Collections.Generic.List<AcquisitionInterpreterPresenter_3D>();
            this.ChannelModel = ChannelModel;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ChannelPresenter_3D"/> class.
        /// </summary>
        ~ChannelPresenter_3D()
        {
            // The finalizer only marks the object as disposed. Events and the graph are left
            // alone, because they are released only on explicit disposal.
            this.Dispose(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event fires when a new 3D graph is created.
        /// </summary>
        public event EventHandler<I3DGraph> AddGraph;

        /// <summary>
        /// Event fires when a graph was removed.
        /// </summary>
        public event EventHandler<I3DGraph> RemoveGraph;

        #endregion

        #region Properties

        protected override MeasurementMemberBase Model
        {
            get { return ChannelModel; }
        }

        /// <summary>
        /// ScopeView channel
        /// </summary>
        public TAPIM.Channel ChannelModel
        {
            get
            {
                return this._ChannelModel;
            }
            set
            {
                if (value != this._ChannelModel)
                {
                    // Cleanup runs only when there was a previous model. The first assignment from
                    // the constructor skips it.
                    if (this._ChannelModel != null)
                    {
                        this.OnBeforeChannelModelChanged();
                    }

                    // The field is set before OnChannelModelChanged, so the handlers are attached
                    // to the new model and not the old one.
                    this._ChannelModel = value;
                    this.OnChannelModelChanged();
                }
            }
        }

        /// <summary>
        /// This method is called before setting a new <see cref="ChannelModel"/>.
        /// </summary>
        private void OnBeforeChannelModelChanged()
        {
            // Clearing Style runs OnBeforeStyleChanged while the old style is still stored. That
            // also clears SStyle and CStyle and unhooks their handlers.
            this.Style = null;
            this.DynamicStyle = null;

            this.ChannelModel.ClearData -= this.ChannelModel_ClearData;
            this.ChannelModel.NewData -= this.ChannelModel_NewData;
            this.ChannelModel.MemberContentChanged -= this.ChannelModel_MemberContentChanged;
            this.ChannelModel.PropertyChanged -= this.ChannelModel_PropertyChanged;
            this.ChannelModel.EnabledChanged -= this.Presenter_ResetGraph;

            // The removal call takes the presenter out of the list, so the loop always removes
            // entry 0. A foreach here would fail because the list changes while it is being
            // enumerated.
            while (this.AcquisitionInterpreterPresenter.Count > 0)
            {
                this.AcquisitionInterpreterRemoved(this.AcquisitionInterpreterPresenter[0]);
            }
        }

        /// <summary>
        /// This method is called after setting a new <see cref="ChannelModel"/>.
        /// </summary>
        private void OnChannelModelChanged()
        {
            if (this.ChannelModel != null)
            {
                // Each interpreter goes through AcquisitionInterpreterAdded, so the graph may be
                // rebuilt several times here. It may already exist by the time the colour is
                // applied below.
                foreach (AcquisitionInterpreter interpreter in this.ChannelModel.SubMember.OfType<AcquisitionInterpreter>())
                {
                    this.AcquisitionInterpreterAdded(interpreter);
                }

                if (ChannelView != null)
                {
                    ChannelView.LineColor = ChannelModel.DisplayColor;
                }

                // Styles are taken after the graph has been built, so SetStyleProperties can reach
                // it. A graph created later gets the styles in OnChannelViewChanged.
                this.Style = this.ChannelModel.Style;
                this.DynamicStyle = this.ChannelModel.SubMember.OfType<DynamicStyleContainer>().FirstOrDefault();

                this.ChannelModel.ClearData += this.ChannelModel_ClearData;
                this.ChannelModel.NewData += this.ChannelModel_NewData;
                this.ChannelModel.MemberContentChanged += this.ChannelModel_MemberContentChanged;
                this.ChannelModel.PropertyChanged += this.ChannelModel_PropertyChanged;
                this.ChannelModel.EnabledChanged += this.Presenter_ResetGraph;
            }
        }

        /// <summary>
        /// Style of the <see cref="TwinCAT.Measurement.Scope.Control.Presenter.ChannelPresenter_3D.ChannelModel"/>.
        /// </summary>
        public TAPIM.ChannelStyle Style
        {
            get
            {
                return this._Style;
            }
            set
            {
                if (value != this._Style)
                {
                    if (this._Style != null)
                    {
                        this.OnBeforeStyleChanged();
                    }

                    this._Style = value;
                    this.OnStyleChanged();
                }
            }
        }

        /// <summary>
        /// This method is called before changing <see cref="Style"/>.
        /// </summary>
        private void OnBeforeStyleChanged()
        {
            this.SStyle = null;
            this.CStyle = null;

            // Style still returns the old instance here, because the setter replaces the field
            // only after this method returns.
            this.Style.MemberContentChanged -= this.Style_MemberContentChanged;
            this.Style.PropertyChanged -= this.Style_PropertyChanged;
        }

        /// <summary>
        /// This method is called after changing <see cref="Style"/>.
        /// </summary>
        private void OnStyleChanged()
        {
            // A null style leaves SStyle and CStyle as they were cleared in OnBeforeStyleChanged.
            // SetStyleProperties then does nothing.
            if (this._Style != null)
            {
                this.SStyle = this.Style.SubStyle<TAPIM.SeriesStyle>();
                this.CStyle = this.Style.SubStyle<TAPIM.CapStyle>();

                this.Style.MemberContentChanged += this.Style_MemberContentChanged;
                this.Style.PropertyChanged += this.Style_PropertyChanged;
            }

            this.SetStyleProperties();
        }

        /// <summary>
        /// Indicates the <see cref="TAPIM.SeriesStyle"/> of the corresponding <see cref="Style"/>.
        /// </summary>
        public TAPIM.SeriesStyle SStyle
        {
            get
            {
                return this._SStyle;
            }
            set
            {
                if (this._SStyle != value)
                {
                    if (this._SStyle != null)
                    {
                        this.OnBeforeSStyleChanged();
                    }

                    this._SStyle = value;
                    this.OnSStyleChanged();
                }
            }
        }

        /// <summary>
        /// This method is called before changing <see cref="SStyle"/>.
        /// </summary>
        internal protected virtual void OnBeforeSStyleChanged()
        {
            // SStyle still holds the old instance here, so the handler is removed from the right
            // object.
            this.SStyle.PropertyChanged -= this.SStyle_PropertyChanged;
        }

        /// <summary>
        /// This method is called after changing <see cref="SStyle"/>.
        /// </summary>
        internal protected virtual void OnSStyleChanged()
        {
            // The series settings are applied before the handler is attached. A null SStyle leaves
            // the graph's current series settings unchanged.
            this.SetSeriesStyleProperties();

            if (this._SStyle != null)
            {
                this.SStyle.PropertyChanged += this.SStyle_PropertyChanged;
            }
        }

        /// <summary>
        /// Indicates the <see cref="TAPIM.CapStyle"/> of the corresponding <see cref="Style"/>.
        /// </summary>
        public TAPIM.CapStyle CStyle
        {
            get
            {
                return this._CStyle;
            }
            set
            {
                if (this._CStyle != value)
                {
                    if (this._CStyle != null)
                    {
                        this.OnBeforeCStyleChanged();
                    }

                    this._CStyle = value;
                    this.OnCStyleChanged();
                }
            }
        }

        /// <summary>
        /// This method is called before changing <see cref="CStyle"/>.
        /// </summary>
        internal protected virtual void OnBeforeCStyleChanged()
        {
            // CStyle still holds the old instance here, so the handler is removed from the right
            // object.
            this.CStyle.PropertyChanged -= this.CapStyle_PropertyChanged;
        }

        /// <summary>
        /// This method is called after changing <see cref="CStyle"/>.
        /// </summary>
        internal protected virtual void OnCStyleChanged()
        {
            this.SetCapStyleProperties();

            if (this.CStyle != null)
            {
                this.CStyle.PropertyChanged += this.CapStyle_PropertyChanged;
            }
        }

        /// <summary>
        /// Indicates the <see cref="TAPIM.DynamicStyleContainer"/> of the corresponding <see cref="ChannelModel"/>.
        /// </summary>
        public TAPIM.DynamicStyleContainer DynamicStyle
        {
            get
            {
                return this._DynamicStyle;
            }
            set
            {
                if (this._DynamicStyle != value)
                {
                    if (this._DynamicStyle != null)
                    {
                        this.OnBeforeDynamicStyleChanged();
                    }

                    this._DynamicStyle = value;
                    this.OnDynamicStyleChanged();
                }
            }
        }

        /// <summary>
        /// This method is called before changing <see cref="DynamicStyle"/>.
        /// </summary>
        internal protected virtual void OnBeforeDynamicStyleChanged()
        {
        }

        /// <summary>
        /// This method is called after changing <see cref="DynamicStyle"/>.
        /// </summary>
        internal protected virtual void OnDynamicStyleChanged()
        {
        }

        /// <summary>
        /// Indicates the corresponding 3D graph of the <see cref="TwinCAT.Measurement.Scope.Control.Presenter.ChannelPresenter_3D.ChannelModel"/>.
        /// </summary>
        public I3DGraph ChannelView
        {
            get
            {
                return this._ChannelView;
            }
            set
            {
                if (value != this._ChannelView)
                {
                    if (this._ChannelView != null)
                    {
                        this.OnBeforeChannelViewChanged();
                    }

                    this._ChannelView = value;
                    this.OnChannelViewChanged();
                }
            }
        }

        /// <summary>
        /// This method is called before changing <see cref="ChannelView"/>.
        /// </summary>
        private void OnBeforeChannelViewChanged()
        {
            // All detaching happens while ChannelView still returns the old graph. The RemoveGraph
            // event and the interpreter presenters therefore receive the graph that is going away.
            this.ChannelView.MouseClicked -= this.ChartElement_Clicked;

            if (this.RemoveGraph != null)
            {
                this.RemoveGraph(this, this.ChannelView);
            }

            foreach (AcquisitionInterpreterPresenter_3D interpreter_3D in this.AcquisitionInterpreterPresenter)
            {
                interpreter_3D.RemoveGraph(this.ChannelView);
            }

			this.ChannelView.CollectAdditionalInformation -= this.Graph_CollectAdditionalInformation;

		}

		/// <summary>
		/// This method is called after changing <see cref="ChannelView"/>.
		/// </summary>
		private void OnChannelViewChanged()
        {
            // The styles are reapplied to every new graph. Each setter does nothing when
            // ChannelView or its own style is null.
            this.SetCapStyleProperties();
            this.SetSeriesStyleProperties();
            this.SetStyleProperties();

            if (this.ChannelView != null)
            {
                this.ChannelView.MouseClicked += this.ChartElement_Clicked;

				this.ChannelView.CollectAdditionalInformation += this.Graph_CollectAdditionalInformation;

				if (this.ChannelModel != null)
                {
                    this.ChannelView.LineColor = this.ChannelModel.DisplayColor;
                }

                // Interpreter presenters receive the graph before AddGraph is raised, so
                // subscribers see a graph that is already connected.
                foreach (AcquisitionInterpreterPresenter_3D interpreter_3D in this.AcquisitionInterpreterPresenter)
                {
                    interpreter_3D.AddGraph(this.ChannelView);
                }

                if (this.AddGraph != null)
                {
                    this.AddGraph(this, this.ChannelView);
                }
            }
        }

        private void Graph_CollectAdditionalInformation(object sender, AdditionalInformationEventArgs e)
		{
			// A negative index means no data point is under the cursor, and no details are
			// produced.
			if (e.Index >= 0)
			{
                _ChannelView.GetScaledValue(e.Index, out double valX, out double valY, out double valZ, out long time);

				// The sample time is a UTC Windows file time, counted in 100-nanosecond ticks. It
				// is shown as time of day with milliseconds, followed by day.month.year.
				e.AdditionalInformation = new AdditionalInformation(new string[] { ChannelModel.Name, String.Format("X: {0}", valX), String.Format("Y: {0}", valY), String.Format("Z: {0}", valZ), String.Format("Time: {0:HH:mm:ss.fff dd.MM.yyyy}", DateTime.FromFileTimeUtc(time)) });

			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clears the data of the <see cref="TwinCAT.Scope2.Charting.ChartingBase.BaseChart.ChartElement"/>.
		/// </summary>
		public void ClearDisplay()
        {
            // This clears values in the same way as ChannelModel_ClearData. The graph object
            // itself is kept.
            if (this.ChannelView != null)
            {
                ChannelView.ClearValues();
            }
        }
        
        /// <summary>
        /// Resets the chart.
        /// </summary>
        private void ResetGraph()
        {
			// Setting ChannelView to a new graph detaches and announces the removal of the old
			// one. If any of X, Y or Z has no type, or the channel is disabled, the graph becomes
			// null and nothing is drawn.
			this.ChannelView = this.CreateGraph(GetTypeCode(DataUsage.X), GetTypeCode(DataUsage.Y), GetTypeCode(DataUsage.Z));

		}

		/// <summary>
		/// Gets the type code of the selected <see cref="TAPI.DataUsage"/>.
		/// </summary>
		/// <param name="DataUsage">Data usage (scheme aquisition destination)</param>
		/// <returns>Type code</returns>
		private TypeCode GetTypeCode(TAPI.DataUsage DataUsage)
        {
			// When no presenter has the requested usage, the default Scope2DataType value is
			// converted instead. CreateGraph gives no graph only when a resulting code is
			// TypeCode.Empty.
			return DataTypeConverter.ToTypeCode((this.AcquisitionInterpreterPresenter.FirstOrDefault(x => x.Usage == DataUsage)?.DataType) ?? default(Scope2DataType));
		}

		/// <summary>
		/// Creates a 3D graph for the given data types.
		/// </summary>
		/// <param name="dataTypes">Type codes of the X, Y and Z values</param>
		/// <returns>The created graph, or <see langword="null"/> if a data type is missing or the channel is disabled.</returns>
		private I3DGraph CreateGraph(params TypeCode[] dataTypes)
        {
            //if no Datatype or disabled
            if (!(dataTypes.Any(x => x == TypeCode.Empty)) && ChannelModel != null && ChannelModel.Enabled)
            {
                // Entries are read as X, Y and Z in that order, so the array must hold at least
                // three codes. ResetGraph always passes exactly three.
                return Graph3DConstructor.CreateGraph(dataTypes[0], dataTypes[1], dataTypes[2]);
            }
            return null;
        }

        /// <summary>
        /// This method is called if <see cref="TAPIM.Channel"/> gets a new <see cref="TAPIM.AcquisitionInterpreter"/>.
        /// </summary>
        /// <param name="Interpreter"><see cref="TAPIM.AcquisitionInterpreter"/> which was added</param>
        private void AcquisitionInterpreterAdded(TAPIM.AcquisitionInterpreter Interpreter)
        {
            AcquisitionInterpreterPresenter_3D presenter = new AcquisitionInterpreterPresenter_3D();
            presenter.AcquisitionInterpreter = Interpreter;
            presenter.ResetGraph += this.Presenter_ResetGraph;
            this.AcquisitionInterpreterPresenter.Add(presenter);

            // Every added interpreter rebuilds the graph. While a channel is being loaded, the
            // first interpreters may produce a null graph until all three usages are present.
            this.ResetGraph();
        }

        /// <summary>
        /// This method is called if <see cref="TAPIM.AcquisitionInterpreter"/> is removed from a <see cref="TAPIM.Channel"/>.
        /// </summary>
        /// <param name="Interpreter"><see cref="TAPIM.AcquisitionInterpreter"/> which was removed</param>
        private void AcquisitionInterpreterRemoved(TAPIM.AcquisitionInterpreter Interpreter)
        {
            // Interpreters that have no presenter are ignored.
            AcquisitionInterpreterPresenter_3D r = this.AcquisitionInterpreterPresenter.FirstOrDefault(x => x.AcquisitionInterpreter == Interpreter);

            if (r != null)
            {
                this.AcquisitionInterpreterRemoved(r);
            }
        }

        /// <summary>
        /// This method is called if <see cref="TAPIM.Channel"/> loses a <see cref="TAPIM.AcquisitionInterpreter"/>.
        /// </summary>
        /// <param name="Presenter"><see cref="AcquisitionInterpreterPresenter"/> which was removed</param>
        private void AcquisitionInterpreterRemoved(AcquisitionInterpreterPresenter_3D Presenter)
        {
            // The handler is detached before Dispose, so the removed presenter can no longer
            // trigger ResetGraph on this channel.
            Presenter.ResetGraph -= this.Presenter_ResetGraph;
            Presenter.Dispose();

            this.AcquisitionInterpreterPresenter.Remove(Presenter);

            this.ResetGraph();
        }
        
        /// <summary>
        /// Set the <see cref="TwinCAT.Measurement.Scope.API.Model.CapStyle"/>.
        /// </summary>
        private void SetCapStyleProperties()
        {
            if (CStyle != null && ChannelView != null)
            {
                this.ChannelView.StartCapColor = CStyle.DisplayColor;
                // When enabled, the start cap uses mode 1 and the end cap uses mode 3. Any value
                // other than true gives mode 0. Both caps share the cap colour and size.
                this.ChannelView.StartCapMode = CStyle.StartCap == true ? 1 : 0;
                this.ChannelView.StartCapSize = CStyle.CapSize;
                this.ChannelView.EndCapColor = CStyle.DisplayColor;
                this.ChannelView.EndCapMode = CStyle.EndCap == true ? 3 : 0;
                this.ChannelView.EndCapSize = CStyle.CapSize;
            }
        }

        /// <summary>
        /// Set the <see cref="TwinCAT.Measurement.Scope.API.Model.SeriesStyle"/>.
        /// </summary>
        private void SetSeriesStyleProperties()
        {
            if (SStyle != null && this.ChannelView != null)
            {
                // Set the SeriesAppearance of the LineChart.
                this.ChannelView.MarkColor = SStyle.MarkColor;
                this.ChannelView.MarkSize = SStyle.MarkSize;
                this.ChannelView.LineWidth = SStyle.LineWidth;
                // These casts copy enum values by number. The model and chart enums must keep
                // matching numeric values.
                this.ChannelView.MarkMode = (int)SStyle.MarkState;
                this.ChannelView.SeriesType = (Scope2.Charting.ChartingBase.SeriesTypes)SStyle.SeriesType;
                this.ChannelView.FillColor = SStyle.FillColor;
                this.ChannelView.FillMode = (int)SStyle.FillMode;
            }
        }

        /// <summary>
        /// Set the <see cref="TwinCAT.Measurement.Scope.API.Model.ChannelStyle"/>.
        /// </summary>
        private void SetStyleProperties()
        {
            if (Style != null && ChannelView != null)
            {
                // Visibility is the only setting taken from ChannelStyle itself.
                this.ChannelView.Visible = this.Style.Visible;
            }
        }
        
        #endregion

        #region EventHandlers

        /// <summary>
        /// Is called if a new data is published to a <see cref="ChannelPresenter_3D"/>.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments: <see cref="AddXYDataEventArgs"/></param>
        private void ChannelModel_NewData(object sender, AddDataEventArgs e)
        {
            if (ChannelView != null)
            {
                // Only XY data is drawn. Other AddDataEventArgs are ignored.
                if (e is AddDataXYEventArgs xy)
                {
                    // Remove all values, which lies in the new interval.
                    ChannelView.RemoveBeginRange(xy.DisplayStartTime, false);
                    ChannelView.RemoveEndRange(xy.DisplayEndTime, false);

                    // A graph exists only when all three usages had a type, so each First is
                    // expected to find its interpreter. First throws if a usage is missing.
                    SingleChannelFrame FrameValueX = e.Frame.SingleFrames[this.ChannelModel.SubMember.OfType<AcquisitionInterpreter>().First(y => y.Usage == DataUsage.X).Acquisition.ScopeClientChannel];
                    SingleChannelFrame FrameValueY = e.Frame.SingleFrames[this.ChannelModel.SubMember.OfType<AcquisitionInterpreter>().First(y => y.Usage == DataUsage.Y).Acquisition.ScopeClientChannel];
                    SingleChannelFrame FrameValueZ = e.Frame.SingleFrames[this.ChannelModel.SubMember.OfType<AcquisitionInterpreter>().First(y => y.Usage == DataUsage.Z).Acquisition.ScopeClientChannel];

                    // An empty frame adds nothing. This check also guards the Times[0] and
                    // last-index reads below.
                    if (xy.Frame.Times.Count > 0)
                    {
                        if (xy.Direction == Direction.Forward)
                        {
                            // Forward data is appended after points from the frame's first time
                            // onward have been cut off. This keeps resent samples from appearing
                            // twice.
                            this.ChannelView.RemoveEndRange(xy.Frame.Times[0], true);
                            this.ChannelView.AddRange(FrameValueX.Values, FrameValueY.Values, FrameValueZ.Values, xy.Frame.Times, ConverterValuesToLineStateIndexPair(e.Frame));
                        }
                        else if (xy.Direction == Direction.Reverse)
                        {
                            // Reverse data is inserted in front after points up to the frame's
                            // last time have been cut off.
                            this.ChannelView.RemoveBeginRange(xy.Frame.Times[xy.Frame.Times.Count - 1], true);
                            this.ChannelView.InsertRange(FrameValueX.Values, FrameValueY.Values, FrameValueZ.Values, xy.Frame.Times, ConverterValuesToLineStateIndexPair(e.Frame));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts created Scope Client <see cref="TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs.ChannelFrame"/> to Linechart 
        /// <see cref="TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair"/> to be able to draw the dynamic line states.
        /// </summary>
        /// <param name="Frame">Channel frame.</param>
        /// <returns>Array of <see cref="TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair"/> if line states are available, otherwise <see langword="null"/>.</returns>
        protected TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[] ConverterValuesToLineStateIndexPair(DisplayFrameEventArgs.ChannelFrame Frame)
        {
            // Without a DynamicStyleContainer no line states are passed, and the graph draws with
            // its static style.
            if (this.DynamicStyle == null)
            {
                return null;
            }
            else
            {
                List<TwinCAT.Measurement.Scope.API.Model.LinestateIndexPair> lineStates = this.DynamicStyle.ValuesToLineStateIndexPair(Frame);
                TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[] fileterdLineStates = new TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[lineStates.Count];
                for (int i = 0; i < lineStates.Count; i++)
                {
                    // Each line state is cast by value to the chart's Linestate, and the index is
                    // kept unchanged.
                    fileterdLineStates[i] = new TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair(lineStates[i].Index, lineStates[i].LineState.Select(x => (TwinCAT.Scope2.Charting.ChartingBase.Linestate)x).ToArray());
                }
                return fileterdLineStates;
            }
        }

        /// <summary>
        /// Clears the data of the <see cref="TwinCAT.Scope2.Charting.ChartingBase.BaseChart.ChartElement"/> of <see cref="ChannelPresenter"/>.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ChannelModel_ClearData(object sender, EventArgs e)
        {
            if (ChannelView != null)
            {
                ChannelView.ClearValues();
            }
        }

        /// <summary>
        /// This method is called when a member of <see cref="ChannelModel"/> changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ChannelModel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            foreach (MeasurementMemberBase member in e.Added)
            {
                // An added ChannelStyle replaces the current one, even if one is already set.
                if (member is TAPIM.ChannelStyle s)
                {
                    this.Style = s;
                }
                else if (member is TAPIM.AcquisitionInterpreter interpreter)
                {
                    this.AcquisitionInterpreterAdded(interpreter);
                }
                else if (member is TAPIM.DynamicStyleContainer sdyn)
                {
                    this.DynamicStyle = sdyn;
                }
            }

            foreach (MeasurementMemberBase member in e.Removed)
            {
                if (member is TAPIM.ChannelStyle s)
                {
                    if (this.Style == s)
                    {
                        // When the current style is removed, the first ChannelStyle still listed
                        // is used, or null if none is left.
                        this.Style = ChannelModel.SubMember.OfType<TAPIM.ChannelStyle>().FirstOrDefault();
                    }
                }
                else if (member is TAPIM.AcquisitionInterpreter interpreter)
                {
                    this.AcquisitionInterpreterRemoved(interpreter);
                }
                else if (member is TAPIM.DynamicStyleContainer sdyn)
                {
                    if (sdyn == this.DynamicStyle)
                    {
                        // Unlike the style, a removed dynamic style has no fallback to another
                        // container.
                        this.DynamicStyle = null;
                    }
                }
            }
        }

        /// <summary>
        /// This method is called when a member of <see cref="Style"/> changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Style_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            foreach (MeasurementMemberBase member in e.Added)
            {
                if (member is TAPIM.SeriesStyle s)
                {
                    this.SStyle = s;
                }
                else if (member is TAPIM.CapStyle captyle)
                {
                    this.CStyle = captyle;
                }
            }

            foreach (MeasurementMemberBase member in e.Removed)
            {
                if (member is TAPIM.SeriesStyle s)
                {
                    if (this.SStyle == s)
                    {
                        // When the current series style is removed, the display falls back to
                        // whatever SubStyle now returns.
                        this.SStyle = this.Style.SubStyle<TAPIM.SeriesStyle>();
                    }
                }
                else if (member is TAPIM.CapStyle captyle)
                {
                    if (this.CStyle == captyle)
                    {
                        this.CStyle = this.Style.SubStyle<TAPIM.CapStyle>();
                    }
                }
            }
        }

        /// <summary>
        /// This method is called when a property of the <see cref="SStyle"/> was changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void SStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetSeriesStyleProperties();
        }

        /// <summary>
        /// This method is called when a property of the <see cref="CStyle"/> was changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void CapStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetCapStyleProperties();
        }

        /// <summary>
        /// This method is called when a property of the <see cref="TAPIM.Channel"/> was changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ChannelModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ChannelView != null)
            {
                switch (e.PropertyName)
                {
                    case "DisplayColor":
                        // DisplayColor is the only channel property that is tracked. Other
                        // property changes leave the graph untouched.
                        ChannelView.LineColor = ChannelModel.DisplayColor;
                        break;
                }
            }
        }

        /// <summary>
        /// This method is called when a property of <see cref="Style"/> was changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Style_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetStyleProperties();
        }

        /// <summary>
        /// This method is called when <see cref="AcquisitionInterpreterPresenter"/> lost or gained a new <see cref="TAPIM.Acquisition"/>.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Presenter_ResetGraph(object sender, EventArgs e)
        {
            // This runs for interpreter presenter resets and for the channel's EnabledChanged
            // event. Disabling the channel results in a null graph.
            this.ResetGraph();
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Releases all resources associated with this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clearing the model first unhooks its events and disposes the interpreter
                // presenters. Clearing the view afterwards still raises RemoveGraph, but no
                // interpreter is left to detach from it.
                this.ChannelModel = null;
                this.ChannelView = null;
            }

            this.disposed = true;
        }
        #endregion
    }
}
