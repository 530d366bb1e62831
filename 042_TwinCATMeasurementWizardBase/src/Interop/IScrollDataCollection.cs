namespace TwinCAT.Measurement.Extensibility.Interop
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM-visible ordered collection of scroll items. It adds indexed access and Insert on top of
    /// ICollection, and raises change events for binding.
    /// </summary>
    [Guid("7137AF31-7231-4819-B0C1-2780A1504023")]
    public interface IScrollDataCollection : ICollection<IScrollData>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the <see cref="IScrollData"/> at the specified index.
        /// </summary>
        IScrollData this[int index] { get; set; }

        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="item">The object to insert into the collection.</param>
        /// <exception cref="T:System.NotSupportedException">
        /// The collection is read-only.
        /// </exception>
        void Insert(int index, IScrollData item);
    }
}
