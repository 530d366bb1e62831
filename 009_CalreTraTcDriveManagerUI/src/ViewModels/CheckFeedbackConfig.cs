/*
 * Compares one feedback of a drive channel block across four sources: the channel's configured
 * data, the device startup list, the feedback catalogue and the live device values. The user can
 * then copy one of these back into the channel. The constructor caches the drive, TwinCAT and
 * channel context from the parent view model. Init passes the first three sources to SetType and
 * builds the comparison rows, and RefreshOnlineType later reads the live feedback and updates only
 * the online column of existing rows. TakeOver confirms through a dialog, writes or reselects the
 * feedback, then reloads the parent view.
 */
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Represents the type of system check
    /// </summary>
    public class CheckFeedbackConfig :  CheckSoftwareItem, ICheckSoftwareConfig<DMFeedbackType>
    {
        /// <summary>
        /// the twincat logic
        /// </summary>
        private TwinCATLogic tcLogic;

        /// <summary>
        /// The parameters to be used in TryGetOfflineParameter
        /// </summary>
        private List<ParaData> _parameters;

        /// <summary>
        /// feedback use
        /// </summary>
        private FeedbackTypeFeedbackUse feedbackUse;

        /// <summary>
        /// The check SoftwareConfig view model
        /// </summary>
        private CheckSoftwareConfigViewModel checkSoftwareConfigViewModel;

        /// <summary>
        /// Drive logic from the parent view model, used by TakeOver to select feedbacks and to
        /// announce channel changes.
        /// </summary>
        private DriveLogic drvLogic;

        /// <summary>
        /// drive channel
        /// </summary>
        private DMInverterChannelType drvChn;

        /// <summary>
        /// block index
        /// </summary>
        private int nBlock;

        /// <summary>
        /// Construction
        /// </summary>
        public CheckFeedbackConfig(CheckSoftwareConfigViewModel checkSoftwareConfigViewModel, int nBlock, FeedbackTypeFeedbackUse feedbackUse) :
            base(feedbackUse == FeedbackTypeFeedbackUse.Commutation ? CheckTypeEnum.Feedback1 : CheckTypeEnum.Feedback2)
        {
            // The base call maps Commutation use to check type Feedback1 and every other use to
            // Feedback2.
            this.feedbackUse = feedbackUse;
            this.checkSoftwareConfigViewModel = checkSoftwareConfigViewModel;

            drvLogic = checkSoftwareConfigViewModel.DrvLogic;
            // Without drive logic, tcLogic and drvChn stay null, so Init returns false and no rows
            // are built.
            if (drvLogic != null)
            {
                this.tcLogic = checkSoftwareConfigViewModel.TcLogic;
                // The as-cast yields null when the tree node is not an inverter channel, which
                // also makes Init return false.
                this.drvChn = checkSoftwareConfigViewModel.DrvTree as DMInverterChannelType;
                this.nBlock = nBlock;

                // Fetched once and reused by every device read and by the DMCalc helpers in the
                // base class.
                _parameters = tcLogic.GetOfflineParameterlist();
            }
        }

        /// <summary>
        /// Init all types and compare
        /// </summary>
        /// <returns></returns>
        internal override async Task<bool> Init()
        {
            // Any exception is swallowed and reported as false, the same result as missing
            // context.
            try
            {
                if (tcLogic != null && drvChn != null)
                {
                    DMFeedbackType configuratedDMFeedback = GetConfiguratedWorkFeedbackType();
                    // Reads the block's feedback from the device's startup list; the result may be
                    // null.
                    DMFeedbackType startupListFeedbackType = await tcLogic.TryGetChannelFeedbackFromDevice(drvChn, nBlock, _parameters, feedbackUse, WhichValue.Startuplist);
                    DMFeedbackType databaseFeedbackType = null;

                    // The database source is rebuilt from the catalogue using only the configured
                    // feedback's order code, so without a configured feedback the database column
                    // stays empty.
                    if (configuratedDMFeedback != null && configuratedDMFeedback.DatabaseType != null)
                    {
                        var feedbackOrderCode = configuratedDMFeedback.DatabaseType.OrderCode;
                        if (!string.IsNullOrEmpty(feedbackOrderCode))
                        {
                            // Picks the first data sheet holding a feedback with exactly this
                            // order code; if several sheets hold it, the first one wins.
                            var dataSheet = FeedbacksPool.Instance.DataSheetList.FirstOrDefault(d => d.Feedbacks.FirstOrDefault(f => f.OrderCode == feedbackOrderCode) != null);
                            if (dataSheet != null)
                            {
                                databaseFeedbackType = new DMFeedbackType();
                                databaseFeedbackType.FeedbackUse = feedbackUse;
                                databaseFeedbackType.DatabaseType = dataSheet.Feedbacks.FirstOrDefault(f => f.OrderCode == feedbackOrderCode);
                                // Catalogue parameters are looked up separately by the same order
                                // code through the static DriveLogic helper.
                                databaseFeedbackType.DatabaseParameters = DriveLogic.GetFeedbackDatabaseParameters(feedbackOrderCode);
                            }
                        }
                    }

                    // All three sources are handed over before Compare, which picks its row
                    // template and column values from them; the online source is handled by
                    // RefreshOnlineType.
                    SetType(this, configuratedDMFeedback, CompareSourceEnum.ScanedOrSelected);
                    SetType(this, startupListFeedbackType, CompareSourceEnum.Startuplist);
                    SetType(this, databaseFeedbackType, CompareSourceEnum.Database);
                    Compare();
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// refresh the online type only
        /// </summary>
        /// <returns></returns>
        internal override async Task RefreshOnlineType()
        {
            try
            {
                DMFeedbackType onlineFeedbackType = null;

                // When the drive is offline, null is still passed on for the online source.
                if (checkSoftwareConfigViewModel.DrvData.Status.IsDriveOnline)
                {
                    onlineFeedbackType = await tcLogic.TryGetChannelFeedbackFromDevice(drvChn, nBlock, _parameters, feedbackUse, WhichValue.ActValue);
                }
                SetType(this, onlineFeedbackType, CompareSourceEnum.Online);

                // Rows are not rebuilt here, so online parameters that have no existing row by
                // display name are skipped.
                if (onlineFeedbackType != null && CompareResultItems != null)
                    RefreshCompareResultItemsOnlineData();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills only the online column of the rows Compare built, matching rows by the display
        /// name that CheckNameAndUnit produces.
        /// </summary>
        internal override void RefreshCompareResultItemsOnlineData()
        {
            if (OnlineType != null)
            {
                if (OnlineType.DatabaseParameters != null && OnlineType.DatabaseParameters.Count > 0)
                {
                    foreach (var parameter in OnlineType.DatabaseParameters)
                    {
                        string nameStr = parameter.Name.ToString();
                        // The same CheckNameAndUnit filter and renaming as in Compare, so the name
                        // keys here match the row names there.
                        if (CheckNameAndUnit(parameter.Data, parameter.DataTable, ref nameStr))
                        {
                            var item = CompareResultItems.FirstOrDefault(r => r.Name == nameStr);
                            if (item != null)
                                item.OnlineData = GetDataString(parameter.Name, CompareSourceEnum.Online);
                        }
                    }
                }

                DMCalc dmCalc = OnlineType.Calc;
                // Rows for calculated values are refreshed by the base-class helper from the
                // online type's Calc data.
                RefreshCompareResultItemsOnlineDataWithDMCalc<DMFeedbackType>(dmCalc, tcLogic, _parameters, this);
            }
        }

        /// <summary>
        /// get the configurated channel feedback
        /// </summary>
        /// <returns></returns>
        private DMFeedbackType GetConfiguratedWorkFeedbackType()
        {
            DMFeedbackType workFeedbackType = null;
            // The Count check keeps nBlock inside the block list; the first feedback with the
            // matching use is returned, otherwise null.
            if (drvChn != null && drvChn.Block != null && drvChn.Block.Count > nBlock)
            {
                var block = drvChn.Block[nBlock];
                if (block != null && block.Feedback != null)
                    workFeedbackType = block.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
            }
            return workFeedbackType;
        }

        /// <summary>
        /// Compare all types and save the result into CompareResultItems
        /// </summary>
        /// <returns></returns>
        internal override void Compare()
        {
            // Rows are rebuilt from scratch on every call.
            CompareResultItems.Clear();
            // The row template follows the order configured, startup list, database, online. For
            // example, with no configured feedback but a startup-list read, rows come from the
            // startup list's parameters, and parameters that exist only in other sources get no
            // row.
            var type = ConfiguredType;
            if (type == null)
                type = StartuplistType;
            if (type == null)
                type = DatabaseType;
            if (type == null)
                type = OnlineType;
            if (type != null)
            {
                if (type.DatabaseParameters != null && type.DatabaseParameters.Count > 0)
                {
                    foreach (var parameter in type.DatabaseParameters)
                    {
                        string nameStr = parameter.Name.ToString();
                        if (CheckNameAndUnit(parameter.Data, parameter.DataTable, ref nameStr))
                        {
                            // Each row takes its value from all four sources, and a source without
                            // the parameter yields an empty string.
                            CompareResultItem item = new CompareResultItem(this, false);
                            item.Name = nameStr;
                            item.ConfiguredData = GetDataString(parameter.Name, CompareSourceEnum.ScanedOrSelected);
                            item.StartuplistData = GetDataString(parameter.Name, CompareSourceEnum.Startuplist);
                            item.DatabaseData = GetDataString(parameter.Name, CompareSourceEnum.Database);
                            item.OnlineData = GetDataString(parameter.Name, CompareSourceEnum.Online);
                            CompareResultItems.Add(item);
                        }
                    }
                }

                DMCalc dmCalc = type.Calc;
                FillCompareResultItemsWithDMCalc<DMFeedbackType>(dmCalc, tcLogic, _parameters, this);
            }
        }

        /// <summary>
        /// Data wins over DataTable. A nonzero unitPrefix turns a value such as "5" with prefix 3
        /// into "5 x 10" followed by 3 in the superscript form from ToSuperscriptNumber. A prefix
        /// of 0 keeps the plain value.
        /// </summary>
        private string GetDataString(FeedbackDataNameType name, CompareSourceEnum compareSourceEnum)
        {
            var type = GetCompareType(compareSourceEnum);
            if (type != null && type.DatabaseParameters != null)
            {
                var parameter = type.DatabaseParameters.FirstOrDefault(p => p.Name == name);
                if (parameter != null)
                {
                    if (parameter.Data != null)
                    {
                        var dataString = parameter.Data.Value;
                        if (parameter.Data.unitPrefix != 0)
                        {
                            dataString = string.Format("{0} x 10{1}", parameter.Data.Value, TcBaseData.Extra.ToSuperscriptNumber((long)parameter.Data.unitPrefix));
                        }
                        return dataString;
                    }
                    else if (parameter.DataTable != null)
                        return GetParameterTypeDataTableString(parameter.DataTable);
                }
            }
            // A missing source, parameter list or parameter gives an empty cell.
            return string.Empty;
        }

        #region implements & override ICheckSoftwareConfig<DMFeedbackType>

        /// <summary>
        /// The four source slots, read through GetCompareType by Compare, GetDataString and
        /// TakeOver.
        /// </summary>
        public DMFeedbackType ConfiguredType { get; set; }
        public DMFeedbackType StartuplistType { get; set; }
        public DMFeedbackType DatabaseType { get; set; }
        public DMFeedbackType OnlineType { get; set; }

        /// <summary>
        /// Returns the slot for the given source, or null for any other enum value.
        /// </summary>
        public DMFeedbackType GetCompareType(CompareSourceEnum compareSourceEnum)
        {
            DMFeedbackType type = null;
            if (compareSourceEnum == CompareSourceEnum.ScanedOrSelected)
                type = ConfiguredType;
            if (compareSourceEnum == CompareSourceEnum.Startuplist)
                type = StartuplistType;
            if (compareSourceEnum == CompareSourceEnum.Database)
                type = DatabaseType;
            if (compareSourceEnum == CompareSourceEnum.Online)
                type = OnlineType;
            return type;
        }

        /// <summary>
        /// Returns null when the dialog is not confirmed, true when SelectFeedback ran, and false
        /// when the feedback was copied into the block. With takeAsItIs set, the dialog is skipped
        /// and the feedback is copied directly.
        /// </summary>
        internal static bool? TakeOverFeedback(
            string dialogName, DriveLogic drvLogic, TwinCATLogic tcLogic, DMInverterChannelType drvChn, int nBlock,
            DMFeedbackType feedbackType, FeedbackTypeFeedbackUse feedbackUse, CompareSourceEnum compareSourceEnum, bool takeAsItIs)
        {
            bool? result = null;

            if (takeAsItIs)
            {
                // A clone replaces any feedback of the same use, so the channel never holds the
                // compared object itself. Remove followed by Add places the new entry at the end
                // of the list.
                var existing = drvChn.Block[nBlock].Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                if (existing == null)
                    drvChn.Block[nBlock].Feedback.Add(feedbackType.Clone());
                else
                {
                    drvChn.Block[nBlock].Feedback.Remove(existing);
                    drvChn.Block[nBlock].Feedback.Add(feedbackType.Clone());
                }
                drvLogic.NotifyDataContentChanged(drvChn);
                return false;
            }

            // Input is offered only when the order code contains both '[' and ']'. This
            // dereferences DatabaseType, which TakeOver checks for null before calling.
            bool enableInput = !string.IsNullOrEmpty(feedbackType.DatabaseType.OrderCode) && feedbackType.DatabaseType.OrderCode.Contains('[') && feedbackType.DatabaseType.OrderCode.Contains(']');
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(feedbackType.DatabaseType.ElectricFeedbackType))
            {
                // The message names the source and, when known, the electric feedback type.
                sb.AppendLine(string.Format(Strings.Parameters_from_0_for_the_feed, compareSourceEnum, feedbackType.DatabaseType.ElectricFeedbackType));
            }
            else
            {
                sb.AppendLine(string.Format(Strings.Parameters_from_0_for_the_feed_1, compareSourceEnum));
            }
            sb.AppendLine(Strings.Are_you_sure_to_continue);
            if (enableInput)
            {
                sb.AppendLine();
                sb.Append(Strings.An_exact_order_code_can_be_giv);
            }

            var win = new DMSimpleSelectionWindow();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (!string.IsNullOrEmpty(dialogName))
                win.Title = dialogName;
            win.lblDescription.Text = sb.ToString();
            win.lblDescription.FontSize = 14;
            // The dialog's selection list is hidden, and its checkbox offers recalculation of the
            // device.
            win.cmbSeletions.Visibility = Visibility.Collapsed;
            win.chkOption.Visibility = Visibility.Visible;
            win.chkOption.Content = Strings.Recalculate_the_device_and_its_1;
            if (enableInput)
            {
                win.txtInput.Visibility = Visibility.Visible;
                // Prefilled with the current order code so the user can edit it.
                win.txtInput.Text = feedbackType.DatabaseType.OrderCode;
            }

            // The main window owns the modal dialog.
            win.Owner = Application.Current.MainWindow;
            win.ShowDialog();
            // Cancel or closing the window leaves DialogResult not true, so result stays null.
            if (win.DialogResult.HasValue && win.DialogResult.Value)
            {
                // Only the user's text is stored back. An edited code changes feedbackType itself,
                // so the same compared object carries the new code in its own copy of the
                // catalogue entry.
                if (enableInput)
                {
                    feedbackType.DatabaseType = feedbackType.DatabaseType.Clone();
                    feedbackType.DatabaseType.OrderCode = win.txtInput.Text;
                }

                // A null or false checkbox state takes the copy branch, which returns false.
                result = win.chkOption.IsChecked;
                if (result.HasValue && result.Value)
                {
                    // The wait cursor is not reset in this method; TakeOver's finally block clears
                    // it.
                    Mouse.OverrideCursor = Cursors.Wait;
                    drvLogic.SelectFeedback(tcLogic, drvChn, nBlock, feedbackUse, feedbackType);
                    return true;
                }
                else
                {
                    // The same replace-by-clone step as the takeAsItIs branch.
                    var existing = drvChn.Block[nBlock].Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                    if (existing == null)
                        drvChn.Block[nBlock].Feedback.Add(feedbackType.Clone());
                    else
                    {
                        drvChn.Block[nBlock].Feedback.Remove(existing);
                        drvChn.Block[nBlock].Feedback.Add(feedbackType.Clone());
                    }
                    drvLogic.NotifyDataContentChanged(drvChn);
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing unless the chosen source has both catalogue parameters and a catalogue
        /// entry.
        /// </summary>
        public override async Task TakeOver(CompareSourceEnum compareSourceEnum)
        {
            var type = GetCompareType(compareSourceEnum);

            if (type != null && type.DatabaseParameters != null && type.DatabaseType != null)
            {
                try
                {
                    // The check's Name serves as the dialog title. The dialog is always shown here
                    // because takeAsItIs is false.
                    var refreshViewNeeded = TakeOverFeedback(Name, drvLogic, tcLogic, drvChn, nBlock,
                        type, feedbackUse, compareSourceEnum, false);

                    // A null result means the dialog was cancelled, so nothing is refreshed. True
                    // means SelectFeedback changed the data and false means the feedback was copied
                    // in; either way the whole view reloads from the changed channel.
                    if (refreshViewNeeded.HasValue)
                    {
                        await checkSoftwareConfigViewModel.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the dialog, the selection or the refresh are shown to the user
                    // with the check name as caption.
                    MessageBox.Show(Application.Current.MainWindow, Strings.Failed_to_take_over + "\r\n" + ex.Message, Name, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Clears the wait cursor that TakeOverFeedback may have set, even when
                    // SelectFeedback throws.
                    Mouse.OverrideCursor = null;
                }
            }
        }
        #endregion
    }
}
