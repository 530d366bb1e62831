namespace CalreTra.TcDriveManagerLib
{
    using CalreTra.TcDriveBase;
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Convenience methods to support the DriveTree
    /// These methods e.g. allow to select a motor or to store the tree to a file
    /// </summary>
    public partial class DriveLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Returns the axis state text associated with the drive code data
        /// </summary>
        /// <param name="drvTree">The drive tree element to resolve the product type</param>
        /// <param name="drvData">The drive data to be resolved</param>
        /// <returns>The axis state text as string.</returns>
        public string GetAxisStateText(IDriveTree drvTree, TcDMDrive drvData)
        {
            string axisStateText;
            int axisState = 0;

            try
            {
                // Only inverter channels have an axis state. Any other tree element gives an empty
                // string.
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvCh = (DMInverterChannelType)drvTree;
                    // Channel ids other than 0 and 1 keep state 0.
                    if (drvCh.ChnId == 0)
                    {
                        axisState = drvData.Status.AxisStateChnA;
                    }
                    else if (drvCh.ChnId == 1)
                    {
                        axisState = drvData.Status.AxisStateChnB;
                    }

                    // The AX5xxx pattern is applied to the order code here. Enum.GetName returns
                    // null when the state has no named value, so the caller can get null rather
                    // than an empty string.
                    if (Regex.IsMatch(drvData.OrderCode, AX5xxx))
                    {
                        axisStateText = Enum.GetName(typeof(SoEAxisState), axisState);
                    }
                    else
                    {
                        axisStateText = Enum.GetName(typeof(CoeAxisState), axisState);
                    }

                    return axisStateText;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Selects the given feedback for the specified drive tree.
        /// The feedback element must be supported by the drive type.
        /// Thus a call to <see cref="IsFeedbackSupported"/> must return true.
        /// </summary>
        /// <param name="tcLogic">The global twincat logic</param>
        /// <param name="drvChannel">The drive channel to select the feedback for</param>
        /// <param name="nBlock">The block number of the specified drive tree</param>
        /// <param name="feedbackUse">The feedback use of the given drive tree</param>
        /// <param name="dmFeedback">The feedback database type to be set</param>
        /// <returns>The TwinCAT ADS error code as a return value</returns>
        public long SelectFeedback(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, FeedbackTypeFeedbackUse feedbackUse, DMFeedbackType dmFeedback)
        {
            long adsErr = 1;
            string bstrSrc;

            try
            {
                if (drvChannel != null && dmFeedback != null && dmFeedback.DatabaseType != null)
                {
                    // Clears any feedback of the same use first, so that the lookup below normally
                    // finds none. If it is still found, that old element was not removed and 768
                    // is returned.
                    _ = ResetFeedbeck(tcLogic, drvChannel, nBlock, feedbackUse, false, false);

                    TcDMDrive drvData = drvChannel.GetRootDMDrive();

                    bstrSrc = GetReportSrc(drvChannel);

                    // ensure correct initialization of all required blocks
                    EnsureInitBlocks(drvChannel, drvData);

                    // A block index out of range throws here and is reported by the catch below;
                    // the return value then stays 1.
                    DMInverterChannelTypeBlock drvBlock = drvChannel.Block[nBlock];
                    if (drvBlock != null)
                    {
                        // get the connected feedback element
                        DMFeedbackType drvFdbk = drvBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                        // A new element is added only when the slot for this use is empty. That
                        // keeps at most one feedback per use in a block.
                        if (drvFdbk == null)
                        {
                            // set the complete feedback element
                            drvBlock.Feedback.Add(dmFeedback);

                            if (drvChannel.TcLink != null)
                            {
                                if (!string.IsNullOrEmpty(drvChannel.TcLink.IoItemPathName))
                                {
                                    if (tcLogic != null)
                                    {
                                        // transfer the selection to the drive interface
                                        adsErr = tcLogic.SetChannelFeedback(drvChannel as IDriveTree, nBlock, feedbackUse);
                                        // The project is saved and the drive re-initialised only
                                        // on ADS success. On failure the element stays in the tree
                                        // even though the hardware did not take it.
                                        if (adsErr == 0)
                                        {
                                            // store to xti file
                                            _ = SaveAndStore(drvData, null, true, false);
                                            tcLogic.InitReset(drvChannel);
                                            WriteReport($"Succeeded to set feedback '{dmFeedback.DatabaseType.OrderCode}' in drive", ReportType.Information, bstrSrc);
                                        }
                                        else
                                        {
                                            WriteReport($"Failed to set feedback '{dmFeedback.DatabaseType.OrderCode}' in drive", ReportType.Error, bstrSrc);
                                        }
                                    }
                                }
                            }
                            // Raised even when nothing was sent to the drive, for example offline
                            // with no TcLink or no IoItemPathName. adsErr then stays 1, although
                            // the tree was changed.
                            NotifyDataContentChanged(drvChannel);
                        }
                        else
                        {
                            adsErr = 768;
                            if (drvFdbk.DatabaseType != null && !string.IsNullOrEmpty(drvFdbk.DatabaseType.OrderCode))
                            {
                                WriteReport($"Feedback '{drvFdbk.DatabaseType.OrderCode}' could not reset.", ReportType.Error, bstrSrc);
                            }
                            else
                            {
                                WriteReport($"{drvFdbk.FeedbackUse} could not reset.", ReportType.Error, bstrSrc);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e, GetReportSrc(drvChannel));
            }

            return adsErr;
        }

        /// <summary>
        /// Sets the given connected feedback for the specified drive tree.
        /// The connected feedback element must be supported by the drive type.
        /// Thus a call to <see cref="IsFeedbackSupported"/> must return true.
        /// </summary>
        /// <param name="tcLogic">The global twincat logic</param>
        /// <param name="drvChannel">The drive channel to select the feedback for</param>
        /// <param name="nBlock">The block number of the specified drive tree</param>
        /// <param name="connectedFeedback">The feedback database type to be set</param>
        /// <returns>True, if the setting of the feedback was successful, otherwise false.</returns>
        public bool SetConnectedFeedback(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, ConnectedFeedback connectedFeedback)
        {
            bool bSuccessful = false;
            long adsErr = 0;
            string bstrSrc;

            try
            {
                if (drvChannel != null && connectedFeedback != null && connectedFeedback.DMFeedbackType != null)
                {
                    FeedbackTypeFeedbackUse feedbackUse = connectedFeedback.DMFeedbackType.FeedbackUse;
                    DMFeedbackType dmFeedback = connectedFeedback.DMFeedbackType;

                    // Same pre-reset as in SelectFeedback. Here a leftover element throws, so the
                    // caller only sees false and a report from the catch.
                    _ = ResetFeedbeck(tcLogic, drvChannel, nBlock, feedbackUse, false, false);

                    TcDMDrive drvData = drvChannel.GetRootDMDrive();

                    bstrSrc = GetReportSrc(drvChannel);

                    // ensure correct initialization of all required blocks
                    EnsureInitBlocks(drvChannel, drvData);

                    DMInverterChannelTypeBlock drvBlock = drvChannel.Block[nBlock];
                    if (drvBlock != null)
                    {
                        // get the connected feedback element
                        DMFeedbackType drvFdbk = drvBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                        if (drvFdbk == null)
                        {
                            // set the complete feedback element
                            drvBlock.Feedback.Add(dmFeedback);

                            if (drvChannel.TcLink != null)
                            {
                                if (!string.IsNullOrEmpty(drvChannel.TcLink.IoItemPathName))
                                {
                                    if (tcLogic != null)
                                    {
                                        // transfer the selection to the drive interface
                                        adsErr = tcLogic.SetChannelFeedback(drvChannel as IDriveTree, nBlock, connectedFeedback);
                                        if (adsErr == 0)
                                        {
                                            // store to xti file
                                            _ = SaveAndStore(drvData, null, true, false);
                                            tcLogic.InitReset(drvChannel);
                                            bSuccessful = true;
                                            WriteReport($"Succeeded to set feedback '{dmFeedback.DatabaseType.OrderCode}' in drive", ReportType.Information, bstrSrc);
                                        }
                                        else
                                        {
                                            WriteReport($"Failed to set feedback '{dmFeedback.DatabaseType.OrderCode}' in drive: {GetErrorMessage(adsErr)}", ReportType.Error, bstrSrc);
                                        }
                                    }
                                }
                            }
                            // When offline the tree is updated but false is returned, because true
                            // needs a confirmed ADS write.
                            NotifyDataContentChanged(drvChannel);
                        }
                        else
                        {
                            string bstrMessage;
                            if (drvFdbk.DatabaseType != null && !string.IsNullOrEmpty(drvFdbk.DatabaseType.OrderCode))
                            {
                                bstrMessage = $"Feedback '{drvFdbk.DatabaseType.OrderCode}' could not reset.";
                                throw new InvalidOperationException(bstrMessage);
                            }
                            else
                            {
                                bstrMessage = $"{drvFdbk.FeedbackUse} could not reset.";
                                throw new InvalidOperationException(bstrMessage);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e, GetReportSrc(drvChannel));
            }

            return bSuccessful;
        }

        /// <summary>
        /// Resets the the feedback for the specified drive tree.
        /// </summary>
        /// <param name="tcLogic">The global twincat logic</param>
        /// <param name="drvChannel">The drive channel to select the feedback for</param>
        /// <param name="nBlock">The block number of the specified drive tree</param>
        /// <param name="feedbackUse">The feedback use of the given drive tree</param>
        /// <param name="raiseNotification">Specifies if the added notification should be raised or not</param>
        /// <param name="shouldResetSlot">Specifies if the feedback slot should be reset as well</param>
        /// <returns>The TwinCAT ADS error code as a return value</returns>
        public long ResetFeedbeck(TwinCATLogic tcLogic, DMInverterChannelType drvChannel, int nBlock, FeedbackTypeFeedbackUse feedbackUse, bool raiseNotification, bool shouldResetSlot)
        {
            long adsErr = 1;

            // A block index beyond the list returns 1 without touching anything. A negative index
            // is not guarded and throws.
            if (drvChannel != null && drvChannel.Block.Count > nBlock)
            {
                DMInverterChannelTypeBlock drvBlock = drvChannel.Block[nBlock];
                if (drvBlock != null && drvBlock.Feedback != null)
                {
                    // get the connected feedback element
                    DMFeedbackType drvFdbk = drvBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                    if (drvFdbk != null)
                    {
                        if(tcLogic != null)
                        {
                            // transfer the selection to the drive interface
                            adsErr = tcLogic.ResetChannelFeedback(drvChannel, nBlock, feedbackUse, shouldResetSlot);
                            tcLogic.InitReset(drvChannel);
                        }
                        // The local entry is removed whatever the ADS result was, so the tree can
                        // lose the feedback even if the hardware reset failed.
                        _ = drvBlock.Feedback.Remove(drvFdbk);
                        if (raiseNotification)
                        {
                            NotifyDataContentChanged(drvChannel);
                        }
                    }
                    else
                    {
                        adsErr = 771;
                    }
                }
                else
                {
                    adsErr = 771;
                }

                TcDMDrive drvData = drvChannel.GetRootDMDrive();
                // Runs even when the block or feedback was missing, so adsErr can still change
                // after 771 was set.
                if (!string.IsNullOrEmpty(drvData.ProductRevision))
                {
                    // the call has to be done for these two types of drives. Modulo reset is required. 
                    // In case when communication profile is selected, Resetting the feedback in hardware 
                    // is not enough. Performing an InitReset after SetChannelFeedback call, will set the 
                    // required parameter as specifed in the DriveTree into hardware.
                    if ((Regex.IsMatch(drvData.ProductRevision, ELJP74xx) || Regex.IsMatch(drvData.ProductRevision, EL7062)) && feedbackUse == FeedbackTypeFeedbackUse.Commutation)
                    {
                        if (tcLogic != null)
                        {
                            // transfer the selection to the drive interface
                            adsErr = tcLogic.ResetChannelFeedback(drvChannel, nBlock, feedbackUse, shouldResetSlot);
                            tcLogic.InitReset(drvChannel, false);
                            if (raiseNotification)
                            {
                                NotifyDataContentChanged(drvChannel);
                            }
                        }
                    }
                }
            }

            return adsErr;
        }

        /// <summary>
        /// Selects the given external brake resistor for the specified drive tree.
        /// The external brake resistor element must be supported by the drive tree type.
        /// Thus a call to <see cref="IsExternalBrakeResistorSupported"/> must return true.
        /// </summary>
        /// <param name="tcLogic">The global twincat logic</param>
        /// <param name="drvTree">The drive tree to select the external brake resistor for</param>
        /// <param name="selExtBrakeResistor">The external brake resistor selection element</param>
        /// <returns>The TwinCAT ADS error code as a return value</returns>
        public long SelectExternalBrakeResistor(TwinCATLogic tcLogic, IDriveTree drvTree, ExternalBrakeResistorType selExtBrakeResistor)
        {
            long adsErr = 1;
            string bstrSrc;

            try
            {
                if (drvTree != null)
                {
                    // The old resistor is always removed first. For a non-chopper drive that reset
                    // returns 1874, and this method returns the same code without changing
                    // anything.
                    adsErr = ResetExternalBrakeResistor(tcLogic, drvTree, false);

                    TcDMDrive drvData = drvTree.GetRootDMDrive();
                    if (drvData.IsChopper)
                    {
                        // Assigned before the hardware write, so the selection stays in the tree
                        // even if the drive rejects it.
                        drvData.ExternalBrakeResistor = selExtBrakeResistor;
                        bstrSrc = GetReportSrc(drvTree);
                        if (drvData.TcLink != null)
                        {
                            if (!string.IsNullOrEmpty(drvData.TcLink.IoItemPathName))
                            {
                                if (tcLogic != null)
                                {
                                    // transfer the selection to the drive interface
                                    adsErr = tcLogic.SetExternalBrakeResistor(drvData);

                                    if (adsErr == 0)
                                    {
                                        // store to xti file
                                        _ = SaveAndStore(drvData, null, true, false);
                                        tcLogic.InitReset(drvTree);
                                    }
                                    else
                                    {
                                        // Reported only on ADS failure; success is not reported.
                                        WriteReport($"failed to load motor '{selExtBrakeResistor.DatabaseType.OrderCode}'", ReportType.Error, bstrSrc);
                                    }
                                }
                            }
                        }
                        NotifyDataContentChanged(drvTree);
                    }
                    else
                    {
                        adsErr = 1874;
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e, GetReportSrc(drvTree));
            }

            return adsErr;
        }

        /// <summary>
        /// Resets the external brake resistor for the specified drive tree.
        /// </summary>
        /// <param name="tcLogic">The global twincat logic</param>
        /// <param name="drvTree">The drive tree to select the external brake resistor for</param>
        /// <param name="raiseNotification">Specifies if the added notification should be raised or not</param>
        /// <returns>The TwinCAT ADS error code as a return value</returns>
        public long ResetExternalBrakeResistor(TwinCATLogic tcLogic, IDriveTree drvTree, bool raiseNotification = true)
        {
            long adsErr = 1;

            try
            {
                if (drvTree != null)
                {
                    TcDMDrive drvData = drvTree.GetRootDMDrive();

                    if (drvData.IsChopper)
                    {
                        if(drvData.ExternalBrakeResistor != null)
                        {
                            if (drvData.TcLink != null)
                            {
                                if (!string.IsNullOrEmpty(drvData.TcLink.IoItemPathName))
                                {
                                    if (tcLogic != null)
                                    {
                                        // transfer the selection to the drive interface
                                        adsErr = tcLogic.ResetExternalBrakeResistor(drvTree);
                                        if (adsErr == 0)
                                        {
                                            tcLogic.InitReset(drvTree);
                                        }
                                    }
                                }
                            }
                            // Cleared locally and saved whether or not the hardware reset ran or
                            // succeeded.
                            drvData.ExternalBrakeResistor = null;

                            // store to xti file
                            _ = SaveAndStore(drvData, null, true, false);
                            if (raiseNotification)
                            {
                                NotifyDataContentChanged(drvTree);
                            }
                        }
                        else
                        {
                            // No resistor is assigned, so there is nothing to reset.
                            adsErr = 1876;
                        }
                    }
                    else
                    {
                        adsErr = 1874;
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e, GetReportSrc(drvTree));
            }

            return adsErr;
        }

        /// <summary>
        /// Saves a specified file in a specified folder in an archive
        /// </summary>
        /// <param name="fname">The file to be saved</param>
        /// <param name="bstrRootFolder">The directory</param>
        /// <param name="archive">The archive to store the data</param>
        public void StoreFileToArchive(string fname, string bstrRootFolder, ZipArchive archive)
        {
            // open input stream
            var inputStream = System.IO.File.OpenRead(fname);

            // The entry name is the path relative to the root folder. Example: with root "C:\prj"
            // and file "C:\prj\d\a.xml" the entry is "\d\a.xml", leading separator included. The
            // file must lie under the root, or Substring gives a wrong name or throws.
            string rootFolder = fname.Substring(bstrRootFolder.Length);

            // create output stream (with directory)
            var zipEntry = archive.CreateEntry(rootFolder);

            // read the file and write it to archive entry
            using (var entryStream = zipEntry.Open())
                inputStream.CopyTo(entryStream);

            // close the file
            inputStream.Close();
        }

        /// <summary>
        /// Saves the specified <see cref="DriveManagerPrj"/> to archive.
        /// </summary>
        /// <param name="bstrRootFolder">The directory the drive manager project is stored</param>
        /// <param name="archive">The archive to save to</param>
        public void SaveProjectToArchive(string bstrRootFolder, ZipArchive archive)
        {
            if (this.DMProj != null)
            {
                foreach (DriveRefType drvRef in this.DMProj.DriveRefs)
                {
                    // Each reference is stored together with all its child references, depth
                    // first.
                    this.SaveDriveDataToArchive(drvRef, bstrRootFolder, archive);
                }
            }
        }

        /// <summary>
        /// Saves the specified <see cref="DriveRefType"/> to archive.
        /// </summary>
        /// <param name="drvRef">The drive ref type</param>
        /// <param name="bstrRootFolder">The directory the drive manager project is stored</param>
        /// <param name="archive">The archive to save to</param>
        private void SaveDriveDataToArchive(DriveRefType drvRef, string bstrRootFolder, ZipArchive archive)
        {
            // create output stream (with directory)
            this.StoreFileToArchive(drvRef.FileName, bstrRootFolder, archive);
            // Nothing in this method prevents a reference from appearing twice. CreateEntry would
            // then add a second entry with the same name.
            if (drvRef.Items.Count > 0)
            {
                foreach (var childDrvRef in drvRef.Items)
                {
                    SaveDriveDataToArchive(childDrvRef, bstrRootFolder, archive);
                }
            }
        }

        /// <summary>
        /// Returns the drive position unit text.
        /// </summary>
        /// <param name="drvDrive"></param>
        /// <param name="isRotary"></param>
        /// <returns></returns>
        public static string GetDrivePositionUnitText(TcDMDrive drvDrive, bool isRotary)
        {
            // The default also applies to a null drive or an empty revision, and to linear axes
            // outside the three listed families.
            string posUnitText = "motor rotation";

            if (!string.IsNullOrEmpty(drvDrive?.ProductRevision))
            {
                if (Regex.IsMatch(drvDrive.ProductRevision, AX8xxx) || Regex.IsMatch(drvDrive.ProductRevision, AMP8xxx) || Regex.IsMatch(drvDrive.ProductRevision, MD8xxx))
                {
                    // For these families a linear axis is given in micrometers.
                    posUnitText = isRotary ? "motor rotation" : "micrometer";
                }
            }

            return posUnitText;
        }

        /// <summary>
        /// Returns if modulo reset/update is supported or not.
        /// </summary>
        /// <param name="drvTree">The drive tree.</param>
        /// <returns>True if modulo reset is supported, otherwise false. </returns>
        public bool IsModuloSupported(IDriveTree drvTree)
        {
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                TcDMDrive drvData = drvTree.GetRootDMDrive();
                if (!string.IsNullOrEmpty(drvData?.ProductRevision))
                {
                    // Families matched on the product revision always support modulo. EL7xxx
                    // families are matched on the order code instead and need the drive helper to
                    // report modulo storage; with no TwinCAT logic or helper the result is false.
                    if (Regex.IsMatch(drvData.ProductRevision, AX8xxx) || Regex.IsMatch(drvData.ProductRevision, AX5xxx) || Regex.IsMatch(drvData.ProductRevision, AMP8xxx) || Regex.IsMatch(drvData.ProductRevision, MD8xxx))
                    {
                        return true;
                    }
                    else if (Regex.IsMatch(drvData.OrderCode, ELJP72xx) || Regex.IsMatch(drvData.OrderCode, ELM72xx) || Regex.IsMatch(drvData.OrderCode, AMI8xxx))
                    {
                        TwinCATLogic tcLogic = GetTwinCATLogic(drvTree);
                        return ((tcLogic?.TcDriveHelper != null) && tcLogic.IsDriveModuloStorageAvailable(drvTree));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns if position offset reset/update is supported or not.
        /// </summary>
        /// <param name="drvTree">The drive tree.</param>
        /// <returns>True if position offset is supported, otherwise false. </returns>
        public bool IsPositionOffsetSupported(IDriveTree drvTree)
        {
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                TcDMDrive drvData = drvTree.GetRootDMDrive();
                if (!string.IsNullOrEmpty(drvData?.ProductRevision))
                {
                    // For EL7xxx families the answer depends on the connected hardware. It is
                    // false without a TwinCAT logic, without a drive helper, or when the helper is
                    // not an EL7TcDriveHelperBase.
                    if (Regex.IsMatch(drvData.OrderCode, ELJP72xx) || Regex.IsMatch(drvData.OrderCode, ELM72xx) || Regex.IsMatch(drvData.OrderCode, AMI8xxx))
                    {
                        TwinCATLogic tcLogic = GetTwinCATLogic(drvTree);
                        return ((tcLogic?.TcDriveHelper != null) && tcLogic.TcDriveHelper is EL7TcDriveHelperBase && ((EL7TcDriveHelperBase)tcLogic.TcDriveHelper).IsPositionOffsetSupported(drvTree));
                    }
                    else if (Regex.IsMatch(drvData.ProductRevision, AX8xxx) || Regex.IsMatch(drvData.ProductRevision, AX5xxx) || Regex.IsMatch(drvData.ProductRevision, AMP8xxx) || Regex.IsMatch(drvData.ProductRevision, MD8xxx))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the sign to be applied to the drive position offset.
        /// </summary>
        /// <param name="drvData">The drive data.</param>
        /// <returns>-1 for the EL7xxx families, otherwise 1.</returns>
        public static int GetDrivePositionOffsetSign(TcDMDrive drvData)
        {
            int posOffsetSign = 1;

            // AXxxxx families (-probably all drives- but for EL7xxx families)
            if (!string.IsNullOrEmpty(drvData?.ProductRevision) && (Regex.IsMatch(drvData.ProductRevision, ELJP72xx) || Regex.IsMatch(drvData.ProductRevision, ELM72xx) || Regex.IsMatch(drvData.ProductRevision, AMI8xxx)))
            {
                // The EL7xxx families report the offset with the opposite sign, so callers
                // multiply the offset by -1. Example: an offset of 100 is applied as -100.
                posOffsetSign = -1;
            }

            return posOffsetSign;
        }

        /// <summary>
        /// Returns the number of feedbacks to be updated when drive position offset is set.
        /// </summary>
        /// <param name="drvData">The drive data.</param>
        /// <returns>number of feedbacks found.</returns>
        public static int GetDrivePositionOffsetTargetFeedbackCount(TcDMDrive drvData)
        {
            var numberOfTargetFeedbacks = 0;

            // Zero means no feedback takes the offset, which covers unknown families and missing
            // data. Unlike IsPositionOffsetSupported, the EL7xxx match here uses the product
            // revision rather than the order code.
            if (!string.IsNullOrEmpty(drvData?.ProductRevision))
            {
                if (Regex.IsMatch(drvData.ProductRevision, AX8xxx) || Regex.IsMatch(drvData.ProductRevision, AX5xxx) || Regex.IsMatch(drvData.ProductRevision, AMP8xxx) || Regex.IsMatch(drvData.ProductRevision, MD8xxx))
                {
                    numberOfTargetFeedbacks = 2; // on these drives 2 feedbacks in position offset allowed
                }
                // for all EtherCAT drives -I/O instance-
                // EL7xxx families
                else if (Regex.IsMatch(drvData.ProductRevision, ELJP72xx) || Regex.IsMatch(drvData.ProductRevision, ELM72xx) || Regex.IsMatch(drvData.ProductRevision, AMI8xxx))
                {
                    numberOfTargetFeedbacks = 1; // on ELxxxx series drive only 1 feedback per instance allowed
                }
            }

            return numberOfTargetFeedbacks;
        }
    }
}
