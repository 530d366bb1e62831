using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Raised when the mouse enters or leaves an element; a parent that shows the information
    /// itself sets ParentHandled, so the element shows no tooltip of its own.
    /// </summary>
    public class HandledMouseOverEventArgs : EventArgs
    {
        public bool ParentHandled { get; set; }
    }
}
