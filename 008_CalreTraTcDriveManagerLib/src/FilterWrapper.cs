/*
 * Keeps a controller filter and an editable, type-specific parameter block in step.
 * ResetParameterBlock builds the block from the filter's four generic values, the low- and
 * high-pass frequency and damping. It runs at construction and whenever a different filter is
 * assigned. UpdateFilter works the other way, turning the block back into those four values, so
 * callers edit a block property and then call UpdateFilter with that property's name. When there
 * is no block, as for NoFilter, UpdateFilter does nothing.
 */
using System;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerLib
{
	public class FilterWrapper
	{
		#region Members

		private ControllerFilter filter = null;
		private ParameterBlock currentParameterBlock = null;

		#endregion

		#region Properties

		public FilterWrapper(ControllerFilter filter)
		{
			this.filter = filter;
			this.ResetParameterBlock();
		}

		public ControllerFilter Filter
		{
			get
			{
				return filter;
			}
			set
			{
				// Reference comparison: assigning the same instance does not rebuild the block, so
				// edits made on the current block are kept.
				if (filter != value)
				{
					filter = value;
					this.ResetParameterBlock();
				}
			}
		}

		public ParameterBlock CurrentParameterBlock { get { return this.currentParameterBlock; } }

		#endregion

		#region API

		public void ResetParameterBlock()
		{
			if (filter != null)
			{
				if (filter.FilterType == ControllerFilterType.NoFilter)
				{
					this.currentParameterBlock = null;
				}
				else if (filter.FilterType == ControllerFilterType.LowPass1stOrder)
				{
					this.currentParameterBlock = new LowPass1stOrderFilter();
				}
				else if (filter.FilterType == ControllerFilterType.LowPass2ndOrder)
				{
					this.currentParameterBlock = new LowPass2ndOrderFilter();
				}
				else if (filter.FilterType == ControllerFilterType.PhaseCorrection1stOrder)
				{
					this.currentParameterBlock = new PhaseCorrection1stOrderFilter();
				}
				else if (filter.FilterType == ControllerFilterType.PhaseCorrection2ndOrder)
				{
					this.currentParameterBlock = new PhaseCorrection2ndOrderFilter();
				}
				else if (filter.FilterType == ControllerFilterType.Notch)
				{
					this.currentParameterBlock = new NotchFilter();
				}
				// Nothing to fill in when no block exists, as for NoFilter.
				if (this.currentParameterBlock == null)
					return;
                if (this.currentParameterBlock is LowPass1stOrderFilter)
				{
					var lpfilter = this.currentParameterBlock as LowPass1stOrderFilter;
					lpfilter.CutoffFrequency = filter.LowPassFrequency;
					// The time constant is 1/(2π·f): 100 Hz gives about 1.59 ms.
					lpfilter.TimeConstant = 1.0 / (2.0 * Math.PI * lpfilter.CutoffFrequency);
				}
				else if (this.currentParameterBlock is LowPass2ndOrderFilter)
				{
					var lpfilter = this.currentParameterBlock as LowPass2ndOrderFilter;
					lpfilter.Damping = filter.LowPassDamping;
					lpfilter.CutoffFrequency = filter.LowPassFrequency;
					lpfilter.TimeConstant = 1.0 / (2.0 * Math.PI * lpfilter.CutoffFrequency);
				}
				else if (this.currentParameterBlock is PhaseCorrection1stOrderFilter)
				{
					var phfilter = this.currentParameterBlock as PhaseCorrection1stOrderFilter;
					phfilter.Frequency = filter.LowPassFrequency;
					// Gain at infinite frequency is the low-pass over the high-pass frequency,
					// e.g. 200 Hz / 50 Hz = 4; UpdateFilter reverses this.
					phfilter.GainAtInfiniteFrequency = filter.LowPassFrequency / filter.HighPassFrequency;
				}
				else if (this.currentParameterBlock is PhaseCorrection2ndOrderFilter)
				{
					var phfilter = this.currentParameterBlock as PhaseCorrection2ndOrderFilter;
					phfilter.LowPassFrequency = filter.LowPassFrequency;
					phfilter.HighPassFrequency = filter.HighPassFrequency;
					phfilter.LowPassDamping = filter.LowPassDamping;
					phfilter.HighPassDamping = filter.HighPassDamping;
				}
				else if (this.currentParameterBlock is NotchFilter)
				{
					var notchfilter = this.currentParameterBlock as NotchFilter;
					// This branch also writes to the filter itself, setting its high-pass
					// frequency equal to the low-pass one, since a notch uses a single frequency.
					filter.HighPassFrequency = filter.LowPassFrequency;
					notchfilter.Frequency = filter.LowPassFrequency;
					// Bandwidth is damping × 2f, so 0.5 at 100 Hz gives 100 Hz. Depth in dB is
					// 20·log10 of low-pass over high-pass damping, so 0.5 / 0.05 gives 20 dB.
					notchfilter.BandWidth = filter.LowPassDamping * (2 * filter.LowPassFrequency);
					notchfilter.Depth = 20.0 * Math.Log10(filter.LowPassDamping / filter.HighPassDamping);
				}
			}
		}

		public void UpdateFilter(string paraDefName)
		{
			// paraDefName names the block property just edited. For the low-pass blocks it decides
			// which value drives the others, and an unmatched name changes nothing. The
			// phase-correction and notch branches ignore it and copy every value.
			if (this.currentParameterBlock is LowPass1stOrderFilter)
			{
				var lpfilter = this.currentParameterBlock as LowPass1stOrderFilter;
				if (paraDefName == "CutoffFrequency")
				{
					filter.LowPassFrequency = lpfilter.CutoffFrequency;
					lpfilter.TimeConstant = 1.0 / (2.0 * Math.PI * lpfilter.CutoffFrequency);
					// A first-order low pass uses only the low-pass frequency, so the other three
					// values are cleared.
					filter.LowPassDamping = 0;
					filter.HighPassFrequency = 0;
					filter.HighPassDamping = 0;
				}
				else if (paraDefName == "TimeConstant")
				{
					// Reverses the time-constant rule: 1.59 ms gives about 100 Hz.
					lpfilter.CutoffFrequency = 1.0 / (2.0 * Math.PI * lpfilter.TimeConstant);
					filter.LowPassFrequency = lpfilter.CutoffFrequency;
					filter.LowPassDamping = 0;
					filter.HighPassFrequency = 0;
					filter.HighPassDamping = 0;
				}
			}
			else if (this.currentParameterBlock is LowPass2ndOrderFilter)
			{
				var lpfilter = this.currentParameterBlock as LowPass2ndOrderFilter;
				if (paraDefName == "CutoffFrequency")
				{
					filter.LowPassFrequency = lpfilter.CutoffFrequency;
					lpfilter.TimeConstant = 1.0 / (2.0 * Math.PI * lpfilter.CutoffFrequency);
					filter.LowPassDamping = lpfilter.Damping;
					filter.HighPassFrequency = 0;
					filter.HighPassDamping = 0;
				}
				else if (paraDefName == "Damping")
				{
					filter.LowPassFrequency = lpfilter.CutoffFrequency;
					filter.LowPassDamping = lpfilter.Damping;
					filter.HighPassFrequency = 0;
					filter.HighPassDamping = 0;
				}
				else if (paraDefName == "TimeConstant")
				{
					lpfilter.CutoffFrequency = 1.0 / (2.0 * Math.PI * lpfilter.TimeConstant);
					filter.LowPassFrequency = lpfilter.CutoffFrequency;
					filter.LowPassDamping = lpfilter.Damping;
					filter.HighPassFrequency = 0;
					filter.HighPassDamping = 0;
				}
			}
			else if (this.currentParameterBlock is PhaseCorrection1stOrderFilter)
			{
				var phfilter = this.currentParameterBlock as PhaseCorrection1stOrderFilter;
				filter.LowPassFrequency = phfilter.Frequency;
				// HighPassFrequency = Frequency / Gain, so 200 Hz with a gain of 4 gives 50 Hz.
				filter.HighPassFrequency = phfilter.Frequency / phfilter.GainAtInfiniteFrequency;
				filter.LowPassDamping = 0;
				filter.HighPassDamping = 0;
			}
			else if (this.currentParameterBlock is PhaseCorrection2ndOrderFilter)
			{
				var phfilter = this.currentParameterBlock as PhaseCorrection2ndOrderFilter;
				filter.LowPassFrequency = phfilter.LowPassFrequency;
				filter.HighPassFrequency = phfilter.HighPassFrequency;
				filter.LowPassDamping = phfilter.LowPassDamping;
				filter.HighPassDamping = phfilter.HighPassDamping;
			}
			else if (this.currentParameterBlock is NotchFilter)
			{
				var notchfilter = this.currentParameterBlock as NotchFilter;
				filter.LowPassFrequency = notchfilter.Frequency;
				filter.HighPassFrequency = notchfilter.Frequency;
				filter.LowPassDamping = notchfilter.BandWidth / (2 * notchfilter.Frequency);
				// Reverses the depth formula: 20 dB divides the low-pass damping by 10 to give the
				// high-pass damping.
				filter.HighPassDamping = filter.LowPassDamping / Math.Pow(10, notchfilter.Depth / 20.0);
			}
		}

		#endregion
	}
}
