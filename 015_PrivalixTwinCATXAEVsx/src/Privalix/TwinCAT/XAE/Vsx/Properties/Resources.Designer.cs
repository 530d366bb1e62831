namespace Privalix.TwinCAT.XAE.Vsx.Properties {
  using System.Globalization;
  using System.Resources;

  [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCode]
  internal class Resources {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources() {
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager {
      get {
        if(resourceMan == null) {
          resourceMan = new ResourceManager("Privalix.TwinCAT.XAE.Vsx.Properties.Resources", typeof(Resources).Assembly);
        }
        return resourceMan;
      }
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }

    internal static string AUTOMATION_ErrosAppearedWithin_TypeName_Method {
      get {
        return ResourceManager.GetString("AUTOMATION_ErrosAppearedWithin_TypeName_Method", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_AutomationCallFailed {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_AutomationCallFailed", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_AutomationCallFailed_Type_MethodName {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_AutomationCallFailed_Type_MethodName", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_AutomationCallFailed_Type_MethodName_InnerMsg {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_AutomationCallFailed_Type_MethodName_InnerMsg", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotConsumeTheSpecifiedXml_PathName {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotConsumeTheSpecifiedXml_PathName", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotCreateChild_Name_ParentPath {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotCreateChild_Name_ParentPath", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotCreateChild_SubType_Type_ParentPath {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotCreateChild_SubType_Type_ParentPath", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotCreateChild_Type_Parent_ParentPath {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotCreateChild_Type_Parent_ParentPath", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotCreateChild_vInfo_Type_Parent_vInfo {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotCreateChild_vInfo_Type_Parent_vInfo", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotExportChild_FilenameNotAZip_Filename {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotExportChild_FilenameNotAZip_Filename", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotExportChild_NoSelectedOrNoChild {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotExportChild_NoSelectedOrNoChild", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CannotExportZipArchive_SelectionNotFound_Path {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CannotExportZipArchive_SelectionNotFound_Path", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_ChildNotFound_Name {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_ChildNotFound_Name", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_Cmd {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_Cmd", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_CommandNotAvailable_Cmd {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_CommandNotAvailable_Cmd", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_DirectoryDoesNotExist_CannotExport_Folder {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_DirectoryDoesNotExist_CannotExport_Folder", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_FileNameNotSpecified {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_FileNameNotSpecified", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_FoundNodeIsNo_Name_TypeName {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_FoundNodeIsNo_Name_TypeName", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_PlcAutomationFailedRequestedFeatureUnsupported {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_PlcAutomationFailedRequestedFeatureUnsupported", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_UNboundTreeItem_TreeItem {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_UNboundTreeItem_TreeItem", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_XmlAutomationExceptionInPath_xPath_innerEx {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_XmlAutomationExceptionInPath_xPath_innerEx", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_XmlCommandCannotBeTriggered_Cmd1_Cmd2 {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_XmlCommandCannotBeTriggered_Cmd1_Cmd2", resourceCulture);
      }
    }

    internal static string ERROR_AUTOMATION_XmlCommandNotAvailable_Cmd {
      get {
        return ResourceManager.GetString("ERROR_AUTOMATION_XmlCommandNotAvailable_Cmd", resourceCulture);
      }
    }
  }
}
