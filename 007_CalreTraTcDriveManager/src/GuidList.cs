/*
 * Collects the GUIDs for the package, its command set, tool window persistence, the editor
 * factory, the project factory, document data and the output pane, plus two GUIDs built directly
 * from literals. The string constants can be used as attribute arguments, as in the Guid attribute
 * on EditorFactory, because attribute arguments must be compile-time constants. The matching
 * static readonly Guid fields are parsed from those same strings.
 */
using System;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// This class holds all the GUIDs that are exposed by this template
    /// </summary>
    static class GuidList
    {
        /// <summary>
        /// These two have no string constant, so they cannot appear in attribute arguments.
        /// </summary>
        public static readonly Guid GuidTcXaeCmdSet = new Guid("{40EE08E0-8FB4-46E9-BAAB-100E60019B7B}");
        public static readonly Guid GuidTcXAEBaseToolWindow = new Guid("{94c070b9-db0b-4415-9311-bac4eef266f5}");
        //
        public const string guidTcDriveManagerPkgString = "76e3d29c-45bf-4fa3-a495-7172ce93be79";
        public const string guidTcDriveManagerCmdSetString = "23ccca6f-6db7-47e8-b714-3eb5cb1eafd2";
        public const string guidToolWindowPersistanceString = "ed48084d-ba72-46bd-903d-eccda0f8b3f4";
        public const string guidTcDriveManagerEditorFactoryString = "405d096b-2b1c-4128-bcc4-9c0dd01098cb";
        public const string guidTcDriveManagerProjectFactoryString = "23D6B0B7-CBAA-4070-A2AF-F2FCE2506A3D";
        public const string guidTcDriveDriveDocumentDataString = "B5DE4C14-9E6B-4BE2-A435-DC557F097E08";
        public const string guidTcDriveManagerOutputPaneString = "C4E7FD27-D2D8-4468-A0D6-1A6A6F45FA2C";
        //
        public static readonly Guid guidTcDriveManagerCmdSet = new Guid(guidTcDriveManagerCmdSetString);
        /// <summary>
        /// Parsed from the constant above, so the attribute form and the runtime form of the GUID
        /// always match.
        /// </summary>
        public static readonly Guid guidTcDriveManagerEditorFactory = new Guid(guidTcDriveManagerEditorFactoryString);
        public static readonly Guid guidTcDriveManagerProjectFactory = new Guid(guidTcDriveManagerProjectFactoryString);
        public static readonly Guid guidTcDriveManagerOutputPane = new Guid(guidTcDriveManagerOutputPaneString);
    };
}
