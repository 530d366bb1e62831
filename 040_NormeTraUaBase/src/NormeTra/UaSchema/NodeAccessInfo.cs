using System;
using System.Xml.Serialization;

namespace NormeTra.UaSchema {
/// <summary>
/// The access rights of a node as written in a node management file: the permissions of groups,
/// of users and of everyone else, and the security the node needs.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class NodeAccessInfo {

    [System.Xml.Serialization.XmlElementAttribute("Group")]
    public AssignedPermissions[] Group { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("User")]
    public AssignedPermissions[] User { get; set; }

    public AssignedPermissions Other { get; set; }

    public bool SigningRequired { get; set; }

    public bool EncryptionRequired { get; set; }
}

/// <summary>
/// The permissions ("R;W;B" ...) given to the group or user with the ID.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
public class AssignedPermissions {

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ID { get; set; }

    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}
}
