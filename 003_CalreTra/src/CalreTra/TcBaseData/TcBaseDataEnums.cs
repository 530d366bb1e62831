namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    // Simple types of the device description (ESI), network information (ENI) and System
    // Manager item schemas. The member names are the XML values unless an XmlEnum says otherwise.

    /// <summary>State restriction of an object's read access (ESI AccessType/@ReadRestrictions).</summary>
    public enum AccessTypeReadRestrictions
    {
        [XmlEnum("PreOp")] PreOperational,
        [XmlEnum("PreOp_SafeOp")] PreOperational_SafeOperational,
        [XmlEnum("PreOp_OP")] PreOperational_Operational,
        [XmlEnum("SafeOp")] SafeOperational,
        [XmlEnum("SafeOp_Op")] SafeOperational_Operational,
        [XmlEnum("Op")] Operational,
    }

    /// <summary>State restriction of an object's write access (ESI AccessType/@WriteRestrictions).</summary>
    public enum AccessTypeWriteRestrictions
    {
        [XmlEnum("PreOp")] PreOperational,
        [XmlEnum("PreOp_SafeOp")] PreOperational_SafeOperational,
        [XmlEnum("PreOp_OP")] PreOperational_Operational,
        [XmlEnum("SafeOp")] SafeOperational,
        [XmlEnum("SafeOp_Op")] SafeOperational_Operational,
        [XmlEnum("Op")] Operational,
    }

    /// <summary>Object category: mandatory, optional or conditional.</summary>
    public enum FlagsCategory { m, o, c }

    /// <summary>
    /// PDO mapping of an object: T/R can be mapped into Tx/Rx PDOs, the pairs into both; the
    /// lower-case values mark objects that have to be mapped. T comes first: a new Flags holds
    /// it, and the SDO information reader counts on that when it adds R.
    /// </summary>
    public enum FlagsPdoMapping
    {
        [XmlEnum("T")] TxPdo,
        [XmlEnum("R")] RxPdo,
        [XmlEnum("TR")] TxAndRxHasToBeMapped,
        [XmlEnum("RT")] RxAndTxHasToBeMapped,
        [XmlEnum("t")] TxHasToBeMapped,
        [XmlEnum("r")] RxHasToBeMapped,
        [XmlEnum("tr")] OptionalRxOrTx,
        [XmlEnum("rt")] AnyRxAndTx,
    }

    /// <summary>Safety mapping of an object: safe inputs, outputs, both, or safety parameter.</summary>
    public enum FlagsSafetyMapping { si, so, sio, sp }

    /// <summary>The EtherCAT state transitions in which a command is sent.</summary>
    public enum TransitionType { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS }

    /// <summary>Transitions of a CoE init command; <c>Item</c> stands for a value that is no transition and is not written.</summary>
    public enum DeviceTypeMailboxCoEInitCmdTransition { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS, Item }

    /// <summary>Transitions of a SoE init command.</summary>
    public enum DeviceTypeMailboxSoEInitCmdTransition { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS }

    /// <summary>Transitions of an EoE init command.</summary>
    public enum DeviceTypeMailboxEoEInitCmdTransition { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS }

    /// <summary>Transitions of an AoE init command.</summary>
    public enum DeviceTypeMailboxAoEInitCmdTransition { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS }

    /// <summary>Transitions of a CoE init command of a module.</summary>
    public enum ModuleTypeMailboxCoEInitCmdTransition { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS }

    /// <summary>Transitions in which an object may be accessed.</summary>
    public enum ObjectTypeFlagsTransition { IP, PS, PI, SP, SO, SI, OS, OP, OI, IB, BI, II, PP, SS }

    /// <summary>SDO access of a list object: by complete access, or item by item.</summary>
    public enum ObjectTypeFlagsSdoAccess { CompleteAccess, Item }

    /// <summary>How the configured product code, revision or serial number is compared with the device's.</summary>
    public enum DeviceTypeTypeCheckProductCode { NONE, EQ }

    /// <summary>How the configured revision number is compared with the device's.</summary>
    public enum DeviceTypeTypeCheckRevisionNo { NONE, EQ, LW, HW, EQ_LW }

    /// <summary>How the configured serial number is compared with the device's.</summary>
    public enum DeviceTypeTypeCheckSerialNo { NONE, EQ }

    /// <summary>Class of a diagnosis message.</summary>
    public enum DiagnosticsTypeDiagMessageFlagsDiagClass { Information, Warning, Alarm }

    /// <summary>Diag type bits of a CoE diagnosis message (0 information, 1 warning, 2 error).</summary>
    public enum CoEDiagFlagsDiagType : byte { Information = 0, Warning = 1, Alarm = 2 }

    /// <summary>Choice of the address elements of an ENI command.</summary>
    public enum ECatCmdTypeItemsChoiceType { Addr, Ado, Adp }

    /// <summary>When an ENI command is needed: once per cycle or once per frame.</summary>
    public enum ECatCmdTypeRequires { cycle, frame }

    /// <summary>Comparison of an ENI command's validation data.</summary>
    public enum ECatCmdTypeValidateType { EQ, NE, LT, LE, GT, GE }

    /// <summary>Byte swapping of a PDO entry's data; <c>Unknown</c> when not given.</summary>
    public enum EntryTypeDataTypeSwapData { Unknown, Swap_Bytes, Swap_Words, Swap_Bytes_And_Words }

    /// <summary>Choice of the image element of a vendor or module.</summary>
    public enum ImageItemChoiceType { Image16x14, ImageData16x14, ImageFile16x14 }

    /// <summary>Direction of a PDO: received (outputs) or transmitted (inputs) by the slave, or either.</summary>
    public enum PdoTypeEnum { Rx, Tx, UnSpecific }

    /// <summary>Data type of a scaled value.</summary>
    public enum ScalingTypeTargetDataType { INT8, INT16, INT24, INT32, INT40, INT48, INT56, INT64, UINT8, UINT16, UINT24, UINT32, UINT40, UINT48, UINT56, UINT64, REAL32, REAL64 }

    /// <summary>Access of a System Manager item value.</summary>
    public enum accessAttr { read, write, readwrite }

    /// <summary>A method of an item that is started by writing the element.</summary>
    public enum methodTriggerSimpleType { @true }
}
