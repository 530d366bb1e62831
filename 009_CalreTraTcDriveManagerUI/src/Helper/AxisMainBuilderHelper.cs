/*
 * Runs the axis main builder for one drive channel against the offline parameter list and shows
 * the outcome in the WPF UI. Each of the three entry points first checks that the drive helper
 * exists and supports the builder. It then verifies the input, turns the computed result into
 * preview items and wraps them in an AxisMainResultViewModel. Depending on the method, a detected
 * change is shown in a modal dialog, written to the reporter output, or put to the user as a
 * decision. Verification errors go to a message box owned by the main window.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using CalreTra.TcDriveManagerUI.Views;
using System.Collections.Generic;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.Helper
{
    public class AxisMainBuilderHelper
    {
        /// <summary>
        /// Verifies block 0 of the channel. When the computed result differs from the current
        /// parameters, it shows a non-cancellable modal preview and then writes the result with
        /// ConfigureAxisMain. Nothing happens when the helper is missing or unsupported, when
        /// verification returns null or when no preview items are produced. An invalid verification
        /// only shows its error text.
        /// </summary>
        public static void ShowAxisMainResultDialogToConfigAxisManin(TwinCATLogic tcLogic, DMInverterChannelType drvChannel,
            AxisMainBuilderCause axisMainBuilderCause)
        {
            if (tcLogic.TcDriveHelper != null && tcLogic.TcDriveHelper.IsAxisBuilderVisibleSupported)
            {
                List<ParaData> offlineParaList = tcLogic.GetOfflineParameterlist();
                int nBlock = 0;
                // Verification runs before any result is computed, so an invalid configuration
                // never reaches GetAxisMainInput or ConfigureAxisMain.
                var axisMainVerifyResult = tcLogic.TcDriveHelper.VerifyAxisMain(drvChannel, nBlock, offlineParaList);
                if (axisMainVerifyResult != null)
                {
                    if(axisMainVerifyResult.IsValid)
                    {
                        var axisMainInput = tcLogic.TcDriveHelper.GetAxisMainInput( drvChannel, nBlock,  offlineParaList);
                        var axisMainResult = tcLogic.TcDriveHelper.GetAxisMainResult(axisMainInput);
                        var axisMainResultPreviewItems = tcLogic.TcDriveHelper.GetAxisMainResultPreviewItems(drvChannel, axisMainResult, offlineParaList);
                        if (axisMainResultPreviewItems != null)
                        {
                            // The preview offers no cancel option because ConfigureAxisMain below
                            // runs however the dialog is closed.
                            AxisMainResultViewModel axisMainResultviewModel = new AxisMainResultViewModel(axisMainResultPreviewItems, drvChannel.ChnId)
                            {
                                CanCancel = false
                            };
                            bool hasChange = axisMainResultviewModel.HasAnyChange;
                            // With no change there is nothing to show, and nothing is configured
                            // either.
                            if (axisMainResultviewModel.HasAnyChange)
                            {
                                Window diaglog = new Window();
                                AxisMainResultView axisMainResultView = new AxisMainResultView();
                                axisMainResultView.DataContext = axisMainResultviewModel;
                                diaglog.Content = axisMainResultView;
                                diaglog.Title = "Axis main builder...";
                                diaglog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                // Owning the dialog by the main window is what lets CenterOwner
                                // centre it over that window.
                                diaglog.Owner = Application.Current.MainWindow;
                                diaglog.SizeToContent = SizeToContent.WidthAndHeight;
                                axisMainResultviewModel.SelfAsDialog = diaglog;
                                // ShowDialog blocks until the window closes; its return value is
                                // not used here.
                                diaglog.ShowDialog();
                                // Always update parameters
                                tcLogic.TcDriveHelper.ConfigureAxisMain(drvChannel, nBlock, offlineParaList, axisMainBuilderCause, false);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, axisMainVerifyResult.ErrMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the dialog variant, but for a caller-chosen block and without any window. A
        /// detected change is written line by line to the reporter output and then configured.
        /// </summary>
        public static void ShowAxisMainResultOutputAndConfigAxisMain(TwinCATLogic tcLogic, DMInverterChannelType drvChannel,
            int nBlock, AxisMainBuilderCause axisMainBuilderCause, string message)
        {
            if (tcLogic.TcDriveHelper != null && tcLogic.TcDriveHelper.IsAxisBuilderVisibleSupported)
            {
                List<ParaData> offlineParaList = tcLogic.GetOfflineParameterlist();
                var axisMainVerifyResult = tcLogic.TcDriveHelper.VerifyAxisMain(drvChannel, nBlock, offlineParaList);
                if (axisMainVerifyResult != null)
                {
                    if(axisMainVerifyResult.IsValid)
                    {
                        var axisMainInput = tcLogic.TcDriveHelper.GetAxisMainInput(drvChannel, nBlock, offlineParaList);
                        var axisMainResult = tcLogic.TcDriveHelper.GetAxisMainResult(axisMainInput);
                        var axisMainResultPreviewItems = tcLogic.TcDriveHelper.GetAxisMainResultPreviewItems(drvChannel, axisMainResult, offlineParaList);
                        if (axisMainResultPreviewItems != null)
                        {
                            AxisMainResultViewModel axisMainResultviewModel = new AxisMainResultViewModel(axisMainResultPreviewItems, drvChannel.ChnId)
                            {
                                CanCancel = false
                            };
                            if (axisMainResultviewModel.HasAnyChange)
                            {
                                List<string> axisMainResult1 = axisMainResultviewModel.getResultAsTable();
                                string msg = "Axis main result changed. This is caused by changing " + message;
                                // The header goes to index 0 so it is reported before the table
                                // rows. With message "motor type", the first output line reads
                                // "Axis main result changed. This is caused by changing motor
                                // type".
                                axisMainResult1.Insert(0, msg);
                                foreach (var item in axisMainResult1)
                                {
                                    tcLogic.Reporter.OutputMessage(item, null);
                                }
                                // Always update parameters
                                tcLogic.TcDriveHelper.ConfigureAxisMain(drvChannel, nBlock, offlineParaList, axisMainBuilderCause, false);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, axisMainVerifyResult.ErrMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the user to accept a caller-built AxisMainInput and configures nothing itself.
        /// Returns true only when the result has changes and the cancellable dialog closes with
        /// DialogResult true. Returns false when there is no change, when verification fails or
        /// returns null, when no preview items are built, or when the builder is unavailable.
        /// </summary>
        public static bool RequireAxisMainDecisionDialog(TwinCATLogic tcLogic, DMInverterChannelType drvChannel,
            AxisMainInput axisMainInput)
        {
            if (tcLogic.TcDriveHelper != null && tcLogic.TcDriveHelper.IsAxisBuilderVisibleSupported)
            {
                // This overload verifies the input object directly instead of a channel and block,
                // so the offline list is fetched only after verification passes.
                var axisMainVerifyResult = tcLogic.TcDriveHelper.VerifyAxisMain(axisMainInput);
                if (axisMainVerifyResult != null)
                {
                    if (axisMainVerifyResult.IsValid)
                    {
                        List<ParaData> offlineParaList = tcLogic.GetOfflineParameterlist();
                        var axisMainResult = tcLogic.TcDriveHelper.GetAxisMainResult(axisMainInput);

                        var axisMainResultPreviewItems = tcLogic.TcDriveHelper.GetAxisMainResultPreviewItems(drvChannel, axisMainResult, offlineParaList);
                        if (axisMainResultPreviewItems!=null)
                        {
                            AxisMainResultViewModel axisMainResultviewModel = new AxisMainResultViewModel(axisMainResultPreviewItems, drvChannel.ChnId)
                            {
                                CanCancel = true
                            };
                            // Holds false when there are no changes, so the method then returns
                            // false without showing anything.
                            bool cancel = axisMainResultviewModel.HasAnyChange;
                            if (axisMainResultviewModel.HasAnyChange)
                            {
                                Window diaglog = new Window();
                                AxisMainResultView axisMainResultView = new AxisMainResultView();
                                axisMainResultView.DataContext = axisMainResultviewModel;
                                diaglog.Content = axisMainResultView;
                                diaglog.Title = "Axis main builder...";
                                diaglog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                diaglog.Owner = Application.Current.MainWindow;
                                diaglog.SizeToContent = SizeToContent.WidthAndHeight;
                                axisMainResultviewModel.SelfAsDialog = diaglog;
                                bool? result = diaglog.ShowDialog();
                                // Any result other than true, including a window closed without
                                // setting DialogResult (null), counts as false.
                                cancel = result == true;
                            }
                            return cancel;
                        }
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, axisMainVerifyResult.ErrMessage);
                    }
                }
            }
            // Reached by every path that did not return above, including the invalid case after
            // its message box.
            return false;
        }
    }
}
