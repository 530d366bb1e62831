using System.Collections;
using System.Collections.Generic;
using Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
	/// <summary>
	/// Represents a measurement module output/source/.
	/// </summary>
	public class ModuleOutput :
		ModuleMember
	{
		#region constructor

		/// <summary>
		/// internal constructor
		/// </summary>
		/// <param name="symbol">Ref. symbol</param>
		/// <param name="dataArea"></param>
		/// <param name="dynamicIndex"></param>
		internal ModuleOutput(ITcSymbol symbol, 
			ITcDataArea dataArea, 
			int dynamicIndex = -1 )
			: base( "TwinCAT.Analytics.Engine.ModuleOutput", symbol, LinkMode.Source, dataArea, dynamicIndex )
		{

		}

		#endregion // constructor

		#region Member

		/// <summary>
		/// Properties of data port symbol
		/// </summary>
		protected override ITcModulePropertyCollection Properties
		{
			// Assumes the symbol is an ITcDataAreaSymbol; any other symbol type makes this throw.
			get { return ( Symbol as ITcDataAreaSymbol ).DataAreaSymbolProperties; }
		}

		/// <summary>
		/// ToString
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "[Q] " + this.Title;
		}
		#endregion // Member

		/// <summary>
		/// Empty direct value
		/// </summary>
		public override IEnumerable<object> ValuePreview
		{
			get
			{
				// Outputs have no direct value, so the preview shows only the debug text.
				yield return this.ToString();
			}
		}

		/// <summary>
		/// Read data value
		/// </summary>
		/// <returns>Data value</returns>
		public override object ReadValue()
		{
			if (this.Disposed)
			{
				return null;
			}
			if (this.IsOrphan)
			{
				return null;
			}
			// A dynamic output yields no value while the project state is 1 or below.
			if ( IsDynamic && ProjectState <= 1 )
			{
				return null;
			}
			return base.ReadValue();
		}
	}
}
