/*
 * Holds the drawing settings of an axis's main grid: parent axis, visibility, enabled flag, color,
 * line width and a GDI+ Pen. Setters for Visible, Enabled, Color and LineWidth store the value and
 * raise the matching change event only when it differs, so listeners can react. The pen is owned
 * here and released through the dispose pattern.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace TwinCAT.Scope2.Charting.ChartingBase
{
	/// <summary>
	/// Grid of an axis.
	/// </summary>
	public class BaseGrid : IGrid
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

		~BaseGrid()
		{
			Dispose(false);			
		}
		
		public void Dispose()
		{
			Dispose(true);
			// After an explicit dispose the finalizer has nothing left to do, so it is skipped.
			GC.SuppressFinalize(this);
		}

		public bool Disposed
		{
			get{return disposed;}
		}
		#endregion


		#region Constructor...
		public BaseGrid(TwinCAT.Scope2.Charting.ChartingBase.Axis parentAxis)
		{
			this.parentAxis = parentAxis;
			this.visible = true;
			this.lineWidth = 1;
			this.enabled = true;
			this.color = Color.DarkGray;			
			// The pen is made from the initial color and width. Later changes to Color, LineWidth
			// or DashStyle only update those properties and leave this pen as it is.
			this.pen = new Pen(this.color, this.lineWidth);
			this.pen.DashStyle = DashStyle.Dot;
		}
		#endregion


		#region Private members...
		private Axis parentAxis;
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
					OnEnabledChanged();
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
					OnLineWidthChanged();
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
