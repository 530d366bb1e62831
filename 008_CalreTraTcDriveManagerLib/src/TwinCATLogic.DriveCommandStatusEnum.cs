using System;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Unknown comes first, so it is the value 0 and the default of any uninitialised status
        /// field.
        /// </summary>
        public enum DriveCommandStatusEnum
        {
            Unknown,
            IsExecuting,
            IsCompleted,
            // Names of the drive manager's pages that no member above stands for.
            NotSupported,
            Idle,
            End,
        }
    }
}
