namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper of the single-channel EL72xx servo terminals. They carry the same CoE object layout
    /// (MDP742 or DS402 motor, feedback and controller objects of one channel) as the AMI8000
    /// integrated servo, whose helper does all of the work.
    /// </summary>
    public class EL72xxTcHelper : AMI8000TcHelper
    {
        public EL72xxTcHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        {
        }
    }
}
