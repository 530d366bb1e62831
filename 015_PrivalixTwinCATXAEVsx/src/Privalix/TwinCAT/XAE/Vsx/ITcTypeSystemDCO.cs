/*
 * Wraps an ITcTypeSystem2 COM pointer and implements ITcTypeSystem2 itself, so it can be used
 * wherever that interface is expected. Each member first checks for disposal, throwing
 * ObjectDisposedException. Otherwise it passes its arguments and results to and from the wrapped
 * Instance unchanged, including the out error messages.
 */
#region namespaces

using System;
using System.Collections;
using TCatSysManagerLib;

#endregion

namespace Privalix.TwinCAT.XAE.Vsx 
{

	//------------------------------------------------------------------------
	// COM Wrapper around TwinCAT interface
	public class ITcTypeSystemDCO : CDisposableComObj<ITcTypeSystem2>, TCatSysManagerLib.ITcTypeSystem2
	{
		public	ITcTypeSystemDCO(ITcTypeSystem2 ip) : base(global::TwinCAT.XAE.VsxLibModule.TraceCCW, ip)
		{
			// A null pointer is rejected with ArgumentNullException after the base constructor has
			// been given it.
			if(ip == null)
				throw new System.ArgumentNullException("ip");
		}
		#region ITcTypeSystem2 Members

		/// <summary>
		/// Both the created type and the error text come back through out parameters set by the COM
		/// call; the bool result is passed on as returned.
		/// </summary>
		public bool CreateAlignedDataType(string xml, int alignmentSizeInBytes, out ITcTypeInstance2 pipType, out string pErrorMessage)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			return Instance.CreateAlignedDataType(xml, alignmentSizeInBytes, out pipType, out pErrorMessage);
		}

		public ITcTypeInstance2 CreateTemporaryDataType(string xml)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			return Instance.CreateTemporaryDataType(xml);
		}

		#endregion

		#region ITcTypeSystem Member

		/// <summary>
		/// CreateType
		/// </summary>
		public TCatSysManagerLib.ITcTypeInstance CreateType(string xml)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			return Instance.CreateType(xml);
		}

		/// <summary>
		/// DeleteType
		/// </summary>
		/// <param name="guid"></param>
		public void DeleteType(Guid guid)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			Instance.DeleteType(guid);
		}

		/// <summary>
		/// GetEnumerator
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			// The returned enumerator comes from the COM object, so iterating it is not guarded
			// against later disposal of this wrapper.
			return Instance.GetEnumerator();
		}

		/// <summary>
		/// ImportDataTypesFromTmcFile
		/// </summary>
		public int ImportDataTypesFromTmcFile(string filePath, out string pErrorMessage)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			return Instance.ImportDataTypesFromTmcFile(filePath, out pErrorMessage);
		}

		/// <summary>
		/// LookupType
		/// </summary>
		public TCatSysManagerLib.ITcTypeInstance LookupType(Guid guid)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			return Instance.LookupType(guid);
		}

		/// <summary>
		/// TypeCount
		/// </summary>
		public int TypeCount
		{
			get 
			{
				if(IsDisposed == true)
					throw new System.ObjectDisposedException("TypeSystem");

				return Instance.TypeCount;
			}
		}

		/// <summary>
		/// Type
		/// </summary>
		public TCatSysManagerLib.ITcTypeInstance get_Type(int n)
		{
			if(IsDisposed == true)
				throw new System.ObjectDisposedException("TypeSystem");

			// The index n is passed straight through; its valid range and base are set by the COM
			// object and not checked here.
			return Instance.get_Type(n);
		}

		#endregion
	}
}
