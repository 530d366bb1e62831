using System;

namespace Microsoft.VisualStudio.Project
{
    [Flags]
    public enum PropPageStatus
    {
        /// <summary>
        /// Flags combine, so a dirty page being validated has the value 3.
        /// </summary>
        Dirty = 1,             // it's dirty...
        Validate = 2,          // it's being checked for errors
        Clean = 4              // it's "beingCleaned" 
    }
}
