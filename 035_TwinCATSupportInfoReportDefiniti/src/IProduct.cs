using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Controls;
using TwinCAT.Common;

namespace TwinCAT.SupportInfoReport.Definition
{
    /// <summary>
    /// Callback used to copy files from a remote system identified by its AmsNetID. It takes a list
    /// of paths and returns a list of strings.
    /// </summary>
    public delegate List<string> CopyMDPFile(string AmsNetID, List<string> path);

    /// <summary>
    /// Contract each product's report plug-in implements. The host reads the names, controls and
    /// paragraphs from it and drives Init and the read calls.
    /// </summary>
    public interface IProductReport
    {
        // Gets the Product Name of the Symbolname from the Product-UserControl Name
        string ProductName { get; }

        // Is the Product enabled in the Report
        bool UseProduct { get; set; }

        // Is the Product empty
        bool IsEmpty { get; }

        // Gets the UserControl of the Product
        UserControl ProductControl { get; }

        // Sets a Attechment List (files which are abachted by the Product Report) (Get and Set)
        ObservableCollection<AttachedFile> AttechmentList { get; set; }

        /// <summary>
        /// Gets the AmsNetId of all the affected remote sytsems (e.g. scope reports) to copy the example programs to the remote system list. 
        /// This routine is called after performing the product report (for each PLC event message).
        ///
        /// Attention: The report function should never open a System Manager before the system has been added to the system list. 
        /// So please make sure that the open System Manager routine is only called throug this call back.
        /// This is especail critical if the executable isn² running in a context.
        /// </summary>
        string[] AffectedRemoteSystems { get; }

        // Provides the Product Infos, which are shown in the Report GUI and exported to the XML File
        InfoParagraph[] ProductInfos { get; }

        // calles before GetFunctionInformation and used e.g. for read remote files from rOCs Parameters.
        void Init(params object[] initArgs);

        /// <summary>
        /// calles to get the example sample programs
        /// calles after Init
        /// </summary>
        TCFunctionInfo GetFunctionInformation();

        /// <summary>
        /// e.g. Scope - read remote file in list
        /// up to version 2958.13 called with rOCs
        /// </summary>
        /// <param name="rocList"></param>
        void ReadRemoteFromFile(List<AttachedFile> rocList);

        /// <summary>
        /// sends the remote system reference
        /// </summary>
        /// <param name="logSystem"></param>
        void ReadLogFiles(RemoteSystemItem logSystem);
        /// <summary>
        /// provides the dll list 
        /// </summary>
        List<string> DllContains { get; }

        /// <summary>
        /// Set-only: the host supplies this callback, and the plug-in calls it when it needs files
        /// copied.
        /// </summary>
        CopyMDPFile CopyFileFromMdpCallback {set;}
    }

    /// <summary>
    /// Implemented by command objects. Product must match the ProductName of the report whose
    /// UserControl the commands belong to.
    /// </summary>
    public interface IProductReportCommand
    {
        /// <summary>
        /// Returns the product name. Used to bind the commands to the right UserControl.
        /// </summary>
        string Product { get; }
    }

}
