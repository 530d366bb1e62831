namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>Where the autotuning page is: settings may be edited in every state but Execution.</summary>
    public enum AutotuningState
    {
        Idle,
        Execution,
        Finished,
    }

    /// <summary>Outcome shown for the last autotuning command.</summary>
    public enum CommandStatus
    {
        None,
        OK,
        Warning,
        Error,
    }
}
