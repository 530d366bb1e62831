/*
 * Base class for presenters that display one Marker. The Marker setter detaches the abstract
 * PropertyChanged and HighlightRequested handlers from the old marker and attaches them to the new
 * one, so derived classes only implement the reactions. It also supplies drag data carrying the
 * marker's Guid and a MoveMarker event for move requests. Disposing sets Marker to null, which
 * runs the same detach path.
 */
using System;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
	internal abstract class MarkerPresenter : BasePresenter
	{
		/// <summary>
		/// Assigned only through the Marker property so that every subscription is matched by a
		/// removal.
		/// </summary>
		private Marker _Marker;
		//--------------------------------------------------------------------------------
		protected abstract void Marker_PropertyChanged(object sender, PropertyChangedEventArgs e);
		protected abstract void Marker_HighlightEvent(object sender, EventArgs e);
		//--------------------------------------------------------------------------------
		public MarkerPresenter(Marker marker)
		{
			Marker = marker;
		}
		//--------------------------------------------------------------------------------
		protected override MeasurementMemberBase Model
		{
			get { return Marker; }
		}
		//--------------------------------------------------------------------------------
		public Marker Marker
		{
			get { return _Marker; }
			set
			{
				// Reassigning the same instance does nothing, which prevents handlers from being
				// attached twice.
				if (_Marker != value)
				{
					if (_Marker != null)
					{
						// The unsubscribe step dereferences Marker, so it runs only for a non-null
						// old marker and before the field is replaced.
						OnBeforeMarkerChanged();
					}

					this._Marker = value;

					// Called for a null value too; OnMarkerChanged checks for null itself.
					OnMarkerChanged();
				}
			}
		}
		//--------------------------------------------------------------------------------
		protected virtual void OnBeforeMarkerChanged()
		{
			// A new delegate with the same target and method compares equal to the one added, so
			// this removal succeeds.
			this.Marker.PropertyChanged -= new PropertyChangedEventHandler(Marker_PropertyChanged);
			this.Marker.HighlightRequested -= new EventHandler(Marker_HighlightEvent);
		}
		//--------------------------------------------------------------------------------
		protected virtual void OnMarkerChanged()
		{
			if (Marker != null)
			{
				Marker.PropertyChanged += new PropertyChangedEventHandler(Marker_PropertyChanged);
				Marker.HighlightRequested += new EventHandler(Marker_HighlightEvent);
			}
		}
		//--------------------------------------------------------------------------------
		internal event EventHandler<MoveMarkerEventArgs> MoveMarker;
		//--------------------------------------------------------------------------------
		protected void Cursor_GetDragData(object sender, DragDataEventArgs e)
		{
			if (Marker != null)
			{
				// Drag data uses a WinForms DataObject keyed "GUIDS" holding a one-element Guid
				// array; when Marker is null, e.DragData is left unchanged.
				System.Windows.Forms.DataObject dragData = new System.Windows.Forms.DataObject();

				dragData.SetData("GUIDS", new Guid[] { Marker.Guid });

				e.DragData = dragData;
			}
		}
		//--------------------------------------------------------------------------------
		protected internal virtual void RaiseMoveMarker(Marker marker, MoveDirection moveDirection)
		{
			// With no subscribers the move request is ignored.
			if (MoveMarker != null)
			{
				MoveMarker(this, new MoveMarkerEventArgs(marker, moveDirection));
			}
		}
		//--------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Going through the setter detaches both handlers, so the marker no longer
					// references this presenter; the finalizer path skips this step.
					Marker = null;
				}
			}
			// Set on either path, so any further Dispose call does nothing.
			disposed = true;
		}
		~MarkerPresenter()
		{
			Dispose(false);
		}
	}
}
