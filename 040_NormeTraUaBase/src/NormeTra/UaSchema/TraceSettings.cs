using System;
using System.Xml.Serialization;

namespace NormeTra.UaSchema {
/// <summary>
/// The trace settings of an application's configuration file.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class TraceSettings {

    public bool MasterTraceEnabled { get; set; }

    public TraceLevel DefaultTraceLevel { get; set; }

    public string TraceFile { get; set; }

    public uint MaxEntriesPerLog { get; set; }

    public byte MaxLogFileBackups { get; set; }

    public bool FastTrace { get; set; }

    public bool LocalTime { get; set; }

    public string TimestampFormat { get; set; }

    [System.Xml.Serialization.XmlArrayItemAttribute("ModuleTraceSettings")]
    public ModuleTraceSettings[] ModuleSettings { get; set; }
}

/// <summary>
/// Whether a module traces, and at which level.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class ModuleTraceSettings {

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ModuleName { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool TraceEnabled { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public TraceLevel TraceLevel { get; set; }
}

/// <summary>
/// The trace levels as written in a configuration file; each is one above the trace level it
/// stands for (Default is 0).
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public enum TraceLevel {
    Default,
    None,
    Error,
    Warning,
    System,
    Info,
    InterfaceCall,
    Constructor,
    ProgramFlow,
    Data,
}
}
