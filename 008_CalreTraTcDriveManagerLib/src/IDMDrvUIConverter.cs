namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Converts a parameter value or unit between its device form and its UI form, in place through
    /// ref.
    /// </summary>
    public interface IDMDrvUIConverter
    {
        void FromDeviceToUIValue(int nChn, ParaData paraData, WhichValue wv, ref string valDevice);//Convert given device value to UI value
        void FromUIToDeviceValue(int nChn, ParaData paraData, WhichValue wv, ref string valUI);//Convert given UI value to device value
        void FromDeviceToUIUnit(int nChn, ParaData paraData, WhichValue wv, ref string strUnit);//Convert given unit

        /// <summary>
        /// Returns conversion details for logging.
        /// </summary>
        string GetConvertInfo(int nChn, ParaData paraData);//Log for test purpose

    }
}
