using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace TwinCAT.DriveManager2.Automation
{
    /// <summary>
    /// COM contract of a drive manager tree item (drive, coupled module or inverter channel). The
    /// methods return DMErrorCode values as numbers.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D0C4E51-3B7A-4C8E-8F2A-6E1B5D7C3A20")]
    public interface ITcDMTreeItem
    {
        TcDMTreeItemType GetTcDMTreeItemType();
        String GetPathName();
        String GetErrorMessage(long nErr);
        long SetPowerSettings(Double mainsvoltageInV, int mainstype, Object utolerancePostiveInPercent = null, Object utoleranceNegtiveInPercent = null);
        long AdjustStartuplist(string startupXml);
    }

    /// <summary>The item's children (inverter channels and coupled modules) are enumerated.</summary>
    [ComVisible(true)]
    [Guid("9D0C4E51-3B7A-4C8E-8F2A-6E1B5D7C3A21")]
    public interface ITcDMTreeItem2 : ITcDMTreeItem, IEnumerable
    {
    }

    /// <summary>Process data entries and the brake resistor settings of a drive.</summary>
    [ComVisible(true)]
    [Guid("9D0C4E51-3B7A-4C8E-8F2A-6E1B5D7C3A22")]
    public interface ITcDMTreeItem3 : ITcDMTreeItem2
    {
        long AddPdoEntries(string pdoEntriesXml);
        long EnableInternalBrakeResistor(bool enable);
        long SetExternalBrakeResistorInUse(bool enable, int usagemode);
        long LoadAndEnableExternalBrakeResistor(string type, int usagemode);
        long ResetExternalBrakeResistor();
    }
}
