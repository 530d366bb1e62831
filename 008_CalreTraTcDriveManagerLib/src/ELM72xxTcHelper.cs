namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper of the multi-channel ELM72xx servo terminals. Their channels repeat the EL7 CoE
    /// objects one channel offset apart, as on the two-channel EL7062, whose helper maps the
    /// objects, parameter groups and data sheets per channel.
    /// </summary>
    public class ELM72xxTcHelper : ELNewStepperDriveHelper
    {
        public ELM72xxTcHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        {
        }
    }
}
