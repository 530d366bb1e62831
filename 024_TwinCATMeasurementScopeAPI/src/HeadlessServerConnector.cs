using System;
using System.Text;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// The connection to the headless scope server that runs a shadow of a project: it hands the
    /// server the project's configuration, gets back the id of the shadow, and stops the shadow of
    /// an id.
    /// </summary>
    internal sealed class HeadlessServerConnector : IDisposable
    {
        private const uint RunOffset = 0, StopOffset = 1;
        private readonly TcAdsClient client = new TcAdsClient();

        public HeadlessServerConnector(AmsAddress server, Guid id)
        {
            Id = id;
            client.Connect(server);
        }

        /// <summary>The id of the shadow on the server.</summary>
        public Guid Id { get; private set; }

        /// <summary>Starts a shadow of the configuration; Id becomes the id that the server gives it.</summary>
        public void RunShaddow(string config)
        {
            using (AdsStream request = new AdsStream(Encoding.UTF8.GetBytes(config)))
            using (AdsStream answer = new AdsStream(16))
            {
                client.ReadWrite((uint)ScopeReservedIndexGroups.SHADDOWCLIENT, RunOffset, answer, request);
                Id = new Guid(answer.ToArray());
            }
        }

        /// <summary>Stops the shadow of Id.</summary>
        public void StopShaddow()
        {
            using (AdsStream request = new AdsStream(Id.ToByteArray()))
            using (AdsStream answer = new AdsStream(0))
            {
                client.ReadWrite((uint)ScopeReservedIndexGroups.SHADDOWCLIENT, StopOffset, answer, request);
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
