namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// An input source for ads push.
    /// </summary>
    public class TargetDefinition_AdsPushInputSource : TargetDefinition_InputSource
    {
        /// <summary>
        /// Creates the TargetDefinition_AdsPushInputSource.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        public TargetDefinition_AdsPushInputSource(System.Xml.Linq.XElement xTargetInfo)
            : base(xTargetInfo)
        { }

        /// <summary>
        /// Creates the TargetDefinition_AdsPushInputSource
        /// </summary>
        /// <param name="adsPushInputSource">The xml string of the source.</param>
        public TargetDefinition_AdsPushInputSource(string adsPushInputSource)
            : base(adsPushInputSource)
        { }

        /// <summary>
        /// Reads the xml structure.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        protected override void Init(System.Xml.Linq.XElement xTargetInfo)
        {
            // The base content is read outside the try block, so errors from it reach the caller
            // unchanged.
            base.Init(xTargetInfo);
            try
            {
                System.Xml.Linq.XElement xAdsPushAddress = xTargetInfo.Element("AdsPushAddress");
                // SourceId is required. A missing element or a value outside the uint range ends
                // in the FormatException.
                this.SourceId = uint.Parse(xAdsPushAddress.Element("SourceId").Value);
                System.Xml.Linq.XElement cycleTimeElement = xAdsPushAddress.Element("CycleTime");
                // CycleTime is optional. When it is absent the value is 100000, so descriptions
                // without it still load.
                if (cycleTimeElement == null)
                {
                    this.CycleTime = 100000;
                }
                else
                {
                    this.CycleTime = ulong.Parse(cycleTimeElement.Value);
                }
            }
            catch
            {
                // This message is the same as the plain ADS source's, so it does not tell which of
                // the two failed.
                throw new System.FormatException("The ads input source string is in a wrong format.");
            }
        }
        /// <summary>
        /// The source id.
        /// </summary>
        public uint SourceId { get; set; }
        /// <summary>
        /// The cycle time.
        /// </summary>
        public ulong CycleTime { get; set; }

        /// <summary>
        /// The symbols of this source carry no address beyond the common symbol content.
        /// </summary>
        public override SymbolInfo CreateSymbolInfo(System.Xml.Linq.XElement symbolElement)
        {
            return new SymbolInfo(symbolElement, this);
        }

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy is rebuilt from the XML written with all content.
            return new TargetDefinition_AdsPushInputSource(this.WriteXElement(TargetDefinitionContentSettings.All));
        }


        /// <summary>
        /// Compares with another target definition.
        /// </summary>
        /// <param name="compSource">The other target definition to compare.</param>
        /// <param name="settings">The settings which define which content is compared.</param>
        /// <returns></returns>
        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            TargetDefinition_AdsPushInputSource cAdsPushSource = compSource as TargetDefinition_AdsPushInputSource;
            if (cAdsPushSource == null)
            {
                return false;
            }
            if (!base.Compare(compSource, settings))
            {
                return false;
            }
            // Both the id and the cycle time must match, in addition to the base content.
            if (this.SourceId != cAdsPushSource.SourceId)
            {
                return false;
            }
            if (this.CycleTime != cAdsPushSource.CycleTime)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the main content to the xml structure.
        /// </summary>
        /// <returns></returns>
        public override System.Xml.Linq.XElement WriteMainContent()
        {
            System.Xml.Linq.XElement xAdsPushAddress = new System.Xml.Linq.XElement("AdsPushAddress");
            xAdsPushAddress.Add(new System.Xml.Linq.XElement("SourceId", this.SourceId.ToString()));
            // CycleTime is always written, so a reloaded copy keeps the value set here instead of
            // relying on the default.
            xAdsPushAddress.Add(new System.Xml.Linq.XElement("CycleTime", this.CycleTime.ToString()));
            return xAdsPushAddress;
        }
    }
}
