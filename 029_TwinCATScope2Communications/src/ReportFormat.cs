/*
 * Lists the report file formats PDF, Word and Excel, numbered 0 to 2.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ReportFormat
    {
        PDF = 0,
        WORD = 1,
        EXCEL = 2
    }
}
