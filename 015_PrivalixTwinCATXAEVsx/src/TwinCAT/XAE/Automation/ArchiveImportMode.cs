using System.Diagnostics.CodeAnalysis;
using System;
namespace TwinCAT.XAE.Automation
{
	/// <summary>
	/// Defines the option that control how TwinCAT objects are handled that are imported
	/// that have the same name as solution object
	/// </summary>
	[Flags]
	public enum ArchiveImportMode
	{
		/// <summary>
		/// Objects with the same name are not handled 
		/// </summary>
        None = 0,
		/// <summary>
		/// Objects of the same name are skipped
		/// </summary>
        Add = 1,
		/// <summary>
		/// Objects of the same name are renamed
		/// </summary>
        Rename = 2,
		/// <summary>
		/// Objects of the same name are overwritten
		/// </summary>
        Overwrite = 4,
		/// <summary>
		/// Helper for Add and Rename  
		/// </summary>
        AddRename = Add | Rename,
		/// <summary>
		/// Helper for Add and Overwrite
		/// </summary>
        AddOverwrite = Add | Overwrite
    }
}
