// Stand-in for the ADS library's PLC DATE_AND_TIME helpers (TwinCAT.PlcOpen.DateAndTime): the
// time unit of PLC time stamps.
namespace TwinCAT.PlcOpen
{
    public static class DateAndTime
    {
        /// <summary>Ticks of 100 ns in one second.</summary>
        public const long NanoSec100PerSec = 10000000;
    }
}
