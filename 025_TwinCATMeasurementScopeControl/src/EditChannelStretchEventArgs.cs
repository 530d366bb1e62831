using System;
using TwinCAT.Measurement.Scope.Control.Presenter;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// eventargs for editing a channel's stretch setting
    /// </summary>
	class EditChannelStretchEventArgs : EventArgs
	{
        /// <summary>
        /// constructor
        /// </summary>
        internal EditChannelStretchEventArgs(EditChannelStretchVM editChannelStretchVM)
        {
            this.EditChannelStretchVM = editChannelStretchVM;
        }

        internal EditChannelStretchVM EditChannelStretchVM { get; private set; }
    }
}
