/*
 * Locates the folders that hold manually entered motor, brake resistance and feedback records
 * under the machine-wide common application data folder. GetManualInputPoolDirInfo returns a
 * refreshed DirectoryInfo for the requested pool and creates the folder if needed. For the motor
 * and brake resistance pools, RedirectManualInputPoolDir first copies files from an older folder
 * beside the executing assembly when the new folder does not exist yet. Failures are swallowed and
 * reported as a null result.
 */
using System.IO;
using System.Reflection;
using System;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    internal class ManualInputPoolPath
    {
        /// <summary>
        /// File extensions for the three record kinds kept in these pools.
        /// </summary>
        internal static readonly string BRFileExtension = ".dmBR";
        internal static readonly string MotorFileExtension = ".dmmotor";
        internal static readonly string FeedbackFileExtension = ".dmfeedback";

        /// <summary>
        /// These are built once when the type is initialised. The Old folders sit under the
        /// executing assembly's directory and serve only as a copy source.
        /// </summary>
        private static DirectoryInfo maualInputMotorPoolDirOld = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Database\Motors\ManulInputPool");
        private static DirectoryInfo maualInputMotorPoolDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Privalix\TE5950-Drive-Manager-2\Database\Motors\ManualInputPool");

        private static DirectoryInfo maualInputBrakeResistorPoolDirOld = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Database\BrakeResistance\ManulInputPool");
        private static DirectoryInfo maualInputBrakeResistorPoolDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Privalix\TE5950-Drive-Manager-2\Database\BrakeResistance\ManualInputPool");

        private static DirectoryInfo maualInputFeedbackPoolDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Privalix\TE5950-Drive-Manager-2\Database\Feedback\ManualInputPool");

        public enum ManualInputPoolType
        {
            Motor = 0,
            BrakeResistance,
            Feedback
        }

        /// <summary>
        /// Returns null for any enum value other than the three handled ones, and whenever
        /// creating, copying or refreshing throws, so callers must handle null.
        /// </summary>
        internal static DirectoryInfo GetManualInputPoolDirInfo(ManualInputPoolType manualInputPoolType)
        {
            try
            {
                if (manualInputPoolType == ManualInputPoolType.Motor)
                {
                    RedirectManualInputPoolDir(maualInputMotorPoolDirOld, maualInputMotorPoolDir);
                    // Refresh drops the cached state of the shared static DirectoryInfo, so Exists
                    // on the returned object reflects a folder that was just created.
                    maualInputMotorPoolDir.Refresh();
                    return maualInputMotorPoolDir;
                }
                else if (manualInputPoolType == ManualInputPoolType.BrakeResistance)
                {
                    RedirectManualInputPoolDir(maualInputBrakeResistorPoolDirOld, maualInputBrakeResistorPoolDir);
                    maualInputBrakeResistorPoolDir.Refresh();
                    return maualInputBrakeResistorPoolDir;
                }
                else if (manualInputPoolType == ManualInputPoolType.Feedback)
                {
                    // The feedback pool has no older location, so it is only created when missing.
                    if (!maualInputFeedbackPoolDir.Exists)
                    {
                        maualInputFeedbackPoolDir.Create();
                    }

                    maualInputFeedbackPoolDir.Refresh();
                    return maualInputFeedbackPoolDir;
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Migration runs only while the target folder is missing: the target is created and the
        /// source's top-level files (not subfolders) are copied in. Once the target exists no copy
        /// is tried again, even if an exception stopped an earlier copy partway.
        /// </summary>
        private static void RedirectManualInputPoolDir(DirectoryInfo dirInfoSrc, DirectoryInfo dirInfoTgt)
        {
            try
            {
                if (!dirInfoTgt.Exists)
                {
                    dirInfoTgt.Create();

                    if (dirInfoSrc.Exists)
                    {
                        foreach (FileInfo fi in dirInfoSrc.GetFiles())
                        {
                            string tgtFile = Path.Combine(dirInfoTgt.FullName, fi.Name);
                            // CopyTo without overwrite cannot collide here, because the target
                            // folder was created empty just above.
                            fi.CopyTo(tgtFile);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
