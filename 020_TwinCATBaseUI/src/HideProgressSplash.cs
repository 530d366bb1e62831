/*
 * Hides the shared progress indicator while any instance is active and, when the last one is
 * released, shows it again if ProgressSplash still holds references. Its static count is separate
 * from the one in ProgressSplash and is guarded by a lock. The base class calls OnActivate before
 * the first add and before the last release.
 */
namespace TwinCAT.BaseUI
{
	/// <summary>
	/// Summary description for HideProgressSplash.
	/// </summary>
	public class HideProgressSplash : ProgressSplashBase
	{
		#region method overrides

		protected override void OnActivate(bool activate)
		{
			if(activate)
			{
				if ( indicator != null && indicator.IsUsed )
				{
					indicator.Hide(true);
				}
			}
			else
			{
				if( ProgressSplash.refCount > 0 &&
					indicator != null &&
					!indicator.IsUsed 
					)
				{
					indicator.Show(true);
				}
			}
		}

		#endregion

		#region ProgressSplashBase Implementation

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

		public HideProgressSplash() : base(true)
		{
		}
	}
}
