/*
 * Holds the drawing settings of an axis's sub grid: parent axis, subdivision counts, visibility,
 * enabled flag, color, line width and a GDI+ Pen. Each setter stores its value and raises the
 * matching change event only when the value differs, so listeners can react. SubDivisions starts
 * at 5 and is capped at 25. The pen is owned here and released through the dispose pattern.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace TwinCAT.Scope2.Charting.ChartingBase
{
	/// <summary>
	/// Sub grid of an axis.
	/// </summary>
	public class BaseSubGrid : ISubGrid
	{
		#region Dispose...
		protected bool disposed;

		/// <summary>
		/// Runs its cleanup only once, because disposed is then true. The pen is disposed only on
		/// the Dispose() path and not from the finalizer, where other managed objects may already
		/// have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{						
			if(!this.disposed)
			{
				if(disposing)
				{
					if(this.pen!=null)
						this.pen.Dispose();					
				}
			}
			this.disposed = true;
		}

		~BaseSubGrid()
		{
			Dispose(false);			
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public bool Disposed
		{
			get{return disposed;}
		}
		#endregion


		#region Constructor...
		public BaseSubGrid(TwinCAT.Scope2.Charting.ChartingBase.Axis parentAxis)
		{
			this.parentAxis = parentAxis;
			this.visible = true;
			this.lineWidth = 1;
			this.enabled = true;
			this.color = Color.LightGray;			
			// Built from the initial light gray color and width 1 with a dash-dot style. Later
			// changes to Color, LineWidth or DashStyle do not alter this pen.
			this.pen = new Pen(this.color, this.lineWidth);
			this.pen.DashStyle = DashStyle.DashDot;
			// Set directly on the field, so no SubDivisionsChanged event fires during
			// construction.
			this.subDivisions = 5;
		}
		#endregion


		#region Private members...
		private Axis parentAxis;
		private int subDivisions;
		/// <summary>
		/// Not set in the constructor, so it starts at 0. Unlike SubDivisions, its setter has no
		/// upper bound.
		/// </summary>
		private int subGridDivisions;
		private bool visible;
		private bool enabled;
		private Color color;
		private int lineWidth;
		private Pen pen;
		#endregion

		
		#region Public properties...
		/// <summary>
		/// Parent axis of this grid.
		/// </summary>
		public Axis ParentAxis
		{
			get{return this.parentAxis;}
		}

		public int VisibleBaseTicks
		{
			get;
			set;
		}

		public DashStyle DashStyle
		{
			get;
			set;
		}

		/// <summary>
		/// Maximum 25 subdivisions in a grid interval (wouldn't make sense otherwise ...)
		/// </summary>
		public int SubDivisions
		{
			get
			{
				return this.subDivisions;
			}
			set
			{
				// Only the upper bound is enforced. Setting 40 stores 25 and raises
				// SubDivisionsChanged unless the value is already 25. Zero or negative values pass
				// through unchanged.
				if( value > 25)
					value = 25;
				if( this.subDivisions != value)
				{
					this.subDivisions = value;
					OnSubDivisionsChanged();
				}
			}
		}

		public event EventHandler SubDivisionsChanged;
		/// <summary>
		/// Protected rather than protected internal like the other raisers, so only subclasses can
		/// call it.
		/// </summary>
		protected virtual void OnSubDivisionsChanged()
		{
			if( SubDivisionsChanged != null)
			{
				SubDivisionsChanged(this, EventArgs.Empty);
			}
		}

		public int SubGridDivisions
		{
			get
			{
				return this.subGridDivisions;
			}
			set
			{
				if( this.subGridDivisions != value)
				{
					this.subGridDivisions = value;
					this.OnSubGridDivisionsChanged();
				}
			}
		}

		public event EventHandler SubGridDivisionsChanged;
		protected internal virtual void OnSubGridDivisionsChanged()
		{
			if( SubGridDivisionsChanged != null)
			{
				SubGridDivisionsChanged(this, EventArgs.Empty);
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				if( this.visible != value)
				{
					this.visible = value;
					this.OnVisibleChanged();
				}
			}
		}

		public event EventHandler VisibleChanged;
		protected internal virtual void OnVisibleChanged()
		{
			if( VisibleChanged != null)
			{
				VisibleChanged(this, EventArgs.Empty);
			}
		}

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				if( this.enabled != value)
				{
					this.enabled = value;
					this.OnEnabledChanged();
				}
			}
		}

		public event EventHandler EnabledChanged;
		protected internal virtual void OnEnabledChanged()
		{
			if( EnabledChanged != null)
			{
				EnabledChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Color of the grid.
		/// </summary>
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				if( color != value)
				{
					color = value;
					OnColorChanged();
				}
			}
		}

		public event EventHandler ColorChanged;
		protected internal virtual void OnColorChanged()
		{
			if( ColorChanged != null)
			{
				ColorChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Linewidth of grid.
		/// </summary>
		public int LineWidth
		{
			get
			{
				return this.lineWidth;
			}
			set
			{
				if( this.lineWidth != value)
				{
					this.lineWidth = value;
					this.OnLineWidthChanged();
				}
			}
		}

		public event EventHandler LineWidthChanged;
		protected internal virtual void OnLineWidthChanged()
		{
			if( LineWidthChanged != null)
			{
				LineWidthChanged(this, EventArgs.Empty);
			}
		}

		public Pen Pen
		{
			get
			{
				return pen;
			}
			// Stores the given pen as it is. Dispose later disposes whichever pen is held at that
			// time.
			set
			{
				this.pen = value;
			}
		}

		#endregion
				
	}
}
