/*
 * Serializes image replies. Each reply has a shared header of file path, image timestamp and
 * same-system flag, followed either by an Int32 image size or by a full ByteImage payload. The
 * abstract base fixes the order through the virtual ReadSettings and WriteSettings, and each
 * subclass calls the base first, so the header always leads the buffer. ToAdsStream sizes the
 * stream with the virtual GetBufferSize before writing, so each subclass's size has to cover what
 * its WriteSettings adds.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TwinCAT.Ads;
using TwinCAT.TypeSystem;

namespace TwinCAT.Scope2.Communications
{
    public abstract class GetImageResponse
    {
        public string FilePath;
        public long ImageTimestamp;
        public bool OnSameSystem;
        public GetImageResponse(string filePath, long imageTimestamp, bool onSameSystem)
        {
            this.FilePath = filePath;
            this.ImageTimestamp = imageTimestamp;
            this.OnSameSystem = onSameSystem;
        }
        /// <summary>
        /// Calls the virtual ReadSettings from the base constructor, so a subclass override runs
        /// before that subclass's constructor body. The reader uses UTF8, and closing it closes the
        /// stream too.
        /// </summary>
        public GetImageResponse(byte[] buffer)
        {
            BinaryReader reader = new BinaryReader(new AdsStream(buffer),Encoding.UTF8);
            this.ReadSettings(reader);
            reader.Close();
        }
        protected virtual void ReadSettings(BinaryReader reader)
        {
            this.FilePath = reader.ReadString();
            this.ImageTimestamp = reader.ReadInt64();
            this.OnSameSystem = reader.ReadBoolean();
        }
        protected virtual void WriteSettings(AdsBinaryWriter writer)
        {
            writer.Write(this.FilePath.ToByteArray(Encoding.UTF8));
            writer.Write(this.ImageTimestamp);
            writer.Write(this.OnSameSystem);
        }

        public byte[] ToAdsBuffer()
        {
            using(AdsStream stream = this.ToAdsStream())
            {
                return stream.GetBuffer();
            }
        }
        /// <summary>
        /// The returned stream belongs to the caller. ToAdsBuffer disposes it after taking its
        /// buffer.
        /// </summary>
        public virtual AdsStream ToAdsStream()
        {
            AdsStream stream = new AdsStream(GetBufferSize());
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            this.WriteSettings(writer);
            return stream;
        }
        public virtual int GetBufferSize()
        {
            // Example: a path that encodes to 20 bytes gives 20, plus 8 for the timestamp, plus 1
            // for the flag, which is 29.
            return this.FilePath.ToByteArray(Encoding.UTF8).Length + 8 + 1 ;
        }
        public static int GetMaxBufferSize()
        {
            return 269;
        }
    }
    public class GetImageInfoResponse: GetImageResponse
    {
        public int ImageSize;
        public GetImageInfoResponse(string filePath, long imageTimestamp, bool onSameSystem, int imageSize)
            :base(filePath,imageTimestamp,onSameSystem)
        {
            this.ImageSize = imageSize;
        }

        public GetImageInfoResponse(byte[] buffer):base(buffer)
        {

        }
        protected override void ReadSettings(BinaryReader reader)
        {
            base.ReadSettings(reader);
            this.ImageSize = reader.ReadInt32();
        }
        protected override void WriteSettings(AdsBinaryWriter writer)
        {
            base.WriteSettings(writer);
            writer.Write(this.ImageSize);
        }
        public override int GetBufferSize()
        {
            return base.GetBufferSize() + 8;
        }
        public static new int GetMaxBufferSize()
        {
            // Marshal.SizeOf(typeof(byte)) is 1, so this is the base maximum plus 4, which is 273.
            // The new modifier hides the base static method.
            return GetImageResponse.GetMaxBufferSize() + Marshal.SizeOf(typeof(byte)) * 4;
        }
    }

    public class GetFullImageResponse : GetImageResponse
    {
        public ByteImage ByteImage;
        /// <summary>
        /// In C#, field initializers run before the base constructor, so this helper already exists
        /// when the base buffer constructor calls ReadSettings.
        /// </summary>
        byteImageSampleOperations byteImageSampleOperations = new byteImageSampleOperations();
        public GetFullImageResponse(string filePath, long imageTimestamp, bool onSameSystem, ByteImage byteImage)
            : base(filePath, imageTimestamp, onSameSystem)
        {
            this.ByteImage = byteImage;
        }

        public GetFullImageResponse(byte[] buffer) : base(buffer)
        {
        }
        protected override void ReadSettings(BinaryReader reader)
        {
            base.ReadSettings(reader);
            this.ByteImage = byteImageSampleOperations.Read(reader);
        }
        protected override void WriteSettings(AdsBinaryWriter writer)
        {
            base.WriteSettings(writer);
            byteImageSampleOperations.Write(writer, this.ByteImage);
        }
        public override int GetBufferSize()
        {
            return base.GetBufferSize() + this.byteImageSampleOperations.GetSize(this.ByteImage);
        }
        static int GetImageDataSize(int byteImageSize)
        {
            return Marshal.SizeOf(typeof(byte)) * 8 + byteImageSize;
        }
        /// <summary>
        /// Computes the size without an instance: the header bytes plus 8 + byteImageSize for the
        /// image data. Example: a 20-byte path and a 100-byte image give 29 + 108 = 137.
        /// </summary>
        public static int GetBufferSize(string path,int byteImageSize)
        {
            return path.ToByteArray(Encoding.UTF8).Length + 8 + 1 + GetImageDataSize(byteImageSize); ;
        }
    }
}
