/*
 * A sortable view-model collection element that reports changes to its visibility.
 */
using System;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Scope2.Tools
{
	public interface IVMCollectionElement<T>
		: ISortable<T>
	{
		event EventHandler VisibleChanged;
		bool Visible { get; }
	}
}
