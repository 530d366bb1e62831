/*
 * Internal command run on an ADS thread with a given TcAdsClient.
 */
namespace CalreTra.TcDriveManagerLib
{
    using TwinCAT.Ads;

    internal interface ITcDM2AdsCommand
    {
        void ExecuteAdsThread( TcAdsClient adsClient );
    }
}
