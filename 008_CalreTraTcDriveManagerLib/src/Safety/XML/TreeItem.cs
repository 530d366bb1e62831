//-----------------------------------------------------------------------------
//
//  TreeItem.cs
//
//  CPIO:
//      <SafetyProjDef><Commands><MultiSetting><ProjectData> ... </ProjectData></MultiSetting></Commands></SafetyProjDef>
//

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerLib.Safety.XML
{
    /// <summary>
    /// Each public field maps to a child element of the same name through XmlSerializer, so these
    /// classes nest in the order of the element path in the header.
    /// </summary>
    public class TreeItem
    {
        public SafetyProjDef SafetyProjDef;
    }

    public class SafetyProjDef
    {
        public Commands Commands;
    }

    public class Commands
    {
        public MultiSetting MultiSetting;
    }


    public class MultiSetting
    {
        /// <summary>
        /// XmlElement makes each ProjectData element a direct child of MultiSetting with no
        /// wrapping list element; the constructor's empty list keeps the field non-null when a
        /// MultiSetting is built in code.
        /// </summary>
        [XmlElement("ProjectData")]
        public List<ProjectData> ProjectData;

        public MultiSetting()
        {
            this.ProjectData = new List<XML.ProjectData>();
        }
    }

    public class ProjectData
    {

        public TargetSystem TargetSystem;

        /// <summary>
        /// Same flat mapping for repeated Application elements, with the same non-null list from
        /// the constructor.
        /// </summary>
        [XmlElement("Application")]
        public List<Application> Application;

        public ProjectData()
        {
            this.Application = new List<Application>();
        }

    }

    public class TargetSystem
    {
        /// <summary>
        /// String fields start as string.Empty rather than null when an object is built in code.
        /// </summary>
        public string SubType = string.Empty;
        public string ObjectId = string.Empty;
        public string SafeAddress = string.Empty;
    }

    public class Application
    {
        /// <summary>
        /// Application and Fb do not create their lists, so Fb and FbParameter are null unless
        /// assigned, unlike the lists in MultiSetting and ProjectData.
        /// </summary>
        [XmlElement("Fb")]
        public List<Fb> Fb;
        public string ApplicationId = string.Empty;
        public string DisplayName = string.Empty;
    }

    public class Fb
    {
        [XmlElement("FbParameter")]
        public List<FbParameter> FbParameter;
        public string FbId = string.Empty;
        public string DisplayName = string.Empty;
    }

    public class FbParameter
    {
        public string PortId = string.Empty;
        public string DisplayName = string.Empty;
        public string Value = string.Empty;
    }
}
