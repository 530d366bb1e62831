/*
 * Decides which existing autosave files and directories are earlier outputs of this project so the
 * auto-delete helpers can remove them, validates the features a recording needs, and releases
 * project resources. The Collect helpers list candidate paths and turn any IO failure into a
 * warning and an empty array. _CheckAndAddPreviousFiles runs each candidate name through a
 * predicate such as CheckFileNameMask and adds the matches to PreviousFilesArgs.PreviousFiles.
 * ValidateFeatureInter expands StartRecord into the features the current settings use, and Dispose
 * detaches and disposes the helpers before the base class runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.DatabaseTypes;
using TF6420DBSrv.Errors;
using TwinCAT.Ads;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Export.Diadem;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.Utilities;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;


namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// A scope project container.
    /// </summary>
    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
        /// <summary>
        /// A delegate that shows a trigger count dialog while the work is running.
        /// </summary>
        /// <param name="header">The header of the dialog.</param>
        /// <param name="work">The work to run.</param>
        public delegate uint DelRemainingTrigger(string header, TwinCAT.Scope2.Tools.TriggerCountForm.WorkDelegate work);
        /// <summary>
        /// A delegate that shows a progress dialog while the work is running.
        /// </summary>
        /// <param name="header">The header of the dialog.</param>
        /// <param name="work">The work to run.</param>
        public delegate Nullable<bool> DelShowProgress(string header, TwinCAT.Scope2.Tools.ProgressBox.WorkDelegate work);
        /// <summary>
        /// A delegate that gets a file path.
        /// </summary>
        /// <param name="Extension">The extension of the new file path.</param>
        /// <param name="FilePath">The new file path.</param>
        /// <returns>True when the file path shall be used.</returns>
        public delegate bool DelTryGetFilePath(string Extension, ref string FilePath);

        #region private / internal variables
        internal static Version _MinKeepPreviousExportsVersion = new Version("1.0.0.3");
        internal static Version _MinSetNameVersion = new Version("1.0.0.4");
        static private Version _ActualVersion = new Version("1.0.0.4");

        #endregion private / internal variables

        #region properties

        /// <summary>
        /// Returns true when the name equals AutoSaveFileNameMask with {SCOPE} replaced by Name.
        /// Otherwise the first remaining brace group is treated as a DateTime format. For example,
        /// with Name "S1" and mask "{SCOPE}_{HHmmss}", the mask becomes "S1_{HHmmss}", so
        /// "S1_123045" matches and "S1_abc" does not.
        /// </summary>
        private bool CheckFileNameMask(string fileName)
        {
            string fileNameMask = AutoSaveFileNameMask.Replace("{SCOPE}", Name);
            if (fileName == fileNameMask) return true;
            // Image outputs carry a ".Ext.<symbol>" suffix. If that suffix names an image
            // acquisition in the data pool, it is appended to the mask so the prefix and suffix
            // checks below cover image files as well.
            Match replaceImageVariableName = Regex.Match(fileName, @"(?<=.Ext.)(.*)");
            if (replaceImageVariableName.Success && DataPool.Any<Acquisition>(x => DataTypeConverter.IsImage(x.DataType) && _GetAcquisitionSymbolName(x) == replaceImageVariableName.Value)) fileNameMask += ".Ext." + replaceImageVariableName.Value;
            // Only the first brace group is used as the format. A mask with no group left, or an
            // empty group "{}", yields false.
            Match match = Regex.Match(fileNameMask, @"\{([^}]*)\}");
            if (match.Success)
            {
                var variable = match.Value.Replace("{", "").Replace("}", "");
                if (variable.Length > 0)
                {
                    // Takes the literal text before the first "{". Because ".+?" needs at least
                    // one character, a mask that starts with a placeholder fails here and returns
                    // false.
                    Match fileNameBegin = Regex.Match(fileNameMask, ".+?(?={)");
                    if (!fileNameBegin.Success || !fileName.StartsWith(fileNameBegin.Value)) return false;
                    // Takes the literal text after the last "}". This may be empty, and then the
                    // EndsWith check always passes.
                    Match fileNameEnd = Regex.Match(fileNameMask, "[^}]*$");
                    if (!fileNameEnd.Success || !fileName.EndsWith(fileNameEnd.Value)) return false;
                    // Both literals are escaped so characters such as dots in the mask match
                    // literally. The captured middle is the part that should hold the formatted
                    // time.
                    Match replace = Regex.Match(fileName, @"(?<=" + Regex.Escape(fileNameBegin.Value) + ")(.*)" + @"(?=" + Regex.Escape(fileNameEnd.Value) + ")");
                    // The parsed value is discarded. Only whether the text fits the format under
                    // the current culture matters.
                    if (replace.Success && DateTime.TryParseExact(replace.Value, variable, CultureInfo.CurrentCulture, DateTimeStyles.None, out _)) return true;
                }
            }
            return false;
        }


        #endregion properties

        #region functions



        /// <summary>
        /// A missing or inaccessible directory raises a warning and yields an empty array, so
        /// callers just loop over nothing.
        /// </summary>
        internal static string[] CollectSubDirectories(string directory, Action<string, MessageEventArgs.MessageType> raiseMessage)
        {
            string[] possibleDirectories;
            try
            {
                possibleDirectories = Directory.GetDirectories(directory);
            }
            catch
            {
                raiseMessage("Could not collect autosaved directories to auto delete these.", MessageEventArgs.MessageType.Warning);
                return new string[0];
            }
            return possibleDirectories;
        }

        /// <summary>
        /// Only directories whose names contain ".Ext." are returned, which is the image folder
        /// naming that CheckFileNameMask accepts.
        /// </summary>
        internal static string[] CollectSvdxImageDirectories(string directory, Action<string, MessageEventArgs.MessageType> raiseMessage)
        {
            string[] possibleDirectories;
            try
            {
                possibleDirectories = Directory.GetDirectories(directory, "*.Ext.*");
            }
            catch
            {
                raiseMessage("Could not collect old image directory saved next to the svdx to auto delete these.", MessageEventArgs.MessageType.Warning);
                return new string[0];
            }
            return possibleDirectories;
        }

        /// <summary>
        /// searchPattern is passed to Directory.GetFiles, and failures are handled the same way as
        /// in the directory collectors.
        /// </summary>
        internal static string[] CollectSubFiles(string directory, string searchPattern, Action<string, MessageEventArgs.MessageType> raiseMessage)
        {
            string[] possibleFiles;
            try
            {
                possibleFiles = Directory.GetFiles(directory, searchPattern);
            }
            catch
            {
                raiseMessage("Could not collect old files for the auto delete function.", MessageEventArgs.MessageType.Warning);
                return new string[0];
            }
            return possibleFiles;
        }

        /// <summary>
        /// For files the extension is stripped, so the predicate compares against the bare mask.
        /// Directory names are compared whole, which keeps their ".Ext." suffix. An exception on
        /// one path is swallowed so the remaining paths are still checked.
        /// </summary>
        internal static void _CheckAndAddPreviousFiles(PreviousFilesArgs previousFilesArgs, string[] possiblePaths, bool isFile, Func<string, bool> checkFile)
        {
            foreach (var possiblePath in possiblePaths)
            {
                try
                {
                    string possibleEntry = isFile ? Path.GetFileNameWithoutExtension(possiblePath) : Path.GetFileName(possiblePath);
                    if (checkFile(possibleEntry))
                        previousFilesArgs.PreviousFiles.Add(possiblePath);
                }
                catch (Exception)
                {
                    //just catch errors that we can not handle
                }
            }
        }

        #region interface implementation
        #region internal

        /// <summary>
        /// StartRecord validates ControlIntegration plus every feature implied by the current
        /// settings, then returns without calling the base. All other features go straight to the
        /// base implementation.
        /// </summary>
        internal override void ValidateFeatureInter(Features Feature)
        {
            switch (Feature)
            {
                case Features.StartRecord:
                    ValidateFeatureInter(Features.ControlIntegration);
                    if (UseRecordTime > 36000000000) ValidateFeatureInter(Features.LongTermRecord);
                    if (AutoSaveMode == AutoSaveModes.Export) ValidateFeature(Features.ExportOnAutoSave);
                    if (UseAutoSave) ValidateFeatureInter(Features.AutoSave);
                    if (AutoRestartRecord) ValidateFeatureInter(Features.AutoRestartRecord);
                    if (TriggerModule != null)
                    {
                        // Only enabled trigger groups count. Each group can require SubSave,
                        // Reporting and CommentByTrigger independently.
                        foreach (var tg in TriggerModule.GetSubMember<TriggerGroup>(x => x.Enabled == true))
                        {
                            if (tg.TriggerAction == TriggerEventAction.CreateComment || tg.TriggerAction == TriggerEventAction.CommentAndSave) ValidateFeatureInter(Features.SubSave);
                            if (tg.IsReportingTriggerEventAction()) ValidateFeatureInter(Features.Reporting);
                            if (tg.AddComment) ValidateFeatureInter(Features.CommentByTrigger);
                        }
                    }
                    // Each acquisition type needs just one enabled member in the data pool to
                    // require its record feature.
                    if (DataPool.SubMember.Any(x => x is DbAcquisition && ((DbAcquisition)x).Enabled == true)) ValidateFeatureInter(Features.DataBaseRecord);
                    if (DataPool.SubMember.Any(x => x is OpcAcquisition && ((OpcAcquisition)x).Enabled == true)) ValidateFeatureInter(Features.OPCUARecord);
                    if (DataPool.SubMember.Any(x => x is IotFileAcquisition && ((IotFileAcquisition)x).Enabled == true)) ValidateFeatureInter(Features.IotFileRecord);
                    if (DataPool.SubMember.Any(x => x is MqttAcquisition && ((MqttAcquisition)x).Enabled == true)) ValidateFeatureInter(Features.MQTTRecord);
                    // Image recording is detected by data type across all acquisitions, not by
                    // acquisition class.
                    if (DataPool.GetSubMember<Acquisition>().Any(x => DataTypeConverter.IsImage(x.DataType) && x.Enabled == true)) ValidateFeatureInter(Features.ImageRecord);
                    return;

                default: break;
            }
            base.ValidateFeatureInter(Feature);
        }

        /// <summary>
        /// The work runs only on the first call. Disconnect runs on both the finalizer and the
        /// explicit path, while managed members are released only when disposing is true.
        /// base.Dispose is called in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                Disconnect(false);
                if (disposing)
                {
                    if (_autoDelete != null)
                    {
                        // The handler is removed before Dispose so the disposed helper no longer
                        // holds a reference to this project.
                        _autoDelete.AddPreviousFiles -= _autoDelete_AddPreviousFiles;
                        _autoDelete.Dispose();
                    }
                    if (_ImageAutoDelete != null)
                    {
                        _ImageAutoDelete.AddPreviousFiles -= _ImageAutoDelete_AddPreviousFiles;
                        _ImageAutoDelete.Dispose();
                    }

                    // A project without a data pool (such as the user settings' one) has no files open.
                    foreach (var colItem in DataPool?.GetSubMember<IotFileSequence>() ?? Enumerable.Empty<IotFileSequence>())
                    {
                        // Drops the file references held by each IoT file sequence.
                        colItem.ClearFileRefs();
                    }
                    // Each trigger group is passed to RemovedTriggerGroup, the same cleanup used
                    // when a group is removed.
                    foreach (var tg in GetSubMember<TriggerModule, TriggerGroup>())
                    {
                        RemovedTriggerGroup(tg);
                    }
                    if (triggerExportSync != null)
                    {
                        // Cancellation comes first so pending trigger exports can stop before
                        // their sync objects are disposed. Setting the fields to null makes this
                        // block skip on any later pass.
                        triggerExportCancel.Cancel();
                        triggerExportSync.Dispose();
                        triggerExportSync = null;
                        triggerExportCancel.Dispose();
                        triggerExportCancel = null;
                        svdxTriggerExportSync.Dispose();
                        svdxTriggerExportSync = null;
                    }
                    if (ScopeClient != null)
                    {
                        // The client is set to null after disposal, so the null check stops a
                        // second disposal.
                        ScopeClient.Dispose();
                        ScopeClient = null;
                    }
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Runs only if Dispose was never called explicitly. With disposing false, it performs just
        /// the Disconnect and the base cleanup.
        /// </summary>
        ~ScopeProject()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }
        #endregion internal
        #endregion interface implementation
        #endregion functions
    }
}
