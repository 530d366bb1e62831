namespace TwinCAT.Measurement.Scope.API;

using System;
using System.ComponentModel;

/// <summary>
/// Args used to look up an editor for a given base type.
/// </summary>
public class FindEditorArgs : EventArgs
{
    /// <summary>
    /// Creates a new instance of <see cref="FindEditorArgs"/>
    /// </summary>
    /// <param name="editorBaseType">base type of the requested editor</param>
    /// <param name="converter">type converter of the edited value</param>
    public FindEditorArgs(Type editorBaseType, TypeConverter converter)
    {
            // Both values are stored unchecked. ResultEditor stays null until a handler assigns
            // the editor it found, so null afterwards means no editor was found.
            this.EditorBaseType = editorBaseType;
            this.Converter = converter;
    }

        /// <summary>
        /// Base type of the requested editor
        /// </summary>
    public Type EditorBaseType { get; private set; }
        /// <summary>
        /// Type converter of the edited value
        /// </summary>
    public TypeConverter Converter { get; private set; }
        /// <summary>
        /// The editor that was found
        /// </summary>
    public object ResultEditor { get; set; }
}
