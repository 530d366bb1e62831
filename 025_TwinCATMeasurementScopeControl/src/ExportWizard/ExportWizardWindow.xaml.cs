/*
 * Hosts a multi-step export wizard whose steps come from a MainExportWizardVM. Each open step view
 * model is matched by its Functionality code to a user control, which is placed in the view
 * model's MainGrid; steps added later arrive through the collection-change event and are placed
 * the same way. Shared images are registered by key in PictureCreatorSingleton when the window is
 * built and removed when it closes. Path checks raised by the view model are answered here with
 * message boxes that can create a missing folder or confirm overwriting a file. When the view
 * model signals Close, its ExportKonfig becomes Result and the window closes with a true dialog
 * result.
 */
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Extensibility.Interop;
using System.Collections.Specialized;
using System.Windows;
using System;
using System.Windows.Controls;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.ProjectBase;
using System.IO;
using TwinCAT.Measurement.ControlBase;
using TwinCAT.Measurement.Scope.Control.Properties;
using ManagedTypesTemp = TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaktionslogik für ExportWizardWindow.xaml
    /// </summary>
    public partial class ExportWizardWindow : Window
    {
        /// <summary>
        /// The flags and the optional channel and image selections are only passed on to
        /// MainExportWizardVM; both arrays default to null.
        /// </summary>
        public ExportWizardWindow(TwinCAT.Measurement.Scope.API.Model.ScopeProject Project, bool CreateReusableConfiguration = false, bool NeedFilePath = true, Channel[] selectedChannels = null, ImageMarker[] selectedImages = null)
        {
            InitializeComponent();

            // Paired with RemovePictures in OnClosed, so the keys added here are taken out of the
            // shared registry again when this window closes.
            InitPictures();

            // Must be assigned before the loop below, because InsertUserControl returns without
            // doing anything while wizardDataContext is null.
            wizardDataContext = new MainExportWizardVM(Project, CreateReusableConfiguration, NeedFilePath, selectedChannels, selectedImages);

            WView.DataContext = wizardDataContext;
            wizardDataContext.CloseChanged += new EventHandler(DataContext_CloseChanged);
            wizardDataContext.OpenViewModelsChanges += new EventHandler<NotifyCollectionChangedEventArgs>(DataContext_OpenViewModelsChanges);
            wizardDataContext.ValidatePath += new EventHandler<ValidatingEventArgs>(DataContext_ValidatePath);

            // Steps that already exist at construction raise no Add notification, so they are
            // placed here. IndexOf returns the first match, so a model listed twice would be
            // placed twice at the same index.
            foreach (var model in wizardDataContext.OpenViewModels)
            {
                InsertUserControl(wizardDataContext.OpenViewModels.IndexOf(model), model);
            }

        }

        /// <summary>
        /// A value that is not a string becomes null, so ValidatePath returns false and the change
        /// is cancelled.
        /// </summary>
        void DataContext_ValidatePath(object sender, ValidatingEventArgs e)
        {
            e.Cancel = !ValidatePath(e.Value as string);
        }


        /// <summary>
        /// Returns true when the path may be written. Null or empty fails at once. A missing folder
        /// is created only if the user answers Yes; answering No, or a failed creation, returns
        /// false. An existing file then needs the user's consent to replace it.
        /// </summary>
        bool ValidatePath(string FilePath)
        {
            if (string.IsNullOrEmpty(FilePath))
                return false;

            FileInfo fi = new FileInfo(FilePath);
            if (!fi.Directory.Exists)
            {
                if (MessageBox.Show("'" + fi.DirectoryName + "' don't exists. Would you like to create the path?", "Path not exists", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    try
                    {
                        Directory.CreateDirectory(fi.DirectoryName);
                    }
                    catch
                    {
                        MessageBox.Show("Error on creating directory:\n\t'" + fi.DirectoryName + "'", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                    return false;
            }

            // Skip warning for directoryformat
            if (!(wizardDataContext.SelectedOpenViewModel is FinishVM && (wizardDataContext.SelectedOpenViewModel as FinishVM).IgnoreWarning) && 
                File.Exists(FilePath) && MessageBox.Show("'" + FilePath + "' already exists.\nDo you want to replace it?", "Save as", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // Reached only when the user declines to replace an existing file. The question is
                // skipped when the current step is a FinishVM whose IgnoreWarning was set by its
                // own file or folder dialog.
                return false;
            }

            return true;
        }


        /// <summary>
        /// Builds the control for one step and inserts it into MainGrid at the same index the model
        /// has in OpenViewModels. Each step occupies an even grid column, index*2, and the model
        /// becomes the control's DataContext.
        /// </summary>
        private void InsertUserControl(int index, TwinCAT.Measurement.WizardBase.UserControlViewModelBase modelBase)
        {
            if (wizardDataContext == null)
                return;
            UserControl uc = null;
            switch(modelBase.Functionality)
            {
                case (int)WizardFunction.FormatSelector:
                    uc = new FormatSelectorV();
                    break;
                case (int)WizardFunction.MemberSelector:
                    uc = new MemberSelectorV();
                    break;
                case (int)WizardFunction.TimeSelector:
                    uc = new TimeSelectorV();
                    break;
                case (int)WizardFunction.CSVPropertySelector:
                    uc = new CSVPropertySelectorV();
                    break;
                case (int)WizardFunction.BINPropertySelector:
                    uc = new BINPropertySelectorV();
                    break;
                case (int)WizardFunction.DATPropertySelector:
                    uc = new DATPropertySelectorV();
                    break;
                case (int)WizardFunction.TDMSPropertySelector:
                    uc = new TDMSPropertySelectorV();
                    break;
                case (int)WizardFunction.SVDXPropertySelector:
                    uc = new SVDXPropertySelectorV();
                    break;
                case (int)WizardFunction.CustomHeader:
                    uc = new CustomHeaderV();
                    break;
                case (int)WizardFunction.Finish:
                    uc = new FinishV();
                    break;
                case (int)WizardFunction.DBSelector:
                    uc = new DBPropertySelectorV();
                    break;
                case (int)WizardFunction.DBCreateNewTables:
                    uc = new DBCreateNewTablesV();
                    break;
                case (int)WizardFunction.DBMapToExistingTables:
                    uc = new DBMapToExisitingTablesV();
                    break;
                case (int)WizardFunction.DBTypeSelection:
                    uc = new DBSelectTypeV();
                    break;
                case (int)WizardFunction.DBCSVFinish:
                    uc = new DBCSVFinishV();
                    break;
                case (int)WizardFunction.DBSQLFinish:
                    uc = new DBSQLFinishV();
                    break;
                case (int)WizardFunction.CSVOptions:
                    uc = new CSVOptionsSelectorV();
                    break;
                case (int)WizardFunction.DBCSVConfigFinish:
                    uc = new DBCSVConfigFinishV();
                    break;
                 case (int)WizardFunction.DBSQLConfigFinish:
                    uc = new DBSQLConfigFinishV();
                    break;


            }
            // A Functionality code with no matching case leaves uc null, so the step gets no
            // control and the grid is left unchanged.
            if (uc == null)
                return;
            uc.HorizontalAlignment = HorizontalAlignment.Left;
            uc.VerticalAlignment = VerticalAlignment.Top;
            // Moves every child at or after the insertion point one step to the right. Example:
            // with children in columns 0, 2 and 4, inserting at index 1 moves the old index 1 to
            // column 4 and index 2 to column 6; the new control then takes column 2.
            for (int i = index; i < wizardDataContext.MainGrid.Children.Count; i++)
            {
                Grid.SetColumn(wizardDataContext.MainGrid.Children[i], (i + 1)*2);
            }
            Grid.SetColumn(uc, index*2);
            wizardDataContext.MainGrid.Children.Insert(index, uc);
            uc.DataContext = modelBase;
        }


        /// <summary>
        /// Only Add is handled; removals, moves, replacements and resets leave the controls already
        /// in MainGrid untouched.
        /// </summary>
        void DataContext_OpenViewModelsChanges(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (TwinCAT.Measurement.WizardBase.UserControlViewModelBase modelBase in e.NewItems)
                    {
                        // Every item of one notification is inserted at the same NewStartingIndex.
                        InsertUserControl(e.NewStartingIndex, modelBase);
                    }
                    break;

            }   
        }


        #region Export Pictures

        /// <summary>
        /// Each image is stored under a string key in the shared PictureCreatorSingleton. Icon
        /// resources are converted with ToBitmap, while the remaining resources are passed as they
        /// are. The keys must match the strings used in RemovePictures for the removal to take
        /// effect.
        /// </summary>
        private void InitPictures()
        {
            PictureCreatorSingleton.Instance.AddImage("ChartYTPicture", Properties.Resources.Chart.ToBitmap());    // add chart picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("ChartXYPicture", Properties.Resources.ChartXY.ToBitmap());    // add chart xy picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("ChartBarPicture", Properties.Resources.ChartArray.ToBitmap());    // add chart bar picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("ChartDigitalPicture", Properties.Resources.DigiChart.ToBitmap());    // add digital chart picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("ChartXYZPicture", ManagedTypesTemp.Resource.ChartXYZ.ToBitmap());    // add chart xyz picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("Y_AxisPicture", Properties.Resources.Y_Axis.ToBitmap());    // add y axis picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("XY_AxisPicture", Properties.Resources.XY_Axis.ToBitmap());    // add xy axis picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("ArrayAxisPicture", Properties.Resources.Array_Axis.ToBitmap());    // add array axis picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("DigitalAxisPicture", Properties.Resources.Digital_Axis.ToBitmap());    // add digital axis picture for scope functionality
            PictureCreatorSingleton.Instance.AddImage("ChannelPicture", Properties.Resources.ChannelTile);    // add channel picture for scope functionality

            PictureCreatorSingleton.Instance.AddImage("DBDeviceConfigPicture", Properties.Resources.DeviceConfig);    // add image for DB device config functionality
            PictureCreatorSingleton.Instance.AddImage("DBDeviceOnlinePicture", Properties.Resources.DeviceOnline);    // add image for DB device online functionality
            PictureCreatorSingleton.Instance.AddImage("DBDeviceOfflinePicture", Properties.Resources.DeviceOffline);    // add image for DB device offline functionality

            PictureCreatorSingleton.Instance.AddImage("StatusError", Properties.Resources.StatusCriticalError);    // add image for "StatusError"
            PictureCreatorSingleton.Instance.AddImage("StatusWarning", Properties.Resources.StatusWarning);    // add image for "StatusWarning"
            PictureCreatorSingleton.Instance.AddImage("StatusOK", Properties.Resources.StatusOK);    // add image for "StatusOK"

            PictureCreatorSingleton.Instance.AddImage("DBServerReady", Properties.Resources.TcDBSrv_Ready);    // add image for "DBServer available"
            PictureCreatorSingleton.Instance.AddImage("DBServerInit", Properties.Resources.TcDBSrv_Init);    // add image for "DBServer init"
            PictureCreatorSingleton.Instance.AddImage("DBServerInvalid", Properties.Resources.TcDBSrv_Invalid);    // add image for "DBServer invalid"
            PictureCreatorSingleton.Instance.AddImage("DBServerNoLicence", Properties.Resources.TcDBSrv_NoLicense);    // add image for "DBServer no licence"
            PictureCreatorSingleton.Instance.AddImage("DBServerUnavailable", Properties.Resources.TcDBSrv_Unavailable);    // add image for "DBServer unavailable"

            PictureCreatorSingleton.Instance.AddImage("DB", Properties.Resources.DB);    // add image for DB functionality
            PictureCreatorSingleton.Instance.AddImage("DBTable", Properties.Resources.DBTable);    // add image for DB table functionality
            PictureCreatorSingleton.Instance.AddImage("DBNewTable", Properties.Resources.DBNewTable);    // add image for DB table functionality

            PictureCreatorSingleton.Instance.AddImage("ImageMarker", Properties.Resources.Image.ToBitmap()); // add image for Image functionality
        }

        /// <summary>
        /// Takes image keys out of the shared registry by the same strings that InitPictures
        /// registered.
        /// </summary>
        private void RemovePictures()
        {
            PictureCreatorSingleton.Instance.RemoveImage("ChannelPicture");
            PictureCreatorSingleton.Instance.RemoveImage("ArrayAxisPicture");
            PictureCreatorSingleton.Instance.RemoveImage("XY_AxisPicture");
            PictureCreatorSingleton.Instance.RemoveImage("Y_AxisPicture");
            PictureCreatorSingleton.Instance.RemoveImage("ChartBarPicture");
            PictureCreatorSingleton.Instance.RemoveImage("ChartXYPicture");
            PictureCreatorSingleton.Instance.RemoveImage("ChartYTPicture");
            PictureCreatorSingleton.Instance.RemoveImage("ChartXYZPicture");

            PictureCreatorSingleton.Instance.RemoveImage("DBDeviceConfigPicture");
            PictureCreatorSingleton.Instance.RemoveImage("DBDeviceOnlinePicture");
            PictureCreatorSingleton.Instance.RemoveImage("DBDeviceOfflinePicture");

            PictureCreatorSingleton.Instance.RemoveImage("StatusError");
            PictureCreatorSingleton.Instance.RemoveImage("StatusWarning");
            PictureCreatorSingleton.Instance.RemoveImage("StatusOK");

            PictureCreatorSingleton.Instance.RemoveImage("DBServerReady");
            PictureCreatorSingleton.Instance.RemoveImage("DBServerInit");
            PictureCreatorSingleton.Instance.RemoveImage("DBServerInvalid");
            PictureCreatorSingleton.Instance.RemoveImage("DBServerNoLicence");
            PictureCreatorSingleton.Instance.RemoveImage("DBServerUnavailable");

            PictureCreatorSingleton.Instance.RemoveImage("DB");
            PictureCreatorSingleton.Instance.RemoveImage("DBTable");
            PictureCreatorSingleton.Instance.RemoveImage("DBNewTable");

            PictureCreatorSingleton.Instance.RemoveImage("ImageMarker");
        }

        #endregion


        /// <summary>
        /// Stays null unless the view model closes the wizard through its Close flag; callers read
        /// it after the dialog returns true.
        /// </summary>
        public ExportConfiguration Result { get; private set; }
        private MainExportWizardVM wizardDataContext { get; set; }
        /// <summary>
        /// Reacts only when the sender is a MainExportWizardVM whose Close is true; any other
        /// notification leaves the window open.
        /// </summary>
        private void DataContext_CloseChanged(object sender, EventArgs e)
        {
            MainExportWizardVM mewvm = sender as MainExportWizardVM;
            if (mewvm != null && mewvm.Close)
            {
                Result = wizardDataContext.ExportKonfig;

                // In WPF, setting DialogResult is valid only on a window shown with ShowDialog and
                // makes that call return true.
                DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// Runs however the window is closed, including a cancel through the title bar, so the
        /// image keys are removed on every exit path.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            RemovePictures();
        }

    }
}
