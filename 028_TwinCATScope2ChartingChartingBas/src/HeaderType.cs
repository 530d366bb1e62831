using System;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Flags; Titel | Picture = 3 means a header with both a title and a picture.
    /// </summary>
    [Flags()]
    public enum HeaderType
    {
        /// <summary>
        /// Kein Header
        /// </summary>
        None = 0,
        /// <summary>
        /// Header mit Titel
        /// </summary>
        Titel = 1,
        /// <summary>
        /// Header mit Bild
        /// </summary>
        Picture = 2,
        /// <summary>
        /// Combined with Titel or Picture, the marker is laid out without a header.
        /// </summary>
        Default = 4
    }
}
