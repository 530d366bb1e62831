namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// An input source for ads.
    /// </summary>
    public class TargetDefinition_AdsInputSource : TargetDefinition_InputSource
    {
        /// <summary>
        /// Creates the TargetDefinition_AdsInputSource.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        public TargetDefinition_AdsInputSource(System.Xml.Linq.XElement xTargetInfo)
            : base(xTargetInfo)
        { }

        /// <summary>
        /// Creates the TargetDefinition_AdsInputSource
        /// </summary>
        /// <param name="adsInputSource">The xml string of the source.</param>
        public TargetDefinition_AdsInputSource(string adsInputSource)
            : base(adsInputSource)
        { }

        /// <summary>
        /// Reads the xml structure.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        protected override void Init(System.Xml.Linq.XElement xTargetInfo)
        {
            // The base content is read outside the try block, so an error there reaches the caller
            // unchanged instead of as the FormatException below.
            base.Init(xTargetInfo);
            try
            {
                // The AmsAddress, AmsNetId and Port elements are all required. A missing one fails
                // on a null reference and a non-numeric port fails to parse, and the catch reports
                // both the same way.
                System.Xml.Linq.XElement xAmsAddress = xTargetInfo.Element("AmsAddress");
                string netid = xAmsAddress.Element("AmsNetId").Value;
                int port = int.Parse(xAmsAddress.Element("Port").Value);
                this.AmsAddress = new TwinCAT.Ads.AmsAddress(netid, port);
            }
            catch
            {
                // The original exception is dropped, so the message does not say which element was
                // wrong.
                throw new System.FormatException("The ads input source string is in a wrong format.");
            }
        }
        /// <summary>
        /// The ams address.
        /// </summary>
        public TwinCAT.Ads.AmsAddress AmsAddress { get; set; }

        /// <summary>
        /// Creates a SymbolInfo with the column input source target.
        /// </summary>
        /// <param name="symbolElement"></param>
        /// <returns></returns>
        public override SymbolInfo CreateSymbolInfo(System.Xml.Linq.XElement symbolElement)
        {
            // Each symbol keeps a link back to this source.
            return new AdsSymbolInfo(symbolElement, this);
        }

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy is rebuilt from the XML written with all content, so state that
            // WriteXElement does not write is not carried over.
            return new TargetDefinition_AdsInputSource(this.WriteXElement(TargetDefinitionContentSettings.All));
        }


        /// <summary>
        /// Compares with another target definition.
        /// </summary>
        /// <param name="compSource">The other target definition to compare.</param>
        /// <param name="settings">The settings which define which content is compared.</param>
        /// <returns></returns>
        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            // A source of any other type never compares equal, even when the shared content
            // matches.
            TargetDefinition_AdsInputSource cAdsSource = compSource as TargetDefinition_AdsInputSource;
            if (cAdsSource == null)
            {
                return false;
            }
            if (!base.Compare(compSource, settings))
            {
                return false;
            }
            if (!this.AmsAddress.Equals(cAdsSource.AmsAddress))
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
            // Uses the element names that Init reads, so the output loads again here and through
            // TargetDefinition_Finder, which picks this class by the AmsAddress element.
            System.Xml.Linq.XElement xAmsAddress = new System.Xml.Linq.XElement("AmsAddress");
            xAmsAddress.Add(new System.Xml.Linq.XElement("AmsNetId", this.AmsAddress.NetId.ToString()));
            xAmsAddress.Add(new System.Xml.Linq.XElement("Port", this.AmsAddress.Port.ToString()));
            return xAmsAddress;
        }
    }

    /// <summary>
    /// Represents the ads info for a symbol.
    /// </summary>
    public class AdsSymbolInfo : SymbolInfo
    {
        /// <summary>
        /// Creates the ads symbol info instance.
        /// </summary>
        /// <param name="element">The xml structure to parse.</param>
        /// <param name="target">The link to source.</param>
        public AdsSymbolInfo(System.Xml.Linq.XElement element, TargetDefinition_AdsInputSource target)
            : base(element, target)
        {
            // A missing or non-numeric value becomes 0 instead of failing.
            this.IndexOffset = ParseUint(element.Element("IndexOffset"));
            this.IndexGroup = ParseUint(element.Element("IndexGroup"));
        }

        /// <summary>
        /// The index offset.
        /// </summary>
        public uint IndexOffset { get; }

        /// <summary>
        /// The index group.
        /// </summary>
        public uint IndexGroup { get; }
    }
}
