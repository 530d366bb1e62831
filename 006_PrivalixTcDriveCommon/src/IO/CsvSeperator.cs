/*
 * Field separators for CSV data; Comma is the zero default.
 */
namespace Privalix.TcDriveCommon.IO
{
    public enum CsvSeperator
    {
        Comma = 0,
        Blank,
        Tab,
        Semicolon,
    }
}
