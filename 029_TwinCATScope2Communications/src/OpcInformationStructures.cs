/*
 * Defines plain data holders for OPC connection settings, sample-time results and a server work
 * folder, and converts most of them to and from ADS byte streams. The settings classes share one
 * layout: each string is a 4-byte length in the machine's byte order followed by that many UTF-8
 * bytes, and each Boolean is one byte. Their AdsStream constructors read fields in exactly the
 * order ToBytes writes them, so a change to either side must be mirrored in the other. ToAdsStream
 * simply wraps the ToBytes result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public class OpcServerSettings
    {
        public string serverName;
        public Boolean serverTrusted;
        public Boolean certSaved;

        public OpcServerSettings()
        {
            serverName = "";
            serverTrusted = false;
            certSaved = false;
        }
        public OpcServerSettings(string serverName, Boolean serverTrusted, Boolean certSaved)
        {
            this.serverName = serverName;
            this.serverTrusted = serverTrusted;
            this.certSaved = certSaved;
        }

        /// <summary>
        /// Expects the layout from ToBytes: an Int32 byte count, the UTF-8 name, then two one-byte
        /// flags. The count is in bytes, not characters, so a name with multi-byte characters still
        /// decodes to the right length.
        /// </summary>
        public OpcServerSettings(AdsStream stream)
        {
            AdsBinaryReader reader = new AdsBinaryReader(stream);

            int serverNameLength = reader.ReadInt32();
            serverName = Encoding.UTF8.GetString(reader.ReadBytes(serverNameLength));
            serverTrusted = reader.ReadBoolean();
            certSaved = reader.ReadBoolean();
            reader.Close();
        }

        public byte[] ToBytes()
        {

            // Example: serverName "abc" with both flags false gives 03 00 00 00, 61 62 63, 00, 00,
            // nine bytes in all; a name "ä" gets a prefix of 2 because it takes two UTF-8 bytes. A
            // null serverName throws here.
            List<byte> buffer = new List<byte>(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(serverName)));
            buffer.AddRange(Encoding.UTF8.GetBytes(serverName.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(serverTrusted));
            buffer.AddRange(BitConverter.GetBytes(certSaved));
            return buffer.ToArray();
        }

        public AdsStream ToAdsStream()
        {
            return new AdsStream(ToBytes());
        }


    }

    public class OpcSampleTimeDetails
    {
        public double RevisedSampleTime;
        public ChannelDescription ChannelDescription;
        public int ClientChannelHandle;

        /// <summary>
        /// ClientChannelHandle is -1 when the caller passes none.
        /// </summary>
        public OpcSampleTimeDetails(double revisedSampleTime, ChannelDescription channelDescription, int ClientChannelHandle = -1)
        {
            this.RevisedSampleTime = revisedSampleTime;
            this.ChannelDescription = channelDescription;
            this.ClientChannelHandle = ClientChannelHandle;
        }
    }

    public class OpcAuthentificationSettings
    {
        public string userName;
        public string password;
        public string endpoint;
        public string serverurl;

        public OpcAuthentificationSettings(string serverUrl, string endpoint)
        {
            this.userName = "";
            this.password = "";
            this.endpoint = endpoint;
            this.serverurl = serverUrl;
        }

        public OpcAuthentificationSettings(string serverUrl, string endpoint, string userName, string password)
        {
            this.userName = userName;
            this.password = password;
            this.endpoint = endpoint;
            this.serverurl = serverUrl;
        }
        /// <summary>
        /// User name, endpoint and URL come from the address; the password is passed in separately.
        /// </summary>
        public OpcAuthentificationSettings(OpcUaAddress addr, string password)
        {
            this.userName = addr.UserName;
            this.password = password;
            this.endpoint = addr.EndpointName;
            this.serverurl = addr.ServerUrl;
        }
        /// <summary>
        /// Reads the four strings in wire order serverurl, endpoint, userName, password, which
        /// differs from the field declaration order; each is an Int32 byte count followed by UTF-8
        /// bytes.
        /// </summary>
        public OpcAuthentificationSettings(AdsStream stream)
        {
            AdsBinaryReader reader = new AdsBinaryReader(stream);

            int serverurlLength = reader.ReadInt32();
            serverurl = Encoding.UTF8.GetString(reader.ReadBytes(serverurlLength));
            int endpointLength = reader.ReadInt32();
            endpoint = Encoding.UTF8.GetString(reader.ReadBytes(endpointLength));
            int userNameLength = reader.ReadInt32();
            userName = Encoding.UTF8.GetString(reader.ReadBytes(userNameLength));
            int passwordLength = reader.ReadInt32();
            password = Encoding.UTF8.GetString(reader.ReadBytes(passwordLength));
            reader.Close();
        }

        /// <summary>
        /// Must keep the same field order as the AdsStream constructor; after the two-argument
        /// constructor the last two blocks are zero length prefixes with no text.
        /// </summary>
        public byte[] ToBytes()
        {

            List<byte> buffer = new List<byte>(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(serverurl)));
            buffer.AddRange(Encoding.UTF8.GetBytes(serverurl.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(endpoint)));
            buffer.AddRange(Encoding.UTF8.GetBytes(endpoint.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(userName)));
            buffer.AddRange(Encoding.UTF8.GetBytes(userName.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(password)));
            buffer.AddRange(Encoding.UTF8.GetBytes(password.ToCharArray()));
            return buffer.ToArray();
        }

        public AdsStream ToAdsStream()
        {
            return new AdsStream(ToBytes());
        }


    }

    public class ServerWorkfolder
    {
        public string Workfolder;

        public ServerWorkfolder(string workfolder)
        {
            Workfolder = workfolder;
        }

        public ServerWorkfolder(AdsStream stream)
        {
            AdsBinaryReader reader = new AdsBinaryReader(stream);
            Workfolder = reader.ReadString();
            reader.Close();
        }

        /// <summary>
        /// Writes only the UTF-8 bytes of Workfolder, with no length prefix, unlike the other
        /// classes here.
        /// </summary>
        public byte[] ToBytes()
        {
            return Encoding.UTF8.GetBytes(Workfolder);
        }

        public AdsStream ToAdsStream()
        {
            return new AdsStream(ToBytes());
        }
    }
}
