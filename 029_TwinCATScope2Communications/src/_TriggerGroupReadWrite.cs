/*
 * Serializes trigger messages: per-trigger notification samples, an image variant carrying a path,
 * a header grouping one trigger group's samples, and bind settings for value triggers, directory
 * triggers and whole groups. Each type has a stream constructor reading fields in order and a
 * byte-array constructor wrapping the array in an AdsStream. Each ToAdsStream allocates a stream
 * of the computed size and writes into it, and ToAdsBuffer returns that stream's array and then
 * closes the stream. The group types write their elements back to back on one shared stream. Both
 * group readers treat their second section as optional when no bytes remain.
 */
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TwinCAT.Ads;


namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Fixed 12-byte record: a 32-bit trigger handle, then a 64-bit timestamp.
    /// </summary>
    public class TriggerNotificationSample
    {
        public uint singleTriggerHandle;
        public long timeStamp;

        public TriggerNotificationSample(uint singleTriggerHandle, long timestamp)
        {
            this.singleTriggerHandle = singleTriggerHandle;
            this.timeStamp = timestamp;
        }
        /// <summary>
        /// The virtual ReadFromStream is called from this base constructor, so a derived override
        /// runs before the derived constructor body and must fill its own fields from the stream.
        /// </summary>
        public TriggerNotificationSample(AdsStream stream)
        {
            var reader = new AdsBinaryReader(stream);
            this.ReadFromStream(reader);
        }
        public TriggerNotificationSample(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }
        public virtual void ReadFromStream(AdsBinaryReader reader)
        {
            this.singleTriggerHandle = reader.ReadUInt32();
            this.timeStamp = reader.ReadInt64();
        }
        /// <summary>
        /// GetBuffer is taken before Close runs in the finally block, and the returned array stays
        /// usable after the stream is closed.
        /// </summary>
        public byte[] ToAdsBuffer()
        {
            var stream = this.ToAdsStream();
            try 
            {
                return stream.GetBuffer();
            }
            finally 
            { 
                stream.Close(); 
            }
        }
        /// <summary>
        /// The capacity comes from the virtual GetBufferLength, so a derived sample gets room for
        /// its extra bytes.
        /// </summary>
        public AdsStream ToAdsStream()
        {
            var stream = new AdsStream(this.GetBufferLength());
            this.WriteToStream(stream);
            return stream;
        }
        /// <summary>
        /// Used by TriggerNotificationHeader to write into a stream shared with other samples; it
        /// starts at that stream's current position.
        /// </summary>
        internal void WriteToStream(AdsStream stream)
        {
            var writer = new AdsBinaryWriter(stream);
            this.WriteToStream(writer);
        }

		protected virtual void WriteToStream(AdsBinaryWriter writer)
        {
            writer.Write(this.singleTriggerHandle);
            writer.Write(this.timeStamp);
        }
		/// <summary>
		/// Must equal what WriteToStream emits, because ToAdsStream and the header's GetBufferSize
		/// size their streams from it.
		/// </summary>
		public virtual int GetBufferLength()
		{
			return TriggerNotificationSample.BufferLength;
		}
        public const int BufferLength = sizeof(uint) + sizeof(long);
    }
    /// <summary>
    /// A trigger sample that carries an image path after the 12 fixed bytes, so its size depends on
    /// the path.
    /// </summary>
    public class ImageTriggerNotificationSample : TriggerNotificationSample
    {
		public ImageTriggerNotificationSample(uint singleTriggerHandle, long timestamp, string imagePath) : base(singleTriggerHandle, timestamp)
		{
			this.imagePath = imagePath;
		}
		/// <summary>
		/// No body is needed: the base constructor calls the overridden ReadFromStream, which also
		/// reads imagePath.
		/// </summary>
		public ImageTriggerNotificationSample(AdsStream stream) : base(stream)
		{
		}
		public ImageTriggerNotificationSample(byte[] buffer) : base(buffer)
		{
		}
		public override void ReadFromStream(AdsBinaryReader reader)
		{
			base.ReadFromStream(reader);
			// WriteToStream writes the path as length-prefixed UTF-8, so it is read as UTF-8 and
			// not in the ADS reader's ANSI encoding.
			this.imagePath = new BinaryReader(reader.BaseStream, UTF8Encoding.UTF8, true).ReadString();
		}
		protected override void WriteToStream(AdsBinaryWriter writer)
		{
			base.WriteToStream(writer);

			// Appends the bytes returned by ToByteArray after the fixed fields. GetBufferLength
			// counts the same bytes, so the stream allocated by ToAdsStream is filled exactly.
			writer.Write(this.imagePath.ToByteArray(UTF8Encoding.UTF8));
		}
		public override int GetBufferLength()
		{
			return base.GetBufferLength() + 
				this.imagePath.ToByteArray(UTF8Encoding.UTF8).Length;
		}

		/// <summary>
		/// Per-sample constant used by the static TriggerNotificationHeader.GetBufferSize(int). It
		/// evaluates to 272 whatever the actual path is.
		/// </summary>
		public new const int BufferLength = 16 + 256 * 1; //ts(long) + triggerHandle(uint) + string path

		public string imagePath;

    }

    /// <summary>
    /// Layout: 32-bit group handle, 32-bit plain sample count, the plain samples, 32-bit image
    /// count, then the image samples.
    /// </summary>
    public class TriggerNotificationHeader
    {
        public uint triggerGroupHandle;
        public int sampleCount;
        public TriggerNotificationSample[] triggerSamples { get; set; }


		public int imageCount;

		public ImageTriggerNotificationSample[] imageTriggerSamples;


        /// <summary>
        /// Splits the input by runtime type and keeps the order within each part. AllSamples later
        /// yields plain samples before image ones, so the original interleaving is lost. A null
        /// array throws in the foreach.
        /// </summary>
        public TriggerNotificationHeader(uint triggerGroupHandle, TriggerNotificationSample[] triggerSamples)
        {
            this.triggerGroupHandle = triggerGroupHandle;
            var list = new List<TriggerNotificationSample>();
			var imageList = new List<ImageTriggerNotificationSample>();
			foreach (var triggerSample in triggerSamples)
			{
				var imageSample = triggerSample as ImageTriggerNotificationSample;
				if (imageSample != null)
					imageList.Add(imageSample);
				else
					list.Add(triggerSample);
			}
				
            this.sampleCount = list.Count;
            this.triggerSamples = list.ToArray();
			//image sample
			this.imageCount = imageList.Count;
			this.imageTriggerSamples = imageList.ToArray();
        }

		/// <summary>
		/// Takes the two arrays as given, without copying or type checks. The counts come from
		/// their lengths, so neither array may be null.
		/// </summary>
		public TriggerNotificationHeader(uint triggerGroupHandle, TriggerNotificationSample[] triggerSamples, ImageTriggerNotificationSample[] imageTriggerSamples)
		{
			this.triggerGroupHandle = triggerGroupHandle;
			this.sampleCount = triggerSamples.Length;
			this.triggerSamples = triggerSamples;
			this.imageCount = imageTriggerSamples.Length;
			this.imageTriggerSamples = imageTriggerSamples;
		}
        public TriggerNotificationHeader(AdsStream stream)
        {
            var reader = new AdsBinaryReader(stream);
            this.triggerGroupHandle = reader.ReadUInt32();
            // Each plain sample is read with its own reader over the same stream, so the shared
            // position advances through the records in order.
            this.sampleCount = CheckCount(reader.ReadInt32(), stream, TriggerNotificationSample.BufferLength);
            this.triggerSamples = new TriggerNotificationSample[this.sampleCount];
            for (int i = 0; i < this.sampleCount; i++)
            {
				this.triggerSamples[i] = new TriggerNotificationSample(stream);
            }
			// Bytes left after the plain samples mean an image section follows. Otherwise
			// imageCount stays 0 and the image array is empty rather than null, so ToAdsStream and
			// AllSamples still work.
			if (reader.BaseStream.Position < stream.Length)
			{
				// Uses the 12-byte fixed part as the minimum size per image sample, because the
				// path length varies.
				this.imageCount = CheckCount(reader.ReadInt32(), stream, TriggerNotificationSample.BufferLength);
				this.imageTriggerSamples = new ImageTriggerNotificationSample[this.imageCount];
				for (int i = 0; i < this.imageCount; i++)
				{
					this.imageTriggerSamples[i] = new ImageTriggerNotificationSample(stream);
				}
			}
			else
			{
				this.imageTriggerSamples = new ImageTriggerNotificationSample[0];
			}
        }
        public TriggerNotificationHeader(byte[] buffer): this(new AdsStream(buffer))
        {
        }

        /// <summary>
        /// Rejects negative counts, and counts whose minimum total size exceeds the remaining
        /// bytes, so a corrupt count cannot trigger a huge array allocation. For example, 30 bytes
        /// left with 12-byte elements allow at most 2.
        /// </summary>
        private static int CheckCount(int count, Stream stream, int minElementSize)
        {
            if (count < 0 || count > (stream.Length - stream.Position) / minElementSize)
                throw new InvalidDataException("Element count exceeds the available data.");
            return count;
        }

        public byte[] ToAdsBuffer()
        {
            var stream = this.ToAdsStream();
            try 
            { 
                return stream.GetBuffer(); 
            }
            finally 
            { 
                stream.Close(); 
            }
        }
        /// <summary>
        /// Always writes the image count, even when it is zero, so the stream constructor finds the
        /// image section in this output.
        /// </summary>
        public AdsStream ToAdsStream()
        {
			var stream = new AdsStream(this.GetBufferSize());
			var writer = new AdsBinaryWriter(stream);
            writer.Write(this.triggerGroupHandle);
            writer.Write(this.sampleCount);
            for (int i = 0; i < this.sampleCount; i++)
            {
                this.triggerSamples[i].WriteToStream(stream);
            }
			writer.Write(ImageCount);
			foreach(var sample in this.imageTriggerSamples)
			{
				sample.WriteToStream(stream);
			}
            return stream;
        }

        /// <summary>
        /// Sums the actual element lengths. For example, one plain sample and no images give 4 + 4
        /// + 12 + 4 = 24 bytes.
        /// </summary>
        public int GetBufferSize()
        {
			return sizeof(uint) + sizeof(int) + 
				this.triggerSamples.Sum(x => x.GetBufferLength()) +
				sizeof(int) +
				this.imageTriggerSamples.Sum(x => x.GetBufferLength());
        }

		/// <summary>
		/// Sizes every sample by the image-sample constant. For example, 2 samples give 4 + 4 + 2 ×
		/// 272 = 552.
		/// </summary>
		public static int GetBufferSize(int samplesize)
		{
			return sizeof (uint) + sizeof (int) + (ImageTriggerNotificationSample.BufferLength) * samplesize;
		}


		public int fullSampleCount => this.sampleCount + this.imageCount;

		/// <summary>
		/// Lazily yields the plain samples first, then the image samples, from the arrays as they
		/// are at enumeration time.
		/// </summary>
		public IEnumerable<TriggerNotificationSample> AllSamples
		{
			get
			{
				foreach (var sample in this.triggerSamples)
				{
					yield return sample;
				}
				foreach( var sample in this.imageTriggerSamples)
				{
					yield return sample;
				}
			}
		}

        public int ImageCount => imageCount;
    }


    /// <summary>
    /// Fixed 20-byte record: handle, channel handle, release option, then one 8-byte value whose
    /// meaning the option selects: interval for TimeInterval, threshold for any other option.
    /// </summary>
    public class BindSingleTriggerSettings
    {
        public uint singleTriggerHandle;
        public int serverChannelHandle;
        public TriggerReleaseOptions releaseOption;
        public double threshold;
        public long interval;

        /// <summary>
        /// Leaves interval at 0. Only the value matching releaseOption is written, so passing
        /// TimeInterval here writes an interval of 0 and drops the threshold.
        /// </summary>
        public BindSingleTriggerSettings(uint singleTriggerHandle, int serverChannelHandle, TriggerReleaseOptions releaseOption, double threshold)
        {
            this.singleTriggerHandle = singleTriggerHandle;
            this.serverChannelHandle = serverChannelHandle;
            this.releaseOption = releaseOption;
            this.threshold = threshold;
        }

        /// <summary>
        /// Leaves threshold at 0. With an option other than TimeInterval, the stored interval is
        /// not written and a threshold of 0 goes out instead.
        /// </summary>
        public BindSingleTriggerSettings(uint singleTriggerHandle, int serverChannelHandle, TriggerReleaseOptions releaseOption, long interval)
        {
            this.singleTriggerHandle = singleTriggerHandle;
            this.serverChannelHandle = serverChannelHandle;
            this.releaseOption = releaseOption;
            this.interval = interval;
        }

        public BindSingleTriggerSettings(uint singleTriggerHandle, int serverChannelHandle, long interval)
			: this(singleTriggerHandle, serverChannelHandle, TriggerReleaseOptions.TimeInterval, interval)
        {
        }

        public BindSingleTriggerSettings(AdsStream stream)
        {
            var reader = new AdsBinaryReader(stream);
            this.singleTriggerHandle = reader.ReadUInt32();
			this.serverChannelHandle = reader.ReadInt32();
            this.releaseOption = (TriggerReleaseOptions)reader.ReadInt32();
            // The reader and WriteToStream branch on the same condition, so the trailing 8 bytes
            // are interpreted the same way on both sides.
            if (this.releaseOption == TriggerReleaseOptions.TimeInterval)
                this.interval = reader.ReadInt64();
            else
                this.threshold = reader.ReadDouble();
        }
        public BindSingleTriggerSettings(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }
        public byte[] ToAdsBuffer()
        {
            var stream = this.ToAdsStream();
            try 
            { 
                return stream.GetBuffer(); 
            }
            finally 
            { 
                stream.Close(); 
            }
        }
        public AdsStream ToAdsStream()
        {
            var stream = new AdsStream(BufferLength);
            this.WriteToStream(stream);
            return stream;
        }
        internal void WriteToStream(AdsStream stream)
        {
			var writer = new AdsBinaryWriter(stream);
            writer.Write(this.singleTriggerHandle);
            writer.Write(this.serverChannelHandle);
            writer.Write((int)this.releaseOption);
            if (this.releaseOption == TriggerReleaseOptions.TimeInterval)
                writer.Write(this.interval);
            else
                writer.Write(this.threshold);
        }

        /// <summary>
        /// 4 + 2 × 4 + 8 = 20. The long interval and the double threshold both take 8 bytes, so the
        /// size is the same for every option.
        /// </summary>
        public static int BufferLength = sizeof(uint) + sizeof(int) * 2 + sizeof(long);
    }

    /// <summary>
    /// Variable-size record: a 32-bit handle, the encoded path, then a one-byte flag.
    /// </summary>
    public class BindSingleDirTriggerSettings
    {
        public uint singleTriggerHandle;
        public string observePath;
        public bool useSubDirectories;

        public BindSingleDirTriggerSettings(uint singleTriggerHandle, string observePath, bool useSubDirectories)
        {
            this.singleTriggerHandle = singleTriggerHandle;
			this.observePath = observePath;
            this.useSubDirectories = useSubDirectories;
        }

        public BindSingleDirTriggerSettings(AdsStream stream)
        {
            var reader = new AdsBinaryReader(stream);
            this.singleTriggerHandle = reader.ReadUInt32();
            // The writer emits the path as length-prefixed UTF-8, so it is read as UTF-8 and not
            // in the ADS reader's ANSI encoding.
            this.observePath = new BinaryReader(reader.BaseStream, UTF8Encoding.UTF8, true).ReadString();
            this.useSubDirectories = reader.ReadBoolean();
        }
        public BindSingleDirTriggerSettings(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }
        public byte[] ToAdsBuffer()
        {
            var stream = this.ToAdsStream();
            try 
            { 
                return stream.GetBuffer(); 
            }
            finally 
            { 
                stream.Close(); 
            }
        }
        public AdsStream ToAdsStream()
        {
            var stream = new AdsStream(GetBufferSize());
            this.WriteToStream(stream);
            return stream;
        }
        internal void WriteToStream(AdsStream stream)
        {
            var writer = new AdsBinaryWriter(stream);
			writer.Write(this.singleTriggerHandle);
			writer.Write(this.observePath.ToByteArray(UTF8Encoding.UTF8));
			writer.Write(this.useSubDirectories);
        }
        /// <summary>
        /// 4 bytes for the handle, 1 for the bool, plus the length of the encoded path, matching
        /// WriteToStream byte for byte.
        /// </summary>
        public int GetBufferSize()
        {
			return sizeof(uint) + sizeof(byte) + this.observePath.ToByteArray(UTF8Encoding.UTF8).Length;
        }
    }
    /// <summary>
    /// Layout: group handle, value-trigger count and records, then directory-trigger count and
    /// records.
    /// </summary>
    public class BindTriggerGroupSettings
    {
        public uint triggerGroupHandle;
        public int singleTriggerCount;
        public BindSingleTriggerSettings[] singleSettings;

        public int singleDirTriggerCount;
        public BindSingleDirTriggerSettings[] singleDirSettings;

        /// <summary>
        /// The counts come from the array lengths, so both arrays must be non-null; they are stored
        /// without copying.
        /// </summary>
        public BindTriggerGroupSettings(uint triggerGroupHandle, BindSingleTriggerSettings[] singleSettings, BindSingleDirTriggerSettings[] singleDirSettings)
        {
            this.triggerGroupHandle = triggerGroupHandle;
            this.singleTriggerCount = singleSettings.Length;
            this.singleSettings = singleSettings;
            this.singleDirTriggerCount = singleDirSettings.Length;
            this.singleDirSettings = singleDirSettings;
        }

        public BindTriggerGroupSettings(AdsStream stream)
        {
            var reader = new AdsBinaryReader(stream);
            this.triggerGroupHandle = reader.ReadUInt32();
            // Value-trigger records are exactly 20 bytes, so this count check uses their true
            // size.
            this.singleTriggerCount = CheckCount(reader.ReadInt32(), stream, BindSingleTriggerSettings.BufferLength);
            this.singleSettings = new BindSingleTriggerSettings[this.singleTriggerCount];
            for (int i = 0; i < this.singleTriggerCount; i++)
            {
                this.singleSettings[i] = new BindSingleTriggerSettings(stream);
            }
            // With no bytes remaining, the directory section is treated as absent: an empty array
            // is used and the count stays 0.
            if (reader.BaseStream.Position < stream.Length)
            {
                // Only the 4-byte handle is assumed per directory record, because the path length
                // varies.
                this.singleDirTriggerCount = CheckCount(reader.ReadInt32(), stream, sizeof(uint));
                this.singleDirSettings = new BindSingleDirTriggerSettings[this.singleDirTriggerCount];
                for (int i = 0; i < this.singleDirTriggerCount; i++)
                {
                    this.singleDirSettings[i] = new BindSingleDirTriggerSettings(stream);
                }
            }
            else
            {
                this.singleDirSettings = new BindSingleDirTriggerSettings[0];
            }
            // Closing the reader also closes the stream passed in, so the caller cannot keep
            // reading from it after this constructor returns.
            reader.Close();
        }
        public BindTriggerGroupSettings(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }

        private static int CheckCount(int count, Stream stream, int minElementSize)
        {
            if (count < 0 || count > (stream.Length - stream.Position) / minElementSize)
                throw new InvalidDataException("Element count exceeds the available data.");
            return count;
        }
        public byte[] ToAdsBuffer()
        {
            var stream = this.ToAdsStream();
            try 
            { 
                return stream.GetBuffer(); 
            }
            finally 
            { 
                stream.Close(); 
            }
        }
        public AdsStream ToAdsStream()
        {
            var stream = new AdsStream(GetBufferSize());
            WriteToStream(stream);
            return stream;
        }

        /// <summary>
        /// Writes the directory count even when it is zero, and the reader constructor then parses
        /// that as an empty section.
        /// </summary>
        internal void WriteToStream(AdsStream stream)
        {
            var writer = new AdsBinaryWriter(stream);
            writer.Write(this.triggerGroupHandle);
            writer.Write(this.singleTriggerCount);
            for (int i = 0; i < this.singleTriggerCount; i++)
            {
                this.singleSettings[i].WriteToStream(stream);
            }
            writer.Write(this.singleDirTriggerCount);
            for (int i = 0; i < this.singleDirTriggerCount; i++)
            {
                this.singleDirSettings[i].WriteToStream(stream);
            }
        }
        /// <summary>
        /// For example, 2 value triggers and one directory setting with a 10-byte encoded path give
        /// 4 + 4 + 2 × 20 + 4 + (4 + 1 + 10) = 67 bytes.
        /// </summary>
        public int GetBufferSize()
        {
            int sizeDirs = 0;
            foreach (var dirSetting in this.singleDirSettings)
            {
                sizeDirs += dirSetting.GetBufferSize();
            }
            return sizeof(uint) + sizeof(int) + this.singleTriggerCount * BindSingleTriggerSettings.BufferLength +
                sizeof(int) + sizeDirs;
        }
    }
}
