namespace Privalix.TcDriveCommon
{
    /// <summary>
    /// Groups of a drive's process data, by the EtherCAT sync manager that carries them: the
    /// outputs (master to slave, SoE MDT) in sync manager 2, the inputs (slave to master, SoE AT)
    /// in sync manager 3.
    /// </summary>
    public enum ProcessDataGroupEnum
    {
        Outputs = 2,
        Inputs = 3,
    }
}
