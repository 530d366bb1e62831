using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
	/// <summary>
	/// Modul parameter
	/// </summary>
	public class ModuleParameter :
		ModuleMember
	{
		internal List<ModuleCallback> callbacks = new List<ModuleCallback>();
		#region constructor

		/// <summary>
		/// internal constructor
		/// </summary>
		/// <param name="symbol"></param>
		/// <param name="dataArea"></param>
		/// <param name="dynamicIndex"></param>
		/// <param name="props"></param>
		/// <param name="typeProps"></param>
		internal ModuleParameter( ITcSymbol symbol,
			ITcDataArea dataArea = default( ITcDataArea ),
			int dynamicIndex = -1,
			ITcModulePropertyCollection props = default(ITcModulePropertyCollection),
			ITcPropertyCollection typeProps = default( ITcPropertyCollection ) )
			: base( "TwinCAT.Analytics.Engine.ModuleParameter", symbol, LinkMode.None, dataArea, dynamicIndex, props, typeProps )
		{
            // Dynamic parameters get a numbered name from their root symbol, e.g. root "Gain" with
            // index 3 gives "Gain 03"; non-dynamic ones keep the base name.
            if (IsDynamic && symbol.RootSymbol != null)
            {
                DisplayName = string.Format("{0} {1:d2}", ((ITcSymbol)symbol.RootSymbol).DisplayName.Text, dynamicIndex);
                Title = DisplayName;
            }

        }

        #endregion // constructor

		#region Member

		/// <summary>
		/// ModuleProperties (for external change loging)
		/// </summary>
		protected override ITcModulePropertyCollection Properties
		{
			// Null when the symbol is not an ITcParameter, so callers must handle a missing
			// property collection.
			get { return ( Symbol as ITcParameter ) != null ? ( Symbol as ITcParameter ).ParameterProperties : null; }
		}

		/// <summary>
		/// Get string for debug
		/// </summary>
		/// <returns>Debug string</returns>
		public override string ToString()
		{
			return "[P] " + this.Title;
		}

		#endregion // Member

		#region to_eliminate virtual 

		/// <summary>
		/// Read default value
		/// </summary>
		/// <returns>Default value</returns>
		public virtual object ReadDefaultValue()
		{
			// A disposed or orphaned member has no usable symbol, so every reader returns null
			// instead of touching it.
			if (this.Disposed)
			{
				return null;
			}
			if (this.IsOrphan)
			{
				return null;
			}
			// Value slot 1 is read as the default value here, slot 2 as the init value and slot 3
			// as the volatile value in StoreToInit.
			ITcValue parDef = Symbol.GetValue(1);

			if (parDef == null)
			{
				return null;
			}
			var dv = new DynamicValue(parDef);
			return dv.GetValueObject();
		}

		/// <summary>
		/// Read initialesation value
		/// </summary>
		/// <returns>Init value</returns>
		public virtual object ReadInitValue()
		{
			if (this.Disposed)
			{
				return null;
			}
			if (this.IsOrphan)
			{
				return null;
			}
			ITcValue parInit = Symbol.GetValue(2);

			if (parInit == null)
			{
				return null;
			}
			var dv = new DynamicValue(parInit);
			return dv.GetValueObject();
		}

		/// <summary>
		/// Write a string to default value
		/// </summary>
		/// <param name="data">string data</param>
		public virtual void WriteDefaultValue(string data)
		{
			if (this.Disposed)
			{
				return;
			}
			if (this.IsOrphan)
			{
				return;
			}
			// Read-only parameters are skipped without any error, so callers cannot tell a skipped
			// write from a done one.
			if (this.IsReadOnly)
			{
				return;
			}
			var pdef = Symbol.GetValue(1);

			var dv = new DynamicValue(pdef);

			pdef.Data = (byte[])dv.SetValueString(data);
		}

		/// <summary>
		/// Write a string to init value
		/// </summary>
		/// <param name="data">string data</param>
		public virtual void WriteInitValue(string data)
		{
			if (this.Disposed)
			{
				return;
			}
			if (this.IsOrphan)
			{
				return;
			}
			// Dynamic parameters may have their init value written even when the symbol is marked
			// read-only.
			if (!this.IsDynamic && ((ITcParameter)this.Symbol).IsReadOnly)
			{
				return;
			}
			var pinit = Symbol.GetValue(2);

			var dv = new DynamicValue(pinit);

			pinit.Data = (byte[])dv.SetValueString(data);
		}

		/// <summary>
		/// Write a sub array member to Init
		/// </summary>
		/// <param name="data"></param>
		/// <param name="idx"></param>
		public virtual void WriteSubInitValue( string data, int idx )
		{
			if (this.Disposed)
			{
				return;
			}
			if (this.IsOrphan)
			{
				return;
			}
			var par = Symbol as ITcParameter;
			if ( par == null || par.IsReadOnly )
			{
				return;
			}
			// The index is passed straight to the sub-value collection, so it must be within the
			// array bounds of the init value.
			var sub = ( ( ITcValueCollection )Symbol.GetValue( 2 ).SubValues )[ idx ];

			var dv = new DynamicValue( sub );
			object objVal = dv.SetValueString( data );

			// A null result from the conversion falls back to the sub-value's own string setter
			// instead of assigning raw bytes.
			if ( objVal != null )
			{
				sub.Data = (byte[])objVal;
				return;
			}
			sub.SetValueString( data );

		}

		/// <summary>
		/// UpdateInitValue
		/// </summary>
		internal void StoreToInit()
		{
			if (this.Disposed)
			{
				return;
			}
			if (this.IsOrphan)
			{
				return;
			}
			if (this.IsReadOnly)
			{
				return;
			}
			// Only parameters used in the workbench, or dynamic ones, copy their current value
			// into the init value.
			if (!this.UseInWorkbench && !this.IsDynamic)
			{
				return;
			}

			ITcValue pInit = Symbol.GetValue(2);

			if ( pInit == null )
			{
				return;
			}
			// Each slot is skipped when its access mode is PLC-owned for that direction: the init
			// value must not be PLC-written and the volatile value must not be PLC-read.
			if ( pInit.AccessMode == TcValueAccessMode.PlcWrite )
			{
				return;
			}
			ITcValue pVol = Symbol.GetValue(3);

			if ( pVol == null )
			{
				return;
			}

			if ( pVol.AccessMode == TcValueAccessMode.PlcRead )
			{
				return;
			}

			// Copies the current (slot 3) bytes into the init value so the live value becomes the
			// start value.
			pInit.Data = pVol.Data;
		}

		#endregion // to_eliminate virtual // 

		/// <summary>
		/// Ignore at bag, xml export or code generation
		/// </summary>
		public override bool DisableCodegeneration
		{
			get
			{
				var par = Symbol as ITcParameter;
				// Bit value 32 in the parameter flags marks the parameter as excluded from export
				// and code generation.
				return ( par != null && ( ( int ) par.Flags & 32 ) == 32 );
			}
		}

		/// <summary>
		/// Value of all enum param
		/// </summary>
		public override IEnumerable<object> ValuePreview
		{
			get
			{
				ITcValue v = Symbol.GetValue(1);
				var t = v.Type;

				// Only enum parameters yield preview entries; for any other type the sequence is
				// empty.
				if (t.TypeCategory == TcTypeCategory.Enum )
				{
					foreach ( ITcEnumInfo enumInfo in t.EnumInfos )
					{
						yield return enumInfo.Text.Text;
					}
				}
			}
		}
		/// <summary>
		/// callbacks registered for this parameter
		/// </summary>
		public ReadOnlyCollection<ModuleCallback> Callbacks
		{
			get { return callbacks.AsReadOnly(); }
		}
		/// <summary>
		/// validate a parameter value
		/// </summary>
		internal event EventHandler<ParameterValueEventArgs> ParameterValueValidation;
		/// <summary>
		/// To find out if writing a specific value will result in exceptions
		/// </summary>
		/// <param name="value">desired value</param>
		/// <returns>true if the desired value is valid</returns>
		public bool ValidateParameterValue(object value)
		{
			// Valid starts false, so with no handler attached every value is reported invalid.
			var valEvt = new ParameterValueEventArgs( value, true );
			if (ParameterValueValidation != null)
				ParameterValueValidation( this, valEvt );
			return valEvt.Valid;
		}

		/// <summary>
		/// raise the callbacks without further logical procedures like writing process changes
		/// </summary>
		/// <param name="value">the new parameter value</param>
		public void WriteParameterValue( object value )
		{
			// ValidateOnly is false here, telling handlers they may act on the value, not just
			// check it.
			var valEvt = new ParameterValueEventArgs( value );
			if ( ParameterValueValidation != null )
				ParameterValueValidation( this, valEvt );
		}
		/// <summary>
		/// returns true if the param is readonly
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				var par = this.Symbol as ITcParameter;
				return ( par != null && par.IsReadOnly );
			}
		}
	}
	internal class ParameterValueEventArgs : EventArgs
	{
		/// <summary>
		/// parameter value
		/// </summary>
		internal object Value { get; set; }

		/// <summary>
		/// true if a callback function decides that this value is valid
		/// </summary>
		internal bool Valid { get; set; }
		/// <summary>
		/// true if the value shall not be written
		/// callbacks can decide depending on this property whether to react; default=false
		/// </summary>
		internal bool ValidateOnly { get; private set; }

		/// <summary>
		/// validateOnly defaults to false, so callers that omit it request a real write.
		/// </summary>
		internal ParameterValueEventArgs( object value, bool validateOnly = false )
			: base()
		{
			this.Value = value;
			this.ValidateOnly = validateOnly;
		}
	}
}
