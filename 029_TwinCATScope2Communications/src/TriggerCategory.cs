/*
 * Lists trigger categories 0 to 10, from alert, error, warning and info to custom pictures,
 * folders, text and graphs; ITriggerGroup.Category holds one.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum TriggerCategory
    {
        None = 0,
        Alert = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        CustomPicture = 5,
        CustomFolder = 6,
        Text = 7,
        AeTapeMonitoring = 8,
        Graph = 9,
        TCatScopeView = 10,
    }
}
