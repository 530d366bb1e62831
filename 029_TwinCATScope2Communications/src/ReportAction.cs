/*
 * Lists what is done with a report, numbered 0 to 2: print it, export it or send it by email.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ReportAction
    {
        PRINT = 0,
        EXPORT = 1,
        EMAIL = 2
    }
}
