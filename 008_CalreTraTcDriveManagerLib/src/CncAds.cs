using System;
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Access to CNC from ADS
    /// </summary>
    public class CncAds
    {
        /// <summary>
        /// ADSPORT of NCTASK 1. One NCTASK 1 exisits for every axis.
        /// </summary>
        public static UInt32 CNC_PORT_GEO = 551;
        /// <summary>
        /// ADSPORT of NCTASK 2. Only 1 NCTASK 2 exists.
        /// </summary>
        public static UInt32 CNC_PORT_SDA = 552;
        /// <summary>
        /// ADSPORT of NCTASK 3. Only 1 NCTASK 3 exists.
        /// </summary>
        public static UInt32 CNC_PORT_COM = 553;

        /// <summary>
        /// IG base of CNC
        /// </summary>
        public static UInt32 CNCIDXG_BASE = 0x00120300;
        /// <summary>
        /// IG of position controller
        /// </summary>
        public static UInt32 CNCIDXG_POSITIONCONTROLLER = 0x00120300;
        /// <summary>
        /// IG of interpolator
        /// </summary>
        public static UInt32 CNCIDXG_INTERPOLATOR = 0x00121300;
        /// <summary>
        /// IG of decoder
        /// </summary>
        public static UInt32 CNCIDXG_DECODER = 0x00122300;
        /// <summary>
        /// IG of HLD
        /// </summary>
        public static UInt32 CNCIDXG_HLD = 0x00123300;

        /// <summary>
        /// cycle time of NCTASK in ns (64bit)
        /// </summary>
        public static UInt32 CNCIDXO_CYCLETIME = 1;
        /// <summary>
        /// number of axes in GEO (32 bit)
        /// </summary>
        public static UInt32 CNCIDXO_NUMBEROFAXES = 2;
        /// <summary>
        /// This value is incremented with each NCTask cycle (Sampling time: 1..5ms -> 200..1000Hz) (64 bit)
        /// </summary>
        public static UInt32 CNCIDXO_TICKCOUNTER = 7;




        /// <summary>
        /// Reads the CycleTime of the GEO task
        /// </summary>
        /// <param name="cncAdsClient">Client that is connected with 'UserCouplingMode.ManualConnect' and 'IsConnected==true'</param>
        /// <param name="nAxisId">AxisId. Zero is not valid.</param>
        /// <returns>The cycletime of GEO Task. Or 'null' on error</returns>
        public static async Task<UInt32?> GetGEOTaskCycleTime(TcDM2Ads cncAdsClient, int nAxisId)
        {
            // Stays null unless the full read and conversion succeed, so callers see null for a
            // bad axis id, a missing or disconnected client, a short reply or an ADS error.
            UInt32? ret = null;
            try
            {
                // Axis ids are one based, so zero and negatives are rejected before any read is
                // attempted.
                if (nAxisId > 0
                    && cncAdsClient != null && cncAdsClient.IsConnected)
                {
                    //CNC_POSITIONCONTROLLER AxisN  AxisN-1 ...  CFG   (AxisId is one based)
                    byte[] b = await cncAdsClient.Read(CNCIDXG_BASE, CNCIDXO_CYCLETIME, 8);
                    // The reply must hold at least the eight bytes of a double; a null or shorter
                    // buffer leaves the result null.
                    if (b != null && b.Length >= 8)
                    {
                        // The value is decoded as a double in seconds in the machine's byte order,
                        // not as the 64-bit nanosecond integer the offset's own comment describes.
                        double fSeconds = BitConverter.ToDouble(b, 0);
                        // Seconds are scaled to microseconds and truncated, so 0.002 s gives 2000;
                        // any fractional microsecond is dropped.
                        ret = (UInt32)(fSeconds * 1000000);
                    }
                }
            }
            catch (AdsErrorException) { }
            // ADS errors are swallowed above, so failure is reported only through the null result.
            return ret;
        }

    }
}
