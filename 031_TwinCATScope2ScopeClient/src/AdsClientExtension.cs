using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Add TwinCAT Scope specific extensions for <see cref="TcAdsClient"/>.
    /// </summary>
    public static class AdsClientExtension
    {
        #region ReadWrite
        /// <summary>
        /// Performs a synchronous write-read operation index group <see cref="ScopeReservedIndexGroups"/>.
        /// </summary>
        /// <param name="adsClient">Current <see cref="TcAdsClient"/> instance.</param>
        /// <param name="indexGroup"><c>ADS</c> index group.</param>
        /// <param name="readStream">Data stream to read.</param>
        /// <param name="writeStream">Data stream to write.</param>
        /// <returns><c>ADS</c> error code.</returns>
        public static int ReadWrite(this TcAdsClient adsClient, ScopeReservedIndexGroups indexGroup, AdsStream readStream, AdsStream writeStream)
        {
            // Index offset 0 is fixed here; use the overload with indexOffset when the server
            // needs a sub-address.
            return adsClient.ReadWrite((uint)indexGroup, 0, readStream, writeStream);
        }

        /// <summary>
        /// Performs a synchronous write-read operation index group <see cref="ScopeReservedIndexGroups"/>.
        /// </summary>
        /// <param name="adsClient">Current <see cref="TcAdsClient"/> instance.</param>
        /// <param name="indexGroup"><c>ADS</c> index group.</param>
        /// <param name="indexOffset">Index offset.</param>
        /// <param name="readStream">Data stream to read.</param>
        /// <param name="writeStream">Data stream to write.</param>
        /// <returns><c>ADS</c> error code.</returns>
        public static int ReadWrite(this TcAdsClient adsClient, ScopeReservedIndexGroups indexGroup, uint indexOffset, AdsStream readStream, AdsStream writeStream)
        {
            return adsClient.ReadWrite((uint)indexGroup, indexOffset, readStream, writeStream);
        }

        /// <summary>
        /// Performs a synchronous writing operation to given <see cref="ScopeReservedIndexGroups"/>.
        /// </summary>
        /// <param name="adsClient">Current <see cref="TcAdsClient"/> instance.</param>
        /// <param name="indexGroup"><c>ADS</c> index group. <see cref="ScopeReservedIndexGroups"/></param>
        /// <param name="writeStream">Outgoing data stream</param>
        public static void Write(this TcAdsClient adsClient, ScopeReservedIndexGroups indexGroup, AdsStream writeStream)
        {
            // Writes always go to index offset 0 of the reserved group.
            adsClient.Write((uint)indexGroup, 0, writeStream);
        }

        /// <summary>
        /// Adds a new notification.
        /// </summary>
        /// <param name="adsClient">Current <see cref="TcAdsClient"/> instance.</param>
        /// <param name="indexGroup"><c>ADS</c> index group. <see cref="ScopeReservedIndexGroups"/></param>
        /// <param name="dataStream">
        /// Stream to read the data with. Make sure that the stream object
        /// exists until the notifcation is removed.
        /// </param>
        /// <param name="transMode">The transmission mode.</param>
        /// <param name="cycleTime">Cycle time for checking for any change in ms.</param>
        /// <returns>Notification handle.</returns>
        public static int AddDeviceNotification(this TcAdsClient adsClient, ScopeReservedIndexGroups indexGroup, AdsStream dataStream, AdsTransMode transMode = AdsTransMode.OnChange, int cycleTime = 0)
        {
            // The stream passed in receives every notification, so it has to stay alive until the
            // notification is deleted. User data is passed as null.
            return adsClient.AddDeviceNotification((uint)indexGroup, 0, dataStream, transMode, cycleTime, 0, null);
        }

        /// <summary>
        /// Adds a new notification.
        /// </summary>
        /// <param name="adsClient">Current <see cref="TcAdsClient"/> instance.</param>
        /// <param name="indexGroup"><c>ADS</c> index group. <see cref="ScopeReservedIndexGroups"/></param>
        /// <param name="indexOffset">Index offset.</param>
        /// <param name="dataStream">
        /// Stream to read the data with. Make sure that the stream object
        /// exists until the notifcation is removed.
        /// </param>
        /// <param name="transMode">The transmission mode.</param>
        /// <param name="cycleTime">Cycle time for checking for any change in ms.</param>
        /// <returns>Notification handle.</returns>
        public static int AddDeviceNotification(this TcAdsClient adsClient, ScopeReservedIndexGroups indexGroup, uint indexOffset, AdsStream dataStream, AdsTransMode transMode = AdsTransMode.OnChange, int cycleTime = 0)
        {
            // Same as the overload above, with an explicit index offset.
            return adsClient.AddDeviceNotification((uint)indexGroup, indexOffset, dataStream, transMode, cycleTime, 0, null);
        }

        /// <summary>
        /// Reads data synchronously from an ADS device.
        /// </summary>
        /// <param name="adsClient">Current <see cref="TcAdsClient"/> instance.</param>
        /// <param name="indexGroup"><c>ADS</c> index group. <see cref="ScopeReservedIndexGroups"/></param>
        /// <param name="dataStream">Outgoing data stream</param>
        /// <returns>Error code.</returns>
        public static int Read(this TcAdsClient adsClient, ScopeReservedIndexGroups indexGroup, AdsStream dataStream)
        {
            // Reads always start at index offset 0; the stream length sets how many bytes are
            // requested.
            return adsClient.Read((uint)indexGroup, 0, dataStream);
        }
        #endregion


        #region Error handling
        /// <summary>
        /// Parses the error to and extracts the handle value.
        /// </summary>
        /// <param name="errorCode">Scope server error code.</param>
        /// <returns>Value of the handle.</returns>
        public static uint ParseHandle(this AdsErrorCode errorCode)
        {
            // The handle is read from bits 16 to 31 of the code; the mask also keeps bits 8 to 15,
            // but the shift by 16 drops them. Example: 0x002A01A4 gives handle 0x2A.
            return ((uint)errorCode & 0xffffff00) >> 16;
        }

        /// <summary>
        /// Gets the server error code from a given ADS error code.
        /// </summary>
        /// <param name="errorCode">ScopeError instance.</param>
        /// <returns>Scope server error code.</returns>
        public static ScopeServerErrorCode ToServerErrorCode(this AdsErrorCode errorCode)
        {
            // The server error is the low byte only, so the handle bits above it never leak into
            // the enum value. Example: 0x002A01A4 gives 0xA4.
            return (ScopeServerErrorCode)((int)errorCode & 0xff);
        }

        /// <summary>
        /// Handle associated with this error.
        /// </summary>
        /// <returns>Value of the handle for this client channel.</returns>
        public static uint GetErrorHandle(this AdsErrorException error)
        {
            return ParseHandle(error.ErrorCode);
        }
        /// <summary>
        /// Checks whether a given <see cref="AdsErrorException"/> is a Scope Server specific error or not.
        /// </summary>
        /// <param name="serverError">Scope server error</param>
        /// <param name="handle">Handle of <see cref="IClientChannel"/>.</param>
        /// <returns><c>true</c> means it is an error which belongs to the Scope Server.</returns>
        public static bool IsScopeServerError(this AdsErrorException error, out ScopeServerErrorCode serverError, out uint handle)
        {
            // The out values are always assigned; on a non-scope error the caller gets
            // UnknownError and uint.MaxValue as a handle that matches no channel.
            if (error.IsScopeServerError())
            {
                serverError = error.ErrorCode.ToServerErrorCode();
                handle = error.GetErrorHandle();
                return true;
            }
            else
            {
                serverError = ScopeServerErrorCode.UnknownError;
                handle = uint.MaxValue;
                return false;
            }
        }

        /// <summary>
        /// Checks whether a given <see cref="AdsErrorException"/> is a Scope Server specific error or not.
        /// </summary>
        public static bool IsScopeServerError(this AdsErrorException error)
        {
            // Any code of 160 or more counts as a scope server error; lower codes are treated as
            // plain ADS errors and are not split into handle and server code.
            return ((uint)error.ErrorCode) >= 160u;
        }
        #endregion
    }
}
