namespace Microsoft.VisualStudio.Project
{
   /// <summary>
   /// None is zero, so an unset value refuses the drop. The other members name the clipboard format
   /// being dropped.
   /// </summary>
   public enum DropDataType
    {
		/// <summary>
		/// Unknow format, note that the drop operation is not allowed in this case
		/// </summary>
        None,
		/// <summary>
		/// The clipboard content represents a list of file on disk
		/// </summary>
		Shell,
		/// <summary>
		/// The clipboard content represents an hierarchy of item encoded as an IStream.
		/// (The DragDrop data is built using the IVsHierarchy.SaveItem it is the same mechanism used for Cut, Copy, Paste).
		/// </summary>
		VsStg,
		/// <summary>
		/// The clipboard content represents an HierarchyDragDropRef class
		/// </summary>
        VsRef
    }
}
