/*
 * Declares a clear contract, a four-level status, and bit flags selecting which export formats are
 * visible.
 */
using System;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public interface IClearable
    {
        void Clear();
    }

    internal enum Status
    {
        None,
        OK,
        Warning,
        Error
    }

    [Serializable]
    [Flags]
    public enum VisibleExportFormats : Int32
    {
        CSV = 0x0001,
        SVDX = 0x0002,
        BIN = 0x0004,
        TDMS = 0x0008,
        DAT = 0x0010, // TF6420DBSrv
        DB = 0x0020, // Default @TC3-ProjectObserver (TF6420DBSrv is not installed)
        JPEG = 0x0040,
        MP4 = 0x0080,
        /// <summary>
        /// 0x7FFFFFFF sets bits 0 to 30, covering every format above.
        /// </summary>
        ALL = 0x7FFFFFFF,
    }
}
