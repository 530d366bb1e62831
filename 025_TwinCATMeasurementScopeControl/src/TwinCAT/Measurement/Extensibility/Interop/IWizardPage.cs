using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TwinCAT.Measurement.Extensibility.Interop
{
    /// <summary>
    /// Internal interface of the TCWizardPageManager.
    /// Connects the <see cref="T:WWizardPage"/>s with the <see cref="T:WWizardPageContainer"/>s.
    /// </summary>
    [ComImport]
    [Guid("7ECF28B1-19C7-48BB-A474-95578016BC21")]
    public interface IWizardPage : IScrollData, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Gets a value indicating whether [can next].
        /// </summary>
        /// <value><c>true</c> if [can next]; otherwise, <c>false</c>.</value>
        bool CanNext { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [use create].
        /// </summary>
        /// <value><c>true</c> if [use create]; otherwise, <c>false</c>.</value>
        bool UseCreate { get; set; }

        /// <summary>
        /// Gets the functionality.
        /// </summary>
        /// <value>The functionality.</value>
        new int Functionality { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has information page.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has information page; otherwise, <c>false</c>.
        /// </value>
        bool HasInformation { get; }

        /// <summary>
        /// Gets the information text.
        /// </summary>
        /// <value>The information text.</value>
        string InformationText { get; }
    }
}
