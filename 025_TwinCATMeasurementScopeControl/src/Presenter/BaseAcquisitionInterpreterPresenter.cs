/*
 * Presenter base for an AcquisitionInterpreter that raises ResetGraphsEvent whenever the
 * interpreter's acquisition is replaced or its data type changes. The Interpreter setter detaches
 * handlers from the old interpreter before the swap and attaches them to the new one.
 * BeforeAcquisitionChanged and AcquisitionChanged move the DataTypeChanged subscription from the
 * outgoing acquisition to the incoming one.
 */
using System;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
	internal class BaseAcquisitionInterpreterPresenter : BasePresenter
	{
		private AcquisitionInterpreter _Interpreter;

		protected override MeasurementMemberBase Model => Interpreter;

		internal AcquisitionInterpreter Interpreter
		{
			get
			{
				return _Interpreter;
			}
			private set
			{
				// Assigning the same instance does nothing, which avoids subscribing the same
				// handlers twice.
				if (_Interpreter != value)
				{
					if (_Interpreter != null)
					{
						// Called only when an old interpreter exists, because
						// OnBeforeInterpreterChanged dereferences Interpreter without a null
						// check.
						OnBeforeInterpreterChanged();
					}
					_Interpreter = value;
					OnInterpreterChanged();
				}
			}
		}

		internal event EventHandler ResetGraphsEvent;

		public BaseAcquisitionInterpreterPresenter(AcquisitionInterpreter AcquisitionInterpreter)
		{
			Interpreter = AcquisitionInterpreter;
		}

		protected virtual void OnBeforeInterpreterChanged()
		{
			((MeasurementMemberContainerBase)Interpreter).MemberContentChanged -= new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(Interpreter_MemberContentChanged);
			Interpreter.BeforeAcquisitionChanged -= Interpreter_BeforeAcquisitionChanged;
			Interpreter.AcquisitionChanged -= Interpreter_AcquisitionChanged;
			if (Interpreter.Acquisition != null)
			{
				Interpreter.Acquisition.DataTypeChanged -= ResetGraphs;
			}
		}

		protected virtual void OnInterpreterChanged()
		{
			if (Interpreter != null)
			{
				((MeasurementMemberContainerBase)Interpreter).MemberContentChanged += new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(Interpreter_MemberContentChanged);
				Interpreter.BeforeAcquisitionChanged += Interpreter_BeforeAcquisitionChanged;
				Interpreter.AcquisitionChanged += Interpreter_AcquisitionChanged;
				if (Interpreter.Acquisition != null)
				{
					Interpreter.Acquisition.DataTypeChanged += ResetGraphs;
				}
			}
		}

		/// <summary>
		/// Sets the identity scaling: factors of 1, offsets of 0, and masks with all bits set, so
		/// raw values pass through unchanged. Derived presenters can override it.
		/// </summary>
		protected internal virtual void SetScale(IGraph graph)
		{
			graph.XScaleFactor = 1.0;
			graph.YScaleFactor = 1.0;
			graph.XOffset = 0.0;
			graph.YOffset = 0.0;
			graph.XBitMask = ulong.MaxValue;
			graph.YBitMask = ulong.MaxValue;
		}

		protected void ResetGraphs(object sender = null, EventArgs e = null)
		{
			this.ResetGraphsEvent?.Invoke(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Assigning null runs OnBeforeInterpreterChanged, which detaches every handler
				// from the interpreter and its acquisition.
				Interpreter = null;
				this.ResetGraphsEvent = null;
			}
			disposed = true;
		}

		/// <summary>
		/// Empty hook that derived presenters override to react to member changes.
		/// </summary>
		protected virtual void Interpreter_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
		{
		}

		protected virtual void Interpreter_AcquisitionChanged(object sender, EventArgs e)
		{
			// The result of the as-cast is used without a null check, so sender must be an
			// AcquisitionInterpreter.
			AcquisitionInterpreter acquisitionInterpreter = sender as AcquisitionInterpreter;
			if (acquisitionInterpreter.Acquisition != null)
			{
				acquisitionInterpreter.Acquisition.DataTypeChanged += ResetGraphs;
				// Graphs are reset only when a new acquisition is present. When the acquisition
				// becomes null, the graphs keep their state.
				ResetGraphs();
			}
		}

		protected virtual void Interpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
		{
			// Detaches from the outgoing acquisition before the swap so that its later
			// DataTypeChanged events no longer reset the graphs.
			if (sender is AcquisitionInterpreter && (sender as AcquisitionInterpreter).Acquisition != null)
			{
				(sender as AcquisitionInterpreter).Acquisition.DataTypeChanged -= ResetGraphs;
			}
		}
	}
}
