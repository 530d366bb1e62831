namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Finish page of a database SQL export kept as a reusable configuration: the page of the
    /// export itself, for the same view model.
    /// </summary>
    public class DBSQLConfigFinishV : DBSQLFinishV
    {
    }
}
