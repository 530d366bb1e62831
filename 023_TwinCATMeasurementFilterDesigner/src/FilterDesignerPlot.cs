/*
 * Holds filter coefficient sets and keeps its scale mode, magnitude mode and x-axis scale in step
 * with theirs in both directions. It also recomputes the plotted frequency range whenever sample
 * rates or scale settings change. Each property setter follows one pattern: a cancellable
 * validating event, a property-changing notice, the field assignment, then a changed handler that
 * pushes the value to child sets and raises events. UploadFilterFromTerminal reads
 * semicolon-separated filter descriptions from CoE registers and turns them into new filter sets.
 * EL3751FilterPlot only inherits this behaviour.
 */
namespace TwinCAT.Measurement.FilterDesigner
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using TwinCAT.Measurement.ProjectBase;
	using System.Linq;
	using TwinCAT.Scope2.Charting.ChartingBase;
	using TwinCAT.Ads;
	using System.Text;

	public class FilterDesignerPlot : MeasurementMemberContainerBase, IDisposable
	{
		// Static Members
		static int memberCount = 0;

		// Fields
		private EScaleMode _thisScaleMode = EScaleMode.AutoX;
		private EMagnitudeMode _magnitudeMode = EMagnitudeMode.normalized;
		private EXAxisScale _xAxisScale = EXAxisScale.Logarithmic;
		private AmsNetId _targetNetId = AmsNetId.LocalHost;

		/// <summary>
		/// Starts at 1 to 10000, the same range AdaptFrequencyRange falls back to for automatic
		/// logarithmic scaling when no coefficient sets exist.
		/// </summary>
		ValueRange valueRange = new ValueRange(1,10000);

		// Construction / Destruction
		public FilterDesignerPlot()
			: base()
			{
			this.SortPriority = memberCount++; // Sort members by Initial Creation Order
			IsFileBased = false;
			Suffix = ".tcfilterplot";

			// Only the default constructor sets a title; the copy constructor does not assign
			// Title itself.
			Title = "Filter Plot";
			}

		/// <summary>
		/// The copy gets a fresh SortPriority, overwriting anything base(iplot) may have set, so it
		/// sorts after every earlier plot rather than next to its source.
		/// </summary>
		public FilterDesignerPlot(FilterDesignerPlot iplot)
			: base(iplot)
			{
			this.SortPriority = memberCount++; // Sort members by Initial Creation Order
			IsFileBased = false;
			Suffix = ".tcfilterplot";
			}

		// Properties
		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		[XmlIgnore()]
		public EScaleMode ScaleMode
			{
			get
				{
				return this._thisScaleMode;
				}
			set
				{
				// The setter does nothing when the value is unchanged or a validating subscriber
				// cancels. The unchanged check also stops the echo from child sets, whose change
				// handlers write the same value back here.
				if ((this._thisScaleMode != value) && (this.OnScaleModeValidating(value)))
					{
					this.OnBeforeScaleModeChanged();
					this._thisScaleMode = value;
					this.OnScaleModeChanged();
					}
				}
			}
		/// <summary>
		/// With no subscribers Cancel stays false, so the change is always accepted; any subscriber
		/// setting Cancel to true vetoes it.
		/// </summary>
		protected internal virtual bool OnScaleModeValidating(EScaleMode value)
			{
			ValidatingEventArgs e = new ValidatingEventArgs(value); e.Cancel = false;  // init to false
			if (this.ScaleModeValidating != null)
				this.ScaleModeValidating(this, e);
			return (!e.Cancel);
			}
		public event EventHandler<ValidatingEventArgs> ScaleModeValidating;
		protected internal virtual void OnBeforeScaleModeChanged()
			{
			this.RaisePropertyChanging("ScaleMode");
			}
		public event EventHandler ScaleModeChanged;
		/// <summary>
		/// Setting each child's ScaleMode makes those sets raise their own change events, which
		/// call AddSet_ScaleModeChanged. That writes the same value back and stops at the equality
		/// check in the setter.
		/// </summary>
		protected internal virtual void OnScaleModeChanged()
			{
			foreach(FilterDesignerFilterSetCoeff ifset in this.subMember.OfType<FilterDesignerFilterSetCoeff>())
				{
				ifset.ScaleMode = ScaleMode;
				}
			// Runs before ScaleModeChanged is raised, so subscribers already see the FreqRange
			// that matches the new mode.
			AdaptFrequencyRange();

			if (this.ScaleModeChanged != null)
				this.ScaleModeChanged(this, new EventArgs());
			this.RaisePropertyChanged("ScaleMode", true);
			}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		public EMagnitudeMode MagnitudeMode
		{
			get
			{
				return this._magnitudeMode;
			}
			set
			{
				if ((this._magnitudeMode != value) && (this.OnMagnitudeModeValidating(value)))
				{
					this.OnBeforeMagnitudeModeChanged();
					this._magnitudeMode = value;
					this.OnMagnitudeModeChanged();
				}
			}
		}
		protected internal virtual bool OnMagnitudeModeValidating(EMagnitudeMode value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value); e.Cancel = false;  // init to false
			if (this.MagnitudeModeValidating != null)
				this.MagnitudeModeValidating(this, e);
			return (!e.Cancel);
		}
		public event EventHandler<ValidatingEventArgs> MagnitudeModeValidating;
		protected internal virtual void OnBeforeMagnitudeModeChanged()
		{
			this.RaisePropertyChanging("MagnitudeMode");
		}
		public event EventHandler MagnitudeModeChanged;
		protected internal virtual void OnMagnitudeModeChanged()
		{
			// Unlike the other two mode handlers, this one does not recompute the frequency range,
			// since AdaptFrequencyRange does not read MagnitudeMode.
			foreach (FilterDesignerFilterSetCoeff ifset in this.subMember.OfType<FilterDesignerFilterSetCoeff>())
			{
				ifset.MagnitudeMode = MagnitudeMode;
			}

			if (this.MagnitudeModeChanged != null)
				this.MagnitudeModeChanged(this, new EventArgs());
			this.RaisePropertyChanged("MagnitudeMode", true);
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		public EXAxisScale XAxisScale
			{
			get
				{
				return this._xAxisScale;
				}
			set
				{
				if ((this._xAxisScale != value) && (this.OnXAxisScaleValidating(value)))
					{
					this.OnBeforeXAxisScaleChanged();
					this._xAxisScale = value;
					this.OnXAxisScaleChanged();
					}
				}
			}
		protected internal virtual bool OnXAxisScaleValidating(EXAxisScale value)
			{
			ValidatingEventArgs e = new ValidatingEventArgs(value); e.Cancel = false;  // init to false
			if (this.XAxisScaleValidating != null)
				this.XAxisScaleValidating(this, e);
			return (!e.Cancel);
			}
		public event EventHandler<ValidatingEventArgs> XAxisScaleValidating;
		protected internal virtual void OnBeforeXAxisScaleChanged()
			{
			this.RaisePropertyChanging("XAxisScale");
			}
		public event EventHandler XAxisScaleChanged;
		protected internal virtual void OnXAxisScaleChanged()
			{
			foreach (FilterDesignerFilterSetCoeff ifset in this.subMember.OfType<FilterDesignerFilterSetCoeff>())
				{
				ifset.XAxisScale = XAxisScale;
				}
			// The x-axis scale decides which AdaptFrequencyRange branch runs, so the range is
			// rebuilt before listeners are notified.
			AdaptFrequencyRange();

			if (this.XAxisScaleChanged != null)
				this.XAxisScaleChanged(this, new EventArgs());
			this.RaisePropertyChanged("XAxisScale", true);
			}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Target")] 
		[XmlIgnore]
		public AmsNetId TargetNetId
			{
			get
				{
				return this._targetNetId;
				}
			set
				{
				if ((this._targetNetId != value) && (this.OnTargetNetIdValidating(value)))
					{
					// The changing notice is skipped only while the old id is null; the field
					// starts as LocalHost.
					if (this._targetNetId != null)
						{
						this.OnBeforeTargetNetIdChanged();
						}

					this._targetNetId = value;
					this.OnTargetNetIdChanged();
					}
				}
			}
		
		protected internal virtual bool OnTargetNetIdValidating(AmsNetId value)
			{
			ValidatingEventArgs e = new ValidatingEventArgs(value); e.Cancel = false;  // init to false
			if (this.TargetNetIdValidating != null)
				this.TargetNetIdValidating(this, e);
			return (!e.Cancel);
			}

		public event EventHandler<ValidatingEventArgs> TargetNetIdValidating;
		
		protected internal virtual void OnBeforeTargetNetIdChanged()
			{
			this.RaisePropertyChanging("TargetNetId");
			}

		public event EventHandler TargetNetIdChanged;
		
		/// <summary>
		/// Unlike the display modes, the target id is not passed on to child sets.
		/// </summary>
		protected internal virtual void OnTargetNetIdChanged()
			{
			if (this.TargetNetIdChanged != null)
				this.TargetNetIdChanged(this, new EventArgs());
			this.RaisePropertyChanged("TargetNetId", true);
			}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		[XmlIgnore]
		public ValueRange FreqRange
			{
			get
				{
					return this.valueRange;
				}
			set
				{
				// A validating subscriber can cancel a range computed by AdaptFrequencyRange,
				// which then leaves the previous range in place.
				if ((this.valueRange != value) && (this.OnFreqRangeValidating(value)))
					{
					if (this.valueRange != null)
						{
						this.OnBeforeFreqRangeChanged();
						}

					this.valueRange = value;
					this.OnFreqRangeChanged();
					}
				}
			}
		
		protected internal virtual bool OnFreqRangeValidating(ValueRange value)
			{
			ValidatingEventArgs e = new ValidatingEventArgs(value); e.Cancel = false;  // init to false
			if (this.FreqRangeValidating != null)
				this.FreqRangeValidating(this, e);
			return (!e.Cancel);
			}

		public event EventHandler<ValidatingEventArgs> FreqRangeValidating;
		
		protected internal virtual void OnBeforeFreqRangeChanged()
			{
			this.RaisePropertyChanging("FreqRange");
			}

		public event EventHandler FreqRangeChanged;
		
		protected internal virtual void OnFreqRangeChanged()
			{
			if (this.FreqRangeChanged != null)
				this.FreqRangeChanged(this, new EventArgs());
			this.RaisePropertyChanged("FreqRange", true);
			}
		#region methods

		/// <summary>
		/// The plot's current modes are copied into the new set before its events are subscribed,
		/// so those assignments do not bounce back into this plot. The range is then recomputed to
		/// include the new set's sample rate.
		/// </summary>
		protected override void _AddMember(MeasurementMemberBase add)
			{
			base._AddMember(add);
            if (add is FilterDesignerFilterSetCoeff iset)
                {
                iset.MagnitudeMode = MagnitudeMode;
                iset.MagnitudeModeChanged += new EventHandler(AddSet_MagnitudeModeChanged);
                iset.XAxisScale = XAxisScale;
                iset.XAxisScaleChanged += new EventHandler(AddSet_XAxisScaleChanged);
                iset.ScaleMode = ScaleMode;
                iset.ScaleModeChanged += new EventHandler(AddSet_ScaleModeChanged);
                iset.SampleRateChanged += new EventHandler(AddSet_SampleRateChanged);
                iset.LowerFrequencyLimitChanged += new EventHandler(AddSet_LowerFrequencyLimitChanged);
                AdaptFrequencyRange();
                }
			}

		/// <summary>
		/// Every FilterDesignerSetBase child is marked file based, and its path is cleared when it
		/// does not end with that set's own suffix. For example, a path ending in ".txt" is cleared
		/// unless the suffix is ".txt".
		/// </summary>
		protected override void OnSubMemberAdded(MeasurementMemberBase Added)
			{
			base.OnSubMemberAdded(Added);

            if (Added is FilterDesignerSetBase dessetbase)
                {
                dessetbase.IsFileBased = true;

                if (!dessetbase.FilePath.EndsWith(dessetbase.Suffix))
                    {
                    dessetbase.SetFilePath(string.Empty);
                    }
                }
			}

		/// <summary>
		/// When one set changes, the plot setter pushes the value on to every other coefficient
		/// set, so the change applies plot-wide.
		/// </summary>
		private void AddSet_XAxisScaleChanged(object sender, EventArgs e)
			{
			this.XAxisScale = ((FilterDesignerFilterSetCoeff)sender).XAxisScale;
			}

		/// <summary>
		/// A lower-limit change only triggers a range recompute; the plot stores no limit of its
		/// own.
		/// </summary>
		private void AddSet_LowerFrequencyLimitChanged(object sender, EventArgs e)
			{
			AdaptFrequencyRange();
			}

		private void AddSet_ScaleModeChanged(object sender, EventArgs e)
			{
			this.ScaleMode = ((FilterDesignerFilterSetCoeff)sender).ScaleMode;
			}

		private void AddSet_SampleRateChanged(object sender, EventArgs e)
			{
			AdaptFrequencyRange();
			}

		private void AddSet_MagnitudeModeChanged(object sender, EventArgs e)
			{
			this.MagnitudeMode = ((FilterDesignerFilterSetCoeff)sender).MagnitudeMode;
			}

		/// <summary>
		/// maxnyquist starts at double.Epsilon, the smallest positive double, so any set with a
		/// positive sample rate replaces it with half that rate.
		/// </summary>
		private void AdaptFrequencyRange()
            {
            double maxnyquist = double.Epsilon;
			foreach(FilterDesignerFilterSetCoeff ifset in this.subMember.OfType<FilterDesignerFilterSetCoeff>())
				{        
				if(ifset.SampleRate / 2 > maxnyquist)
				    {
					maxnyquist = ifset.SampleRate / 2;
				    }
				}

			// Automatic logarithmic mode spans from the lowest sample rate divided by 10000 up to
			// the highest Nyquist frequency. Sets at 1000 and 48000 Hz give 0.1 to 24000.
			if(ScaleMode == EScaleMode.AutoX && XAxisScale == EXAxisScale.Logarithmic)
            {
				// min max
                double minrate = double.MaxValue;

				foreach(FilterDesignerFilterSetCoeff ifset in this.subMember.OfType<FilterDesignerFilterSetCoeff>())
                    {        
				    if(ifset.SampleRate < minrate)
					    {
					    minrate = ifset.SampleRate;
					    }

                    }

                // Both start values are still untouched when there are no coefficient sets, so the
                // default 1 to 10000 is used.
                if(minrate == double.MaxValue && maxnyquist == double.Epsilon)
                {
                this.FreqRange = new ValueRange(1,10000);
                return;
                }

                minrate = minrate / 10000;
                this.FreqRange = new ValueRange(minrate, maxnyquist);
            }
			else if(XAxisScale == EXAxisScale.Linear)
            {
				// The linear branch does not check ScaleMode, so a linear axis is reset to 0 to
				// Nyquist even outside AutoX mode. With no positive rates it uses 0 to 5000.
				// Logarithmic scaling outside AutoX leaves FreqRange unchanged.
				if(maxnyquist == double.Epsilon)
                {
                this.FreqRange = new ValueRange(0,5000);
                }
                else
                {
                this.FreqRange = new ValueRange(0, maxnyquist);
                }
            }
			}

		/// <summary>
		/// Detaches the handlers attached in _AddMember and recomputes the range after the base
		/// removal has run.
		/// </summary>
		protected override void _RemoveMember(MeasurementMemberBase rem)
			{
			base._RemoveMember(rem);
            if (rem is FilterDesignerFilterSetCoeff iset)
                {
                iset.MagnitudeModeChanged -= new EventHandler(AddSet_MagnitudeModeChanged);
                iset.XAxisScaleChanged -= new EventHandler(AddSet_XAxisScaleChanged);
                iset.ScaleModeChanged -= new EventHandler(AddSet_ScaleModeChanged);
                iset.SampleRateChanged -= new EventHandler(AddSet_SampleRateChanged);
                AdaptFrequencyRange();
                }
			}

		/// <summary>
		/// Adds nothing to the base copy; the plot's own mode and range fields are not copied here.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org)
			{
			base._SetCopy(org);
			}

		#endregion

		/// <summary>
		/// Lets outside callers report errors through this member's Errorhandler.
		/// </summary>
		internal virtual void HandleExternalError(Exception err)
			{
			this.Errorhandler(err);
			}

		#region Upload Device Filters
		/// <summary>
		/// Returns one entry per bench only in some outcomes. "N/A", "Unknown" and descriptions
		/// with fewer than eight fields add a disabled set. An unrecognised field or any exception
		/// adds nothing, so the result can be shorter than target.
		/// </summary>
		public List<FilterDesignerFilterSet> UploadFilterFromTerminal(List<Filterbench> target, bool enableTermnialOptions)
			{
			List<FilterDesignerFilterSet> UploadedSetlist= new List<FilterDesignerFilterSet>();
			
			//Each filter will be treated on it's own.
			foreach (Filterbench currentFilterbench in target)
				{				
				FilterDesignerFilterSet tempFilteSet = new FilterDesignerFilterSet();// Store result
				// Splits into at most two parts at the first "I/O^". A path "A^I/O^B" gives Title
				// "B.", and a path without that separator leaves the default title.
				string[] pathtitle =	{"I/O^"};
				string[] title = currentFilterbench.BenchPath.Split(pathtitle, 2, StringSplitOptions.None);
				if(title.Length == 2)
					{
					tempFilteSet.Title = title[1] + ".";
					}
				
				try
					{

					// A separate CoE reader is created for each bench, using that bench's own net
					// id and port.
					CoEClass iCoEClass = new CoEClass(currentFilterbench.AmsNetId, currentFilterbench.AmsPort);
					byte[] iCoETemp = iCoEClass.fReadCoeReg(currentFilterbench.IdxCoeDiscriptionAdr, currentFilterbench.SubIdxCoeDiscriptionAdr, currentFilterbench.CoeDiscriptionSize); 
					string iDevicecontent = Encoding.ASCII.GetString(iCoETemp);
					// The register is read at a fixed size, so trailing NUL padding is removed
					// before the text is compared.
					iDevicecontent = iDevicecontent.TrimEnd('\0');

                    // Check if no or unknown filter is configured
                    if (iDevicecontent.Equals("N/A"))
						{
						tempFilteSet.EnableTerminalOptions = enableTermnialOptions;
						tempFilteSet.TerminalChannel = currentFilterbench.ChannelNo;
						tempFilteSet.TerminalFilter = currentFilterbench.FilterNo;
						tempFilteSet.Enabled = false;
						UploadedSetlist.Add(tempFilteSet);
						this.RaiseMessage("No filter configured for:" + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Warning);
						continue;
                        }
                    if (iDevicecontent.Equals("Unknown"))
						{
						tempFilteSet.EnableTerminalOptions = enableTermnialOptions;
						tempFilteSet.TerminalChannel = currentFilterbench.ChannelNo;
						tempFilteSet.TerminalFilter = currentFilterbench.FilterNo;
						tempFilteSet.Enabled = false;
						UploadedSetlist.Add(tempFilteSet);
						this.RaiseMessage("Unknown filter configured for: " + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Error);
						continue;
                        }

					// Field order is: impulse response, filter name, filter type, order, sample
					// rate, cutoff, bandwidth and pass band ripple. Any fields after the eighth
					// are ignored.
					string[] iDevicParam = iDevicecontent.Split(';');

							if(iDevicParam.Length >=8)
								{
								// Only IIR is accepted; any other value reports an error and skips
								// the bench without adding a set.
								if (iDevicParam[0].CompareTo(ImpulseResponse.IIR.ToString()) == 0)
									{
                                    tempFilteSet.ImpulseResponse = ImpulseResponse.IIR;
									}
								else{
									this.RaiseMessage("Unknown filter configured for: " + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Error);                                
									continue;
									}

								if (iDevicParam[1].CompareTo(FilterName.Butterworth.ToString()) == 0)
									{
                                    tempFilteSet.FilterName = FilterName.Butterworth;
									}
                                else if (iDevicParam[1].CompareTo(FilterName.Chebyshev.ToString()) == 0)
                                    {
                                    tempFilteSet.FilterName = FilterName.Chebyshev;
                                    }
                                else{
									this.RaiseMessage("Unknown filter configured for: " + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Error);                                
									continue;
									}

								if (iDevicParam[2].CompareTo(FilterType.BandPass.ToString()) == 0)
                                    {
                                    tempFilteSet.FilterType = FilterType.BandPass;
                                    }
                                else if (iDevicParam[2].CompareTo(FilterType.BandStop.ToString()) == 0)
                                    {
                                    tempFilteSet.FilterType = FilterType.BandStop;
                                    }
                                else if (iDevicParam[2].CompareTo(FilterType.HighPass.ToString()) == 0)
                                    {
                                    tempFilteSet.FilterType = FilterType.HighPass;
                                    }
                                else if (iDevicParam[2].CompareTo(FilterType.LowPass.ToString()) == 0)
                                    {
                                    tempFilteSet.FilterType = FilterType.LowPass;
                                    }
                                else{

									this.RaiseMessage("Unknown filter configured for: " + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Error);
									continue;
									}

								tempFilteSet.Order = Convert.ToInt16(iDevicParam[3]);
								tempFilteSet.SampleRate = Convert.ToDouble(iDevicParam[4]);
								tempFilteSet.CutOff = Convert.ToDouble(iDevicParam[5]);
								tempFilteSet.Bandwidth = Convert.ToDouble(iDevicParam[6]);
								tempFilteSet.PassBandRipple = Convert.ToDouble(iDevicParam[7]);
								// Uploaded sets always get 32-bit fixed-point precision; the
								// description text carries no precision field.
								tempFilteSet.Precision = EPrecision.FixedPoint32Bit;
								tempFilteSet.EnableTerminalOptions = enableTermnialOptions;
								tempFilteSet.TerminalChannel = currentFilterbench.ChannelNo;
								tempFilteSet.TerminalFilter = currentFilterbench.FilterNo;
								UploadedSetlist.Add(tempFilteSet);
								}
							else
								{
								tempFilteSet.EnableTerminalOptions = enableTermnialOptions;
								tempFilteSet.TerminalChannel = currentFilterbench.ChannelNo;
								tempFilteSet.TerminalFilter = currentFilterbench.FilterNo;
								tempFilteSet.Enabled = false;
								UploadedSetlist.Add(tempFilteSet);
								this.RaiseMessage("Unknown filter configured for: " + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Error);
								continue;
								}
					}
				catch (Exception ex)
					{	
					// Any failure, whether the CoE read, decoding or parsing, is passed to
					// Errorhandler and also reported as an unknown filter, and the loop goes on
					// with the next bench.
					Errorhandler(ex);
					this.RaiseMessage("Unknown filter configured for: " + currentFilterbench.BenchPath, MessageEventArgs.MessageType.Error);
					continue;
					}
				}

			return UploadedSetlist;
			}
		#endregion

		#region IDisposable Members
		[Browsable(false)]
		public bool Disposed
			{
			get
				{
				return disposed;
				}
			}

		protected bool disposed = false;
		/// <summary>
		/// Releases nothing: both the explicit and the finalizer path only set the disposed flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
			{
			if (!this.disposed)
				{
				}
            this.disposed = true;
			}

		~FilterDesignerPlot()
			{
			Dispose(false);
			}

		/// <summary>
		/// Once Dispose has run, the finalizer is suppressed, so Dispose(false) is not called again
		/// later.
		/// </summary>
		public void Dispose()
			{
			Dispose(true);
			GC.SuppressFinalize(this);
            }
        #endregion
    }

	/// <summary>
	/// Adds no members and only calls the base default constructor, so it behaves exactly like
	/// FilterDesignerPlot.
	/// </summary>
	public class EL3751FilterPlot : FilterDesignerPlot
		{
		public EL3751FilterPlot()
			: base()
			{
			}		
		}
}
