// Stand-in for the interfaces of the XAE automation interface (TCatSysManagerLib): the system
// manager (ITcSysManager*) and its tree items (ITcSmTreeItem*), with the members their callers use
// and those that the project's own tree-item adapter implements.
using System;
using System.Collections;

namespace TCatSysManagerLib
{
    public interface ITcSmTreeItem : IEnumerable
    {
        string Name { get; set; }

        /// <summary>The names from the root item down, joined by '^', e.g. "TIID^Device 1^Box 1".</summary>
        string PathName { get; }

        string Comment { get; set; }

        DISABLED_STATE Disabled { get; set; }

        int ItemType { get; }

        int ItemSubType { get; set; }

        string ItemSubTypeName { get; }

        int ChildCount { get; }

        ITcSmTreeItem Parent { get; }

        ITcSmTreeItem get_Child(int n);

        ITcSmTreeItem CreateChild(string bstrName, int nSubType = 0, string bstrBefore = "", object vInfo = null);

        void DeleteChild(string bstrName);

        ITcSmTreeItem ImportChild(string bstrFile, string bstrBefore = "", bool bReconnect = true, string bstrName = "");

        void ExportChild(string bstrName, string bstrFile);

        ITcSmTreeItem LookupChild(string bstrName);

        /// <summary>The item's XML: a TreeItem element with its name, path, types and data.</summary>
        string ProduceXml(bool bRecursive = false);

        /// <summary>Merges the data of a TreeItem element into the item.</summary>
        void ConsumeXml(string bstrXml);
    }

    public interface _ITcSmTreeItem
    {
    }

    public interface ITcSmTreeItem2 : ITcSmTreeItem
    {
    }

    public interface ITcSmTreeItem3 : ITcSmTreeItem2
    {
    }

    public interface ITcSmTreeItem4 : ITcSmTreeItem3
    {
        object Project { get; }
    }

    public interface ITcSmTreeItem5 : ITcSmTreeItem4
    {
        new object Project { get; }

        uint TreeItemId { get; }
    }

    public interface ITcSmTreeItem6 : ITcSmTreeItem5
    {
        new object Project { get; }
    }

    public interface ITcSmTreeItem7 : ITcSmTreeItem6
    {
        new object Project { get; }
    }

    public interface ITcSmTreeItem8 : ITcSmTreeItem7
    {
        new object Project { get; }
    }

    public interface ITcSmTreeItem9 : ITcSmTreeItem8
    {
    }

    public interface ITcTreeItemCollection : IEnumerable
    {
    }

    public interface ITcArchiveImportExport
    {
    }

    public interface ITcDocExport
    {
    }

    public interface ITcDocTopic
    {
    }

    public interface ITcDocTopicCollection
    {
    }

    public interface ITcProjectNodeAO
    {
    }

    public interface ITcNestedProjectAO
    {
    }

    public interface ITcSysManager
    {
        void NewConfiguration();

        void OpenConfiguration(string bstrFile);

        void SaveConfiguration(string bstrFile);

        void ActivateConfiguration();

        void StartRestartTwinCAT();

        bool IsTwinCATStarted();

        string GetTargetNetId();

        /// <summary>The item at a path such as "TIID^Device 1"; throws COMException when there is none.</summary>
        ITcSmTreeItem LookupTreeItem(string bstrItem);

        void LinkVariables(string bstrV1, string bstrV2, int offs1 = 0, int offs2 = 0, int size = 0);

        void UnlinkVariables(string bstrV1, string bstrV2 = "");

        string ProduceMappingInfo();

        void ClearMappingInfo();
    }

    public interface ITcSysManager2 : ITcSysManager
    {
    }

    public interface ITcSysManager3 : ITcSysManager2
    {
    }

    public interface ITcSysManager4 : ITcSysManager3
    {
        ITcSmTreeItem LookupTreeItemById(int itemType, int itemId);
    }

    public interface ITcSysManager5 : ITcSysManager4
    {
    }

    public interface ITcSysManager12 : ITcSysManager5
    {
    }

    public interface ITcSysManager14 : ITcSysManager12
    {
        string ProjectVariantConfig { get; set; }

        string CurrentProjectVariant { get; set; }
    }

    public interface ITcRemoteManager
    {
        /// <summary>The TwinCAT build that the project is set to.</summary>
        string Version { get; set; }
    }

    public interface ITcSysManagerFileFolder
    {
        string GetSpecialFolderOrFilePath(uint idFileFolder, object vInfo = null);
    }

    public interface TcSmCommands
    {
    }

    public interface ITcTypeInstance
    {
    }

    public interface ITcTypeInstance2 : ITcTypeInstance
    {
    }

    public interface ITcTypeSystem : IEnumerable
    {
        int TypeCount { get; }

        ITcTypeInstance get_Type(int n);

        ITcTypeInstance LookupType(Guid guid);

        ITcTypeInstance CreateType(string xml);

        void DeleteType(Guid guid);

        int ImportDataTypesFromTmcFile(string filePath, out string pErrorMessage);
    }

    public interface ITcTypeSystem2 : ITcTypeSystem
    {
        bool CreateAlignedDataType(string xml, int alignmentSizeInBytes, out ITcTypeInstance2 pipType, out string pErrorMessage);

        ITcTypeInstance2 CreateTemporaryDataType(string xml);
    }
}
