/*
 * Base class for reference-counted progress activation. The first constructor looks up the
 * progress splash service once and stores it in a static indicator shared by all subclasses,
 * falling back to NullProgress when nothing is found. Activate calls OnActivate(true) only when
 * the count is zero before incrementing. Deactivate calls OnActivate(false) only when the count is
 * one before decrementing, and it never drops the count below zero.
 */
using System;
using System.Windows.Forms;

namespace TwinCAT.BaseUI
{
	/// <summary>
	/// Summary description for ProgressSplashBase.
	/// </summary>
	/// 
	#region class ProgressSplashBase
	public abstract class ProgressSplashBase : IDisposable
	{
		#region member variables
		protected Control focusedControl;
		/// <summary>
		/// Cleared after the first lookup, so later constructors reuse the stored indicator even
		/// when the service was absent.
		/// </summary>
		static bool _serviceGet = true;
		protected static TwinCAT.Core.IProgressIndicator indicator = null;
		#endregion

		#region abstract methods

		protected abstract void OnActivate(bool activate);
		protected abstract void OnAddRef();
		protected abstract void OnReleaseRef();
		protected abstract int RefCount { get; }

		#endregion

		protected ProgressSplashBase(bool activate)
		{
			if ( _serviceGet )
			{
				ProgressSplashService	_pss = null;
											TwinCAT.PlugInFramework.IPlugIn									dummy = null;
											TwinCAT.PlugInFramework.ServiceContainer.TryGetService(ProgressSplashService.ServiceName, out dummy);

				// This is a direct cast, so a service registered under that name with another type
				// throws here.
				_pss = (ProgressSplashService)dummy;

				indicator = _pss;
				_serviceGet = false;

				if ( indicator == null )
				{
					indicator = new TwinCAT.Core.NullProgress(); 
				}
			}

			if(activate)
			{
				Activate();
			}
		}

		#region mehtods called by clients

		#region public methods

		/// <summary>
		/// Returns, if activated or not.
		/// </summary>
		public bool Activated
		{
			get
			{
				return RefCount > 0;
			}
		}
		public void Activate()
		{
			if(RefCount == 0)
			{
				OnActivate(true);
			}
			OnAddRef();
		}
		public void Deactivate()
		{
			if(RefCount == 1)
			{
				OnActivate(false);
			}
			if(RefCount > 0)
			{
				OnReleaseRef();
			}
		}
		#endregion

		#region Dispose
		~ProgressSplashBase()
		{
			// Passes false, so finalization never deactivates; only Dispose releases the
			// reference.
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(Activated)
				{
					Deactivate();
				}
			}
		}
		#endregion

		#endregion

		public static TwinCAT.Core.IProgressIndicator UsedIndicator 
		{
			get
			{
				if ( indicator != null && indicator.IsUsed )
				{
					return indicator;
				}
				else
				{
					return null;
				}
			}
		}
	}
	#endregion
}
