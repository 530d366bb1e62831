namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// What an export writes: the file, the format with its settings, the time range, the channels
    /// and the images of a project. It is kept as XML (in a project's auto save settings and in
    /// trigger groups); channels and images are saved by their Guids and found again in the
    /// project when the XML is read.
    /// </summary>
    public class ExportConfiguration
    {
        public ExportConfiguration()
        {
            Channels = new List<Channel>();
            Images = new List<ImageMarker>();
            Format_Properties = new CSVProperties();
            SamplesPerBlock = 1000;
            BlockTimeOut = 10000;
            ScopeName = string.Empty;
        }

        /// <summary>
        /// The first time to export (file time).
        /// </summary>
        public long ExportStartTime { get; set; }

        /// <summary>
        /// The last time to export (file time).
        /// </summary>
        public long ExportEndTime { get; set; }

        /// <summary>
        /// Whether the export asks no questions.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// The format, given by the format's settings.
        /// </summary>
        public ExportFormat Format => Format_Properties.Format;

        /// <summary>
        /// The settings of the format.
        /// </summary>
        public FormatProperties Format_Properties { get; set; }

        public List<Channel> Channels { get; set; }

        /// <summary>
        /// Whether every channel of the project is exported, whatever <see cref="Channels"/> holds.
        /// </summary>
        public bool IncludeAllChannels { get; set; }

        public List<ImageMarker> Images { get; set; }

        /// <summary>
        /// Whether every image of the project is exported.
        /// </summary>
        public bool IncludeAllImages { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// The settings of the export as the export settings file keeps them (format, silent, folder).
        /// </summary>
        public static implicit operator ExportKonfiguration(ExportConfiguration config)
        {
            return new ExportKonfiguration { Format_Properties = config.Format_Properties, Silent = config.Silent, FilePath = config.FilePath,
                ExportStartTime = config.ExportStartTime, ExportEndTime = config.ExportEndTime };
        }

        public string ScopeName { get; set; }

        public ScopeProject Project { get; set; }

        /// <summary>
        /// Samples a block of the export holds.
        /// </summary>
        public int SamplesPerBlock { get; set; }

        /// <summary>
        /// How long the export waits for a block, in milliseconds.
        /// </summary>
        public int BlockTimeOut { get; set; }

        /// <summary>
        /// The configuration as XML text.
        /// </summary>
        public string WriteXMLString()
        {
            var root = new XElement("ExportConfiguration",
                new XElement(nameof(Silent), Silent),
                new XElement(nameof(FilePath), FilePath ?? string.Empty),
                new XElement(nameof(ScopeName), ScopeName ?? string.Empty),
                new XElement(nameof(ExportStartTime), ExportStartTime),
                new XElement(nameof(ExportEndTime), ExportEndTime),
                new XElement(nameof(SamplesPerBlock), SamplesPerBlock),
                new XElement(nameof(BlockTimeOut), BlockTimeOut),
                new XElement(nameof(IncludeAllChannels), IncludeAllChannels),
                new XElement(nameof(IncludeAllImages), IncludeAllImages),
                new XElement(nameof(Channels), Channels.Where(x => x != null).Select(x => new XElement("Channel", x.Guid))),
                new XElement(nameof(Images), Images.Where(x => x != null).Select(x => new XElement("Image", x.Guid))),
                new XElement(nameof(Format_Properties), FormatPropertiesToXml()));
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null), root);
            using (var writer = new Utf8StringWriter())
            {
                document.Save(writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads the configuration from XML text; the channels and images are looked up in the
        /// project. Elements that the text lacks keep their values.
        /// </summary>
        public void ReadXMLString(string xml, ScopeProject project)
        {
            XElement root = XDocument.Parse(xml).Root;
            if (root == null || root.Name.LocalName != "ExportConfiguration")
            {
                throw new FormatException("The text holds no export configuration.");
            }

            Project = project;
            Silent = ReadValue(root, nameof(Silent), Silent, bool.Parse);
            FilePath = ReadValue(root, nameof(FilePath), FilePath, x => x);
            ScopeName = ReadValue(root, nameof(ScopeName), ScopeName, x => x);
            ExportStartTime = ReadValue(root, nameof(ExportStartTime), ExportStartTime, x => long.Parse(x, CultureInfo.InvariantCulture));
            ExportEndTime = ReadValue(root, nameof(ExportEndTime), ExportEndTime, x => long.Parse(x, CultureInfo.InvariantCulture));
            SamplesPerBlock = ReadValue(root, nameof(SamplesPerBlock), SamplesPerBlock, x => int.Parse(x, CultureInfo.InvariantCulture));
            BlockTimeOut = ReadValue(root, nameof(BlockTimeOut), BlockTimeOut, x => int.Parse(x, CultureInfo.InvariantCulture));
            IncludeAllChannels = ReadValue(root, nameof(IncludeAllChannels), IncludeAllChannels, bool.Parse);
            IncludeAllImages = ReadValue(root, nameof(IncludeAllImages), IncludeAllImages, bool.Parse);

            Channels = (root.Element(nameof(Channels))?.Elements("Channel") ?? Enumerable.Empty<XElement>())
                .Select(x => project?.FindElement(Guid.Parse(x.Value)) as Channel).Where(x => x != null).ToList();
            Images = (root.Element(nameof(Images))?.Elements("Image") ?? Enumerable.Empty<XElement>())
                .Select(x => project?.FindElement(Guid.Parse(x.Value)) as ImageMarker).Where(x => x != null).ToList();

            XElement properties = root.Element(nameof(Format_Properties))?.Elements().FirstOrDefault();
            if (properties != null)
            {
                Type type = typeof(FormatProperties).Assembly.GetType(typeof(FormatProperties).Namespace + "." + properties.Name.LocalName);
                if (type == null || !typeof(FormatProperties).IsAssignableFrom(type))
                {
                    throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' are no export settings.", properties.Name.LocalName));
                }

                using (XmlReader reader = properties.CreateReader())
                {
                    Format_Properties = (FormatProperties)new XmlSerializer(type).Deserialize(reader);
                }
            }
        }

        private XElement FormatPropertiesToXml()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var document = new XDocument();
            using (XmlWriter writer = document.CreateWriter())
            {
                new XmlSerializer(Format_Properties.GetType()).Serialize(writer, Format_Properties, namespaces);
            }
            return document.Root;
        }

        private static T ReadValue<T>(XElement root, string name, T current, Func<string, T> parse)
        {
            XElement element = root.Element(name);
            return element == null ? current : parse(element.Value);
        }

        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
