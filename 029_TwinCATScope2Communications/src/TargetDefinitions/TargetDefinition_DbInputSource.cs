namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// An input source for db.
    /// </summary>
    public class TargetDefinition_DbInputSource : TargetDefinition_InputSourceHistorical
    {
        #region Constructors
        /// <summary>
        /// Creates the TargetDefinition_DbInputSource.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        public TargetDefinition_DbInputSource(System.Xml.Linq.XElement xTargetInfo)
            : base(xTargetInfo)
        { }

        /// <summary>
        /// Creates the TargetDefinition_DbInputSource
        /// </summary>
        /// <param name="dbInputSource">The xml string of the source.</param>
        public TargetDefinition_DbInputSource(string dbInputSource)
            : base(dbInputSource)
        { }

        #endregion

        #region general Xml parsing
        /// <summary>
        /// Reads the xml structure.
        /// </summary>
        /// <param name="xTargetInfo"></param>
        protected override void Init(System.Xml.Linq.XElement xTargetInfo)
        {
            // The historical base reads the shared content and the records before the address is
            // read.
            base.Init(xTargetInfo);
            try
            {
                // TcDBAddress itself is required, because a missing one fails on the first Element
                // call. Each child is optional, and an absent child leaves the current value as it
                // is.
                System.Xml.Linq.XElement xDbAddress = xTargetInfo.Element("TcDBAddress");
                {
                    System.Xml.Linq.XElement xamsnetid = xDbAddress.Element("AmsNetId");
                    if (xamsnetid != null)
                    {
                        // Without AmsNetId, ServerNetId stays null after loading.
                        this.ServerNetId = xamsnetid.Value;
                    }
                }
                {
                    System.Xml.Linq.XElement xdbid = xDbAddress.Element("DBId");
                    if (xdbid != null)
                    {
                        // A DBId that is present must be a non-negative integer, or the whole read
                        // fails.
                        this.Id = uint.Parse(xdbid.Value);
                    }
                }
                {
                    System.Xml.Linq.XElement xdbtype = xDbAddress.Element("DBType");
                    if (xdbtype != null)
                    {
                        this.Type = xdbtype.Value;
                    }
                }
                {
                    System.Xml.Linq.XElement xdbtable = xDbAddress.Element("DBTable");
                    if (xdbtable != null)
                    {
                        this.Table = xdbtable.Value;
                    }
                }
                {
                    System.Xml.Linq.XElement xdbSelect = xDbAddress.Element("DBSelect");
                    if (xdbSelect != null)
                    {
                        this.Select = xdbSelect.Value;
                    }
                }
                {
                    System.Xml.Linq.XElement xCycleTime = xDbAddress.Element("CycleTime");
                    if (xCycleTime != null)
                    {
                        this.CycleTime = ulong.Parse(xCycleTime.Value);
                    }
                    else
                    {
                        // This matches the property's initial value of 100000.
                        this.CycleTime = 100000;
                    }
                }
            }
            catch
            {
                throw new System.FormatException("The db input source is in a wrong format.");
            }
        }

        /// <summary>
        /// The database id.
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// The net id of the database server.
        /// </summary>
        public string ServerNetId { get; set; }

        /// <summary>
        /// The database type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The table name.
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// The select statement.
        /// </summary>
        public string Select { get; set; }

        /// <summary>
        /// The column name.
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// The cycle time.
        /// </summary>
        public ulong CycleTime { get; set; } = 100000;

        #endregion

        /// <summary>
        /// Each read builds a new DbTarget from the current values, so changes made to the result
        /// are not copied back here.
        /// </summary>
        internal DbTarget DbTarget
        {
            get
            {
                return new DbTarget()
                {
                    Id = this.Id,
                    ServerNetId = this.ServerNetId,
                    Type = this.Type,
                    Table = this.Table,
                    Select = this.Select,
                    Column = this.Column,
                    CycleTime = this.CycleTime,
                    Records = this.Records
                };
            }
        }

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
            TargetDefinition_DbInputSource clone = new TargetDefinition_DbInputSource(this.WriteXElement(TargetDefinitionContentSettings.All));
            clone.Column = this.Column;
            return clone;
        }

        /// <summary>
        /// Compares with another target definition.
        /// </summary>
        /// <param name="compSource">The other target definition.</param>
        /// <param name="settings">The comparison settings.</param>
        /// <returns></returns>
        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            // A source of any other type never compares equal.
            TargetDefinition_DbInputSource cDbInputSource = compSource as TargetDefinition_DbInputSource;
            if (cDbInputSource == null)
            {
                return false;
            }
            if (!base.Compare(compSource, settings))
            {
                return false;
            }
            // The strings are compared ignoring case. A null value equals only another null, so a
            // null value and "" differ.
            if (string.Compare(this.ServerNetId, cDbInputSource.ServerNetId, true) != 0)
            {
                return false;
            }
            if (string.Compare(this.Type, cDbInputSource.Type, true) != 0)
            {
                return false;
            }
            if (string.Compare(this.Table, cDbInputSource.Table, true) != 0)
            {
                return false;
            }
            if (string.Compare(this.Select, cDbInputSource.Select, true) != 0)
            {
                return false;
            }
            // Column is compared even though Init never reads it, so two loaded definitions differ
            // here only after code has set it.
            if (string.Compare(this.Column, cDbInputSource.Column, true) != 0)
            {
                return false;
            }
            // Id and CycleTime are not compared, so sources that differ only in those count as
            // equal.
            return true;
        }

        /// <summary>
        /// Writes the main xml content to the xml structure.
        /// </summary>
        /// <returns></returns>
        public override System.Xml.Linq.XElement WriteMainContent()
        {
            //create the <TcDBAddress> section
            System.Xml.Linq.XElement xDbAddress = new System.Xml.Linq.XElement("TcDBAddress");
            // create the AmsNetId element
            System.Xml.Linq.XElement xAmsNetId = new System.Xml.Linq.XElement("AmsNetId", this.ServerNetId);
            // A null ServerNetId writes an empty element, which reads back as "". That makes a
            // reloaded copy unequal to a source whose value is still null.
            xDbAddress.Add(xAmsNetId);
            //create the element for the db id
            System.Xml.Linq.XElement xDbId = new System.Xml.Linq.XElement("DBId", this.Id);
            xDbAddress.Add(xDbId);
            {
                System.Xml.Linq.XElement xDbType = new System.Xml.Linq.XElement("DBType", this.Type);
                xDbAddress.Add(xDbType);
            }
            {
                System.Xml.Linq.XElement xDbTable = new System.Xml.Linq.XElement("DBTable", this.Table);
                xDbAddress.Add(xDbTable);
            }
            {
                System.Xml.Linq.XElement xDbSelect = new System.Xml.Linq.XElement("DBSelect", this.Select);
                xDbAddress.Add(xDbSelect);
            }
            //create the element for the cycle time
            System.Xml.Linq.XElement xCycelTime = new System.Xml.Linq.XElement("CycleTime", this.CycleTime.ToString());
            // CycleTime is always written, so a reload never falls back to the default.
            xDbAddress.Add(xCycelTime);
            return xDbAddress;
        }
    }
}
