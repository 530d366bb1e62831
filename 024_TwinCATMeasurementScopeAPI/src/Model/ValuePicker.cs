/*
 * Reads one channel's sample at a caller-set Index from a frame as a double; the channel's Values
 * must be a List<object> of IConvertible items.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
	internal class ValuePicker
	{
		private DisplayFrameEventArgs.ChannelFrame Frame;
		internal int Index;

		public ValuePicker(DisplayFrameEventArgs.ChannelFrame Frame)
		{
			this.Frame = Frame;
		}

		public double GetValue(ClientChannel Channel)
		{
			return ((IConvertible)((List<object>)Frame.SingleFrames[Channel].Values)[Index]).ToDouble(null);
		}
	}
}
