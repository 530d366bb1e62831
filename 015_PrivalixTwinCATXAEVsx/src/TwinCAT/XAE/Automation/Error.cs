namespace TwinCAT.XAE.Automation
{
    /// <summary>
    /// HRESULTs of the automation errors. An XML error has the code that a collection of XML
    /// errors (XmlAutomationCollectionException) reports.
    /// </summary>
    internal static class Error
    {
        public const int XmlAutomation = -1739522040;
    }
}
