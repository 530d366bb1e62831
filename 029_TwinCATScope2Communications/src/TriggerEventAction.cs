/*
 * Lists what a trigger group does on release, numbered implicitly from NONE = 0, so START_RECORD
 * is 1 and CommentAndSave is 15; inserting a member shifts every later number.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum TriggerEventAction
    {
        NONE = 0,
        START_RECORD,
        STOP_RECORD,
        STOP_DISPLAY,
        RESTART_DISPLAY,
        START_SUBSAVE,
        STOP_SUBSAVE,
        EXPORT,
        REPORT_TRIGGER,
        REPORT_DATA,
        REPORT_DATA_TRIGGER,
        Silent,
        UserScope,
        CreateMark,
        CreateComment,
        CommentAndSave,
    }
}
