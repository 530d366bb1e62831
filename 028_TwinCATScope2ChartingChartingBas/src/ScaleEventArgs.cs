using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
	/// <summary>
	/// Event args for charts beeing zoomed
	/// </summary>
	public class ScaleEventArgs : System.EventArgs
	{
		
		/// <summary>
		/// internal cancel field
		/// </summary>
		private bool cancel;

		private int scaleSteps;

		private double scalePosition_X;
		private double scalePosition_Y;
		

		/// <summary>
		/// A new instance is never cancelled; the position and step count are passed through
		/// unchanged.
		/// </summary>
		public ScaleEventArgs(double scalePosition_X, double scalePosition_Y, int scaleSteps)
		{
			this.scalePosition_X = scalePosition_X;
			this.scalePosition_Y = scalePosition_Y;
			this.scaleSteps = scaleSteps;
			this.cancel = false;
		}

		/// <summary>
		/// Initializes a new instance of the ScaleEventArgs class
		/// </summary>
		/// <param name="cancel">User provided cancel value</param>
		public ScaleEventArgs(bool cancel)
		{
			// Position and step count are zeroed so a cancel-only instance carries no zoom.
			this.cancel = cancel;
			scalePosition_X = 0;
			scalePosition_Y = 0;
			scaleSteps = 0;
		}
		/// <summary>
		/// Gets or sets the User provided cancel value
		/// </summary>
		public bool Cancel
		{
			get { return this.cancel; }
			set { this.cancel = value; }
		}

		public int ScaleSteps
		{
			get { return this.scaleSteps; }
			set { this.scaleSteps = value; }
		}

		public double ScalePosition_X
		{
			get { return this.scalePosition_X; }
			set { this.scalePosition_X = value; }
		}
		public double ScalePosition_Y
		{
			get { return this.scalePosition_Y; }
			set { this.scalePosition_Y = value; }
		}

        /// <summary>
        /// Returns a new instance on each access, so a handler changing Cancel or the steps does
        /// not affect later uses of Empty.
        /// </summary>
        public static ScaleEventArgs Empty
        {
            get { return new ScaleEventArgs(0, 0, 0); }
        }
	}
}
