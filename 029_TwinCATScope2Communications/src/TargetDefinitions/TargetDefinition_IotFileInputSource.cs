namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// An input source for iot file provider.
    /// </summary>
    public class TargetDefinition_IotFileInputSource : TargetDefinition_InputSourceHistorical
    {
        #region Constructors
        /// <summary>
        /// Creates the TargetDefinition_IotFileInputSource.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        public TargetDefinition_IotFileInputSource(System.Xml.Linq.XElement xTargetInfo)
            : base(xTargetInfo)
        {

        }

        /// <summary>
        /// Creates the TargetDefinition_IotFileInputSource
        /// </summary>
        /// <param name="iotInputSource">The xml string of the source.</param>
        public TargetDefinition_IotFileInputSource(string iotInputSource)
            : base(iotInputSource)
        { }

        /// <summary>
        /// Keeps the initial values: FilePath "", Compression "None" and CycleTime 0, because only
        /// the XML path sets 100000.
        /// </summary>
        public TargetDefinition_IotFileInputSource()
            : base()
        {
        }
        #endregion

        #region Xml parser

        /// <summary>
        /// Reads the xml structure.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        protected override void Init(System.Xml.Linq.XElement xTargetInfo)
        {
            // The historical base reads the shared content and the records before the file
            // address.
            base.Init(xTargetInfo);

            try
            {
                System.Xml.Linq.XElement xAnalyticsFileAddress = xTargetInfo.Element("AnalyticsFileAddress");
                //file path
                this.FilePath = xAnalyticsFileAddress.Element("FilePath").Value;
                //cycle time
                System.Xml.Linq.XElement xCycleTimeElement = xAnalyticsFileAddress.Element("CycleTime");
                if (xCycleTimeElement == null)
                {
                    this.CycleTime = 100000;
                }
                else
                {
                    // The value is parsed as a uint although the property is a ulong. Values above
                    // 4294967295 fail here, while the push and database sources accept them.
                    this.CycleTime = uint.Parse(xCycleTimeElement.Value);
                }
                // If this fails, FilePath and CycleTime are already assigned when the
                // FormatException is thrown.
                this.Compression = xAnalyticsFileAddress.Element("Compression").Value;         
            }
            catch
            {
                throw new System.FormatException("The iot file input source is in a wrong format.");
            }
        }

        /// <summary>
        /// The path.
        /// </summary>
        public string FilePath { get; set; } = string.Empty;

        /// <summary>
        /// The cycle time.
        /// </summary>
        public ulong CycleTime { get; set; }

        /// <summary>
        /// The compression.
        /// </summary>
        public string Compression { get; set; } = "None";

        #endregion

        /// <summary>
        /// The symbols of this source carry no address beyond the common symbol content.
        /// </summary>
        public override SymbolInfo CreateSymbolInfo(System.Xml.Linq.XElement symbolElement)
        {
            return new SymbolInfo(symbolElement, this);
        }

        /// <summary>
        /// Creates a clone of the target definition.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new TargetDefinition_IotFileInputSource(this.WriteXElement(TargetDefinitionContentSettings.All));
        }

        /// <summary>
        /// Compares with another target definition.
        /// </summary>
        /// <param name="compSource">The other target definition.</param>
        /// <param name="settings">The comparison settings.</param>
        /// <returns></returns>
        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            TargetDefinition_IotFileInputSource cIotInputSource = compSource as TargetDefinition_IotFileInputSource;
            if (cIotInputSource == null)
            {
                return false;
            }
            if (!base.Compare(compSource, settings))
            {
                return false;
            }
            if (this.CycleTime != cIotInputSource.CycleTime)
            {
                return false;
            }
            // Compression and FilePath are compared case-sensitively, unlike the case-insensitive
            // comparisons of the database source.
            if (string.Compare(this.Compression, cIotInputSource.Compression) != 0)
            {
                return false;
            }
            if (string.Compare(this.FilePath, cIotInputSource.FilePath) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the main xml content to the xml structure.
        /// </summary>
        /// <returns></returns>
        public override System.Xml.Linq.XElement WriteMainContent()
        {
            //create the <AnalyticsFileAddress> section
            System.Xml.Linq.XElement xIotFileAddress = new System.Xml.Linq.XElement("AnalyticsFileAddress");
            //create the path element
            System.Xml.Linq.XElement xPath = new System.Xml.Linq.XElement("FilePath", this.FilePath);
            xIotFileAddress.Add(xPath);
            //create the element for the cycle time
            System.Xml.Linq.XElement xCycleTime = new System.Xml.Linq.XElement("CycleTime", this.CycleTime);
            // CycleTime is always written, so a reload keeps it instead of using 100000.
            xIotFileAddress.Add(xCycleTime);
            //create the element for the compression
            System.Xml.Linq.XElement xCompression = new System.Xml.Linq.XElement("Compression", this.Compression);
            xIotFileAddress.Add(xCompression);
            return xIotFileAddress;
        }
    }
}
