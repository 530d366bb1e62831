/*
 * Event args whose SelectedDirectory a handler sets; it starts null.
 */
using System;

namespace TwinCAT.Measurement.Scope.API
{
    public class DirectoryDiagArgs : EventArgs
    {
        public string SelectedDirectory { get; set; }

        public DirectoryDiagArgs()
        {

        }
    }
}
