namespace TwinCAT.Measurement.Extensibility.Interop
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM-visible scroll item. Children lets items nest into a tree, and property change events
    /// let bound views follow edits.
    /// </summary>
    [Guid("CD64B425-E44A-43FB-9F5B-F751BBE63BFF")]
    public interface IScrollData : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        string Text { get; set; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        IScrollDataCollection Children { get; }
    }
}
