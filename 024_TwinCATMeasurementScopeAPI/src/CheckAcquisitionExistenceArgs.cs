/*
 * Event args that carry an acquisition symbol name. AcquisitionExists starts false, so it stays
 * false unless a handler finds the acquisition and sets it to true.
 */
using System;

namespace TwinCAT.Measurement.Scope.API
{
    public class CheckAcquisitionExistenceArgs : EventArgs
    {
        public CheckAcquisitionExistenceArgs(string acquisitionSymbolName)
        {
            AcquisitionSymbolName = acquisitionSymbolName;
            AcquisitionExists = false;
        }

        public string AcquisitionSymbolName
        {
            get;
            private set;
        }

        public bool AcquisitionExists
        {
            get;
            set;
        }   
    }
}
