/*
 * Provides a reference-counted progress display that forwards every IProgressIndicator member to
 * the shared indicator held by ProgressSplashBase. The first activation resets and shows the
 * indicator unless a HideProgressSplash is active, and the last deactivation hides it. Each class
 * keeps its own static count and reads the other's to decide whether to show. The obsolete helpers
 * set percentage and status through the forwarding properties.
 */
using System;
using System.ComponentModel.Composition;

namespace TwinCAT.BaseUI
{
	/// <summary>
	/// Summary description for ProgressSplash.
	/// </summary>
	/// 
	#region class ProgressSplash

	public class ProgressSplash : ProgressSplashBase, TwinCAT.Core.IProgressIndicator
	{

		#region override methods

		protected override void OnActivate(bool activate)
		{
			if(activate)
			{
				// Showing is skipped while any HideProgressSplash holds a reference.
				// HideProgressSplash shows the indicator again on its own last release if this
				// count is still above zero.
				if ( HideProgressSplash.refCount == 0 &&
					 indicator != null && 
					 !indicator.IsUsed
					)
				{
					// Reset comes before Show, so a new first activation does not display progress
					// left over from an earlier use.
					indicator.Reset();
					indicator.Show(false);
				}
			}
			else
			{
				if ( indicator.IsUsed )
				{
					indicator.Hide(false);
				}
			}
		}
		#endregion

					 
		#region public methods

		public void Show(bool immediately)
		{
			indicator.Show(immediately);
		}

		public void Hide(bool immediatly)
		{
			indicator.Hide(immediatly);
		}

		public bool IsUsed
		{
			get
			{
				return indicator.IsUsed;
			}
		}

		public TwinCAT.Core.IProgressProvider GetSubProgress(double percentage) 
		{
			return indicator.GetSubProgress(percentage);
		}

		public TwinCAT.Core.IProgressProvider GetSubProgress(double startPercentage, double endPercentage)
		{
			return indicator.GetSubProgress(startPercentage, endPercentage);
		}

		public double AvailableSubProgressPercentage 
		{
			get
			{
				return indicator.AvailableSubProgressPercentage;
			}
		}

		public TwinCAT.Core.IProgressProvider GetAvailableSubProgress()
		{
			return indicator.GetAvailableSubProgress();
		}

		public void Init (double startValue, double stopValue)
		{
			indicator.Init(startValue,stopValue);
		}
		public void Reset () 
		{
			indicator.Reset();
		}
		public string Status
		{
			get
			{
				return indicator.Status;
			}
			set
			{
				indicator.Status = value;
			}
		}

		public double ScaledProgress 
		{
			get
			{
				return indicator.ScaledProgress;
			}
			set
			{
				indicator.ScaledProgress = value;
			}
		}

		public double ProgressPercentage
		{
			get
			{
				return indicator.ProgressPercentage;
			}
			set
			{
				indicator.ProgressPercentage = value;
			}
		}

		public double StartValue
		{
			get
			{
				return indicator.StartValue;
			}
		}
		
		public double EndValue
		{
			get
			{
				return indicator.EndValue;
			}
		}

		public double StartPercentage
		{
			get
			{
				return indicator.StartPercentage;
			}
		}

		public double EndPercentage 
		{
			get
			{
				return indicator.EndPercentage;
			}
		}

		#endregion
		
		#region ProgressSplashBase Implementation

		/// <summary>
		/// Static and shared by all instances, so overlapping ProgressSplash objects show the
		/// indicator once and hide it only when the last one deactivates.
		/// </summary>
		internal static int refCount= 0;

		private static readonly object refCountLock = new object();

		protected override void OnAddRef()
		{
			lock(refCountLock)
			{
				refCount++;
			}			
		}

		protected override void OnReleaseRef()
		{
			lock(refCountLock)
			{
				refCount--;	
			}			
		}

		protected override int RefCount
		{
			get 
			{
				lock(refCountLock)
				{
					return refCount;	
				}			
			}
		}
		#endregion

		/// <summary>
		/// Passes true, so the indicator is activated as soon as the object is constructed.
		/// </summary>
		public ProgressSplash() : this(true)
		{
		}

		public ProgressSplash(bool show) : base(show)
		{

		}

		#region Obsolete

		public void ProgressFinalize()
		{
			// Completion is expressed only as 100 percent; status and range are left unchanged.
			this.ProgressPercentage = 100.0;
		}

		public void SetProgress(double percentage, string status)
		{
			this.ProgressPercentage = percentage;
			this.Status = status;
		}

		public void SetProgressScaled(double scaled, string status)
		{
			this.ScaledProgress = scaled;
			this.Status = status;
		}
		#endregion
	}

	#endregion
}
