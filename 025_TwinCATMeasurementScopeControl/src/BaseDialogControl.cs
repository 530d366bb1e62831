using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using TwinCAT.Measurement.ControlBase;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Helper class for dialogs
    /// </summary>
    [SuppressMessage("Microsoft.Idioms", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Diag")]
    [SuppressMessage("Microsoft.Naming", "CA1713:EventsShouldNotHaveBeforeOrAfterPrefix", MessageId = "Before")]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", MessageId = "EventHandler")]
    public abstract class BaseDialogControl: BasePanel
    {
        /// <summary>
        /// Occurs when [before diag OK handler].
        /// </summary>
        public event BeforeDiagOKHandler BeforeOK;

        /// <summary>
        /// Occurs before the dialog is closed
        /// </summary>
        public event CancelEventHandler BeforeClose;

        /// <summary>
        /// Determines whether [is data valid].
        /// </summary>
        /// <returns><c>true</c> if [is data valid]; otherwise, <c>false</c>.</returns>
        public virtual bool IsDataValid()
        {
            // By default the data is always valid. Derived dialogs override this to block
            // confirmation.
            return true;
        }

        #region ProtectedMethods
        /// <summary>
        /// Called when [before diag OK handler].
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        internal void OnBeforeOK(CancelEventArgs e)
        {
            // Handlers can set Cancel on the shared CancelEventArgs. The caller reads it
            // afterwards to decide whether to go on.
            if (BeforeOK != null)
            {
                BeforeOK(this, e);
            }
        }

        /// <summary>
        /// Called before the dialog is closed
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        internal void OnBeforeClose(CancelEventArgs e)
        {
            // Same pattern as OnBeforeOK: a handler can veto the close through e.Cancel.
            if (BeforeClose != null)
            {
                BeforeClose(this, e);
            }
        }
        #endregion ProtectedMethods
    }
}
