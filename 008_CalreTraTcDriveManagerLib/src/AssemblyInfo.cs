using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Resources;

// Allgemeine Informationen über eine Assembly werden über die folgenden 
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die einer Assembly zugeordnet sind.
[assembly: AssemblyTitle("TcDriveManager2Lib")]
[assembly: AssemblyDescription("TwinCAT DM2")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Privalix Automation GmbH & Co.KG")]
[assembly: AssemblyProduct("TwinCAT3")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: System.CLSCompliant(true)]

[assembly: NeutralResourcesLanguage("en-US", UltimateResourceFallbackLocation.Satellite)]

//lassen Sie die folgenden GUID stehen, wenn Sie die Typbibliothek dieses Projekts COM verfügbar machen
[assembly: Guid("8d516923-ce0a-4b4e-aa7a-7701cf050a4d")]

// Versionsinformationen für eine Assembly bestehen aus den folgenden vier Werten:
//
//      Hauptversion
//      Nebenversion 
//      Buildnummer
//      Revision
//
[assembly: AssemblyFileVersion(TcDriveManagerLib.Version.DM_FILEVERSION)]
[assembly: AssemblyInformationalVersionAttribute(TcDriveManagerLib.Version.DM_PRODUCTVERSION)]
