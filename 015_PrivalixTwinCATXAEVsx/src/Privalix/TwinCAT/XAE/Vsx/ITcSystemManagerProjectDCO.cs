/*
 * Wraps an ITCatSysManagerProject COM pointer in the disposable base class and implements the same
 * interface by forwarding each member to the wrapped Instance. Every member first throws
 * ObjectDisposedException once the wrapper is disposed, so callers must not use it after disposal.
 */
#region namespaces

using System;
using TCatSysManagerLib;
using TCatSysManagerPkgLib;

#endregion

namespace Privalix.TwinCAT.XAE.Vsx 
{
	/// <summary>
	/// This class encapsulates a COM-Pointer on the interface type ITCatSysManagerProject and exports all its
	/// methods and properties.
	/// </summary>
	//------------------------------------------------------------------------
	// COM Wrapper around TwinCAT interface
	public class ITcSystemManagerProjectDCO : CDisposableComObj<ITCatSysManagerProject>, TCatSysManagerPkgLib.ITCatSysManagerProject
	{
		public	ITcSystemManagerProjectDCO(ITCatSysManagerProject ip) : base(global::TwinCAT.XAE.VsxLibModule.TraceCCW, ip)
		{
			// A null pointer is rejected here with ArgumentNullException, after the base
			// constructor has been called with it.
			if(ip == null)
				throw new System.ArgumentNullException("ip");
		}

	#region ITCatSysManagerProject Member

		/// <summary>
		/// AutomationMode
		/// </summary>
		public TCatSysManagerPkgLib.AUTOMATION_MODE AutomationMode 
		{
			get 
			{
				if(IsDisposed == true)
					throw new System.ObjectDisposedException("SytemManagerProject");
				return Instance.AutomationMode;
			}
			set 
			{
				if(IsDisposed == true)
					throw new System.ObjectDisposedException("SytemManagerProject");
				// Setting the mode writes straight through to the COM object; nothing is cached in
				// the wrapper.
				Instance.AutomationMode = value;
			}
		}

		/// <summary>
		/// ClearErrorList
		/// </summary>
		public void ClearErrorList()
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			// This member is not forwarded: past the disposal check it always throws
			// NotSupportedException, as GetAppVSITEMID does.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// GetAppVSITEMID
		/// </summary>
		public void GetAppVSITEMID(string appName, ref uint pItemID)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// GetDocument
		/// </summary>
		public void GetDocument(ref IntPtr ppIoConfigDoc)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			// The raw document pointer is passed through unchanged by reference for the COM object
			// to fill in.
			Instance.GetDocument(ref ppIoConfigDoc);
		}

		/// <summary>
		/// GetSystemManagerCommandInterface
		/// </summary>
		public TCatSysManagerLib.TcSmCommands GetSystemManagerCommandInterface()
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			// Returns the command interface object from the COM instance without wrapping it.
			return Instance.GetSystemManagerCommandInterface();
		}

	
		/// <summary>
		/// HasLoggerOutput
		/// </summary>
		public int HasLoggerOutput()
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			return Instance.HasLoggerOutput();
		}

		/// <summary>
		/// RescanApplication
		/// </summary>
		public void RescanApplication(string appName, string symFileName, uint pSymbolBuffer)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			Instance.RescanApplication(appName, symFileName, pSymbolBuffer);
		}

		/// <summary>
		/// SetDocument
		/// </summary>
		public void SetDocument(IntPtr pIoConfigDoc)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("SystemManagerProject");
			Instance.SetDocument(pIoConfigDoc);
		}

	#endregion
	}
}
