namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Measurement.ControlBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;

    public class MainExportWizardVM : TwinCAT.Measurement.WizardBase.MainWizardViewVM
    {
        public event EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>> SelectedChannelsChanged;

        public MainExportWizardVM(ScopeViewControl scope)
        {
            this.scope = scope;
            this.InitPictures();
            this.InitProperties();
            this.AddUserControl(new FormatSelectorV(), new FormatSelectorVM());
            MenueVM.SelectedPoint = FormatSelector;
            CreateVisibility = false;
            CanBack = false;
            CanNext = false;
        }

        private void InitProperties()
        {
            _settings = new ExporterSettings();
            if (System.IO.Directory.Exists(this.scope.Operating.DataFileName))
            {
                _settings.FilePath = this.scope.Operating.DataFileName;
            }
            else
            {
                _settings.FilePath = System.IO.Path.GetDirectoryName(this.scope.Operating.FileName);
            }

            var path = PlugInFramework.SingletonPlugIn<TwinCAT.Services.ApplicationInfoService>.Instance.UserAppDataPath + System.IO.Path.DirectorySeparatorChar.ToString();
            path += "ExporterSettings.xml";
            this._settings.Load(path);
            csvProperties = _settings.CsvProperties;
            tdmsProperties = _settings.TdmsProperties;
            datProperties = _settings.DatProperties;
            binProperties = _settings.BinProperties;
            svdProperties = _settings.SvdProperties;
            this.ExportKonfig = new ExportKonfiguration()
            {
                FilePath = this._settings.FilePath = this._settings.FilePath + "\\" + this.scope.Title + ScopeViewControl.ScopeExportCSVExtension,
                Silent = this._settings.Silent,
            };
        }

        private void InitPictures()
        {
            PictureCreatorSingleton.Instance.AddImage(ChartPicture, Properties.Resources.Chart.ToBitmap());
            PictureCreatorSingleton.Instance.AddImage(ChartXYPicture, Properties.Resources.ChartXY.ToBitmap());
            PictureCreatorSingleton.Instance.AddImage(ChartArrayPicture, Properties.Resources.ChartArray.ToBitmap());
            PictureCreatorSingleton.Instance.AddImage(Y_AxisPicture, Properties.Resources.Y_Axis.ToBitmap());
            PictureCreatorSingleton.Instance.AddImage(XY_AxisPicture, Properties.Resources.XY_Axis.ToBitmap());
            PictureCreatorSingleton.Instance.AddImage(ArrayAxisPicture, Properties.Resources.Array_Axis.ToBitmap());
            PictureCreatorSingleton.Instance.AddImage(ChannelPicture, Properties.Resources.ChannelTile);
        }

        public void RemovePictures()
        {
            PictureCreatorSingleton.Instance.RemoveImage(ChannelPicture);
            PictureCreatorSingleton.Instance.RemoveImage(ArrayAxisPicture);
            PictureCreatorSingleton.Instance.RemoveImage(XY_AxisPicture);
            PictureCreatorSingleton.Instance.RemoveImage(Y_AxisPicture);
            PictureCreatorSingleton.Instance.RemoveImage(ChartArrayPicture);
            PictureCreatorSingleton.Instance.RemoveImage(ChartXYPicture);
            PictureCreatorSingleton.Instance.RemoveImage(ChartPicture);           
        }

        private ExporterSettings _settings;

        private ScopeViewControl scope;

        private bool customCSVHeader = false;
        private bool CustomCSVHeader
        {
            get { return this.customCSVHeader; }
            set
            {
                if (value != this.customCSVHeader)
                {
                    this.customCSVHeader = value;
                    this.OnCustomCSVHeaderChanged();
                }
            }
        }

        private void OnCustomCSVHeaderChanged()
        {
            if (OpenViewModels.Count > 4 && OpenViewModels[4] is CustomHeaderVM)
            {
                if (this.customCSVHeader)
                {
                    this.MenueVM.EnableAll();
                }
                else
                {
                    MenueVM.DisableRange(4, 1);
                }
            }
        }

        private bool customBINHeader = false;
        private bool CustomBINHeader
        {
            get { return this.customBINHeader; }
            set
            {
                if (value != this.customBINHeader)
                {
                    this.customBINHeader = value;
                    this.OnCustomBINHeaderChanged();
                }
            }
        }

        private void OnCustomBINHeaderChanged()
        {
            if (OpenViewModels.Count > 4 && OpenViewModels[4] is CustomHeaderVM)
            {
                if (this.customBINHeader)
                {
                    this.MenueVM.EnableAll();
                }
                else
                {
                    this.MenueVM.DisableRange(4, 1);
                }
            }
        }

        private CSVProperties csvProperties;

        private TDMSProperties tdmsProperties;

        private DATProperties datProperties;

        private BINProperties binProperties;

        private SVDProperties svdProperties;

        private ExportKonfiguration exportKonfig;
        public ExportKonfiguration ExportKonfig
        {
            get
            {
                return this.exportKonfig;
            }
            set
            {
                if (this.exportKonfig != value)
                {
                    this.exportKonfig = value;
                    this.RaisePropertyChanged("ExportKonfig");
                }
            }
        }

        const int FormatSelector = 0;
        const int ChannelSelector = 1;
        const int TimeSelector = 2;
        const int CSVPropSelector = 3;
        const int BINPropSelector = 4;
        const int DATPropSelector = 5;
        const int TDMSPropSelector = 6;
        const int SVDPropSelector = 7;
        const int CSVHeaderSelector = 8;
        const int Finish = 9;


        public static readonly string[] ExportExtensions = new string[]
        {
            ".csv", 
            ".txt",
            ".tdms",
            ".dat",
            ".svd",
            ".svb"
        };

        public const string ChartPicture = "ChartPicture";
        public const string ChartXYPicture = "ChartXYPicture";
        public const string ChartArrayPicture = "ChartArrayPicture";
        public const string Y_AxisPicture = "Y_AxisPicture";
        public const string XY_AxisPicture = "XY_AxisPicture";
        public const string ArrayAxisPicture = "ArrayAxisPicture";
        public const string ChannelPicture = "ChannelPicture";
        
        protected override void Create()
        {
            this.Close = this.VerifyFilePath();
            if (this.Close)
            {
                var path = PlugInFramework.SingletonPlugIn<TwinCAT.Services.ApplicationInfoService>.Instance.UserAppDataPath + System.IO.Path.DirectorySeparatorChar.ToString();
                path += "ExporterSettings.xml";
                _settings.Save(path, this.ExportKonfig);
            }
        }

        private bool VerifyFilePath()
        {
            if (this.SelectedOpenViewModel is FinishVM)
            {
                var selectedFinishVM = (FinishVM)this.SelectedOpenViewModel;
                this.ExportKonfig.FilePath = selectedFinishVM.FullPath;

                if (!System.IO.Directory.Exists(selectedFinishVM.FilePath))
                {
                    if (System.Windows.MessageBox.Show("'" + selectedFinishVM.FilePath + "' don't exists. Would you like to create the path?", "Path not exists", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.Yes)
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(selectedFinishVM.FilePath);
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Error on creating directory:\n\t'" + selectedFinishVM.FilePath + "'", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }
                }

                if (!selectedFinishVM.IgnoreWarning && System.IO.File.Exists(selectedFinishVM.FullPath))
                {
                    if (System.Windows.MessageBox.Show("'" + selectedFinishVM.FullPath + "' already exists.\nDo you want to replace it?", "Save as", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.No)
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        protected override bool createFollowingPage(int nextSelectionPage)
        {
            bool ret = false;
            switch (SelectedOpenViewModel.Functionality)
            {
                case FormatSelector:
                    ret = this.GetPageAfterFormatSelector();
                    break;
                case ChannelSelector:
                    ret = this.GetPageAfterChannelSelector();
                    break;
                case TimeSelector:
                    ret = this.GetPageAfterTimeSelector();
                    break;
                case CSVPropSelector:
                    ret = this.GetPageAfterCSVPropertySelector();
                    break;
                case BINPropSelector:
                    ret = this.GetPageAfterBINPropertySelector();
                    break;
                case DATPropSelector:
                case TDMSPropSelector:
                case SVDPropSelector:
                    ret = this.GetPageAfterPropertySelector();
                    break;
                case CSVHeaderSelector:
                    ret = this.GetPageAfterCSVHeaderSelector();
                    break;
                case Finish:
                    ret = this.GetPageAfterFinish();
                    break;
                default:
                    break;
            }
            return ret;
        }

        protected override void RefreshSelectedPoint()
        {
            if (this.MenueVM.SelectedPoint == 0)
            {
                this.CanBack = false;
            }
            else
            {
                this.CanBack = true;
            }
            try
            {
                if (this.SelectedOpenViewModel.CanNext)
                {
                    this.CanNext = true;
                    this.CreateVisibility = false;
                }
                else
                {
                    this.CanNext = false;
                    this.CreateVisibility = true;
                }
                if (this.SelectedOpenViewModel.Functionality == 0)
                {
                    this.CreateVisibility = false;
                }

                if (this.SelectedOpenViewModel is FinishVM)
                {
                    ((FinishVM)this.SelectedOpenViewModel).RefreshCurrentView(this.ExportKonfig);
                }
                else if (this.SelectedOpenViewModel is TimeSelectorVM)
                {
                    ((TimeSelectorVM)this.SelectedOpenViewModel).RefreshCurrentView(this.ExportKonfig.Channels);
                }                
                else
                {
                    this.SelectedOpenViewModel.RefreshCurrentView();
                }

                this.InformationIcoVisibility = this.SelectedOpenViewModel.HaveInformation;
                this.InfoText = this.SelectedOpenViewModel.InformationText;
                if (this.OpenViewModels.Count > 1)
                {
                    this.Goto(MenueVM.SelectedPoint, duration);
                }
                this.SelectedOpenViewModel.IsCurrentOpen = true;
            }
            catch
            {
                if(MenueVM.SelectedPoint >= OpenViewModels.Count)
                    MenueVM.SelectedPoint = OpenViewModels.Count - 1;
            }
        }
        protected override void SelectedOpenViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.SelectedOpenViewModel_PropertyChanged(sender, e);
            if (e.PropertyName == "CanNext")
            {
                this.CanNext = this.SelectedOpenViewModel.CanNext;
            }
        }
        #region COmpute PAges.

        private bool GetPageAfterFormatSelector()
        {            
            if (this.SelectedOpenViewModel is FormatSelectorVM)
            {
                FormatSelectorVM selectedFormatSelectorVM = (FormatSelectorVM)this.SelectedOpenViewModel;
                bool differt = this.ExportKonfig.Format != selectedFormatSelectorVM.Format;
                this.ExportKonfig.Format_Properties = FormatProperties.GetFormatProperties(selectedFormatSelectorVM.Format);
                if (OpenViewModels.Count == 1)
                {
                    AddUserControl(new ChannelSelectorV(), new ChannelSelectorVM(scope));
                }
                if (differt)
                {
                    RemoveUserControlRange(3, OpenViewModels.Count - 3);
                }
                return true;
            }

            return false;
        }

        private bool GetPageAfterChannelSelector()
        {            
            if (this.SelectedOpenViewModel is ChannelSelectorVM)
            {
                ChannelSelectorVM selectedChannelSelector = (ChannelSelectorVM)this.SelectedOpenViewModel;
                IScopeChannel[] oldChannels = ExportKonfig.Channels.ToArray();

                if (selectedChannelSelector.SelectedChannels.Count == 0)
                {
                    return false; // no channel selected
                }
                else
                {
                    ScopeViewControlChannel[] newChannels = selectedChannelSelector.SelectedChannels.ToArray();

                    List<ScopeViewControlChannel> added = new List<ScopeViewControlChannel>();
                    List<ScopeViewControlChannel> removed = new List<ScopeViewControlChannel>();
                    foreach (ScopeViewControlChannel _new in newChannels)
                    {
                        if (!oldChannels.Contains<IScopeChannel>(_new))
                        {

                            added.Add(_new);
                        }
                    }
                    foreach (ScopeViewControlChannel old in oldChannels)
                    {
                        if (!newChannels.Contains<ScopeViewControlChannel>(old))
                        {
                            removed.Add(old);
                        }
                    }
                    if (added.Count != 0 || removed.Count != 0)
                    {
                        this.ExportKonfig.Channels.Clear();
                        this.ExportKonfig.Channels.AddRange(newChannels);
                        this.OnSelectedChannelsChanged(added.ToArray(),
                            removed.ToArray(), newChannels);
                    }


                    if (this.OpenViewModels.Count == 2)
                    {

                        TimeSelectorV timeSelecetorView = new TimeSelectorV(this.scope);
                        this.SelectedChannelsChanged += timeSelecetorView.SelectedChannelsChanged;
                        TimeSelectorVM timeSelectorVM = new TimeSelectorVM(this.scope, newChannels);
                        timeSelecetorView.RectangleResized += timeSelectorVM.OverviewRectangleResized;
                        timeSelectorVM.ExportTimesChanged += timeSelecetorView.ResizeRectangle;
                        this.AddUserControl(timeSelecetorView, timeSelectorVM);

                        added.Clear();                        
                        this.OnSelectedChannelsChanged(newChannels, added.ToArray(), added.ToArray());
                    }
                }
                
                return true;
            }
            return false;
        }

        private bool GetPageAfterTimeSelector()
        {            
            if (this.SelectedOpenViewModel is TimeSelectorVM)
            {
                TimeSelectorVM selectedTimeSelector = (TimeSelectorVM)this.SelectedOpenViewModel;
                this.ExportKonfig.ExportStartTime = selectedTimeSelector.ExportStartTime;
                this.ExportKonfig.ExportEndTime = selectedTimeSelector.ExportEndTime;
                this.AddFormatUserControl(this.ExportKonfig.Format);
                if (this.ExportKonfig.Format == ExportFormat.SVD && this.OpenViewModels.Count < 4)
                {
                    this.AddFinishUC();
                }
                return true;
            }
            return false;
        }

        private bool GetPageAfterPropertySelector() //TDMSPropertySelector, DATPropertySelector & SVDProperySelector
        {
            if (this.SelectedOpenViewModel is FormatPropertySelectorVM)
            {
                FormatPropertySelectorVM selectedPropertySelector = (FormatPropertySelectorVM)this.SelectedOpenViewModel;
                this.ExportKonfig.Format_Properties = selectedPropertySelector.Properties;
                switch (this.ExportKonfig.Format)
                {
                    case ExportFormat.TDMS:
                        this.tdmsProperties = (TDMSProperties)this.ExportKonfig.Format_Properties;
                        break;
                    case ExportFormat.DAT:
                        this.datProperties = (DATProperties)this.ExportKonfig.Format_Properties;
                        break;
                    case ExportFormat.SVD:
                        this.svdProperties = (SVDProperties)this.ExportKonfig.Format_Properties;
                        break;
                    default:
                        return false;
                }
                if (this.OpenViewModels.Count == 4)
                {
                    this.AddFinishUC();
                }                
                return true;
            }
            return false;
        }

        private bool GetPageAfterCSVPropertySelector() //CSVPropertySelector
        {
            if (this.SelectedOpenViewModel is CSVPropertySelectorVM)
            {
                CSVPropertySelectorVM selectedCSVSelector = (CSVPropertySelectorVM)this.SelectedOpenViewModel;
                this.ExportKonfig.Format_Properties = selectedCSVSelector.Properties;
                this.csvProperties = (CSVProperties)selectedCSVSelector.Properties;

                if (CustomCSVHeader)
                {
                    if (OpenViewModels.Count == 4)
                    {
                        this.AddUserControl(new CustomHeaderV(), new CustomHeaderVM(this.csvProperties.HeaderKonfiguration, ExportFormat.CSV) { MenuTitle = "Custom CSV-Header" });
                    }
                    else if (OpenViewModels[4] is FinishVM)
                    {
                        this.InsertUserControl(new CustomHeaderV(), new CustomHeaderVM(this.csvProperties.HeaderKonfiguration, ExportFormat.CSV) { MenuTitle = "Custom CSV-Header" }, 4);
                    }
                }
                else
                {
                    if (this.OpenViewModels.Count == 4)
                    {
                        this.AddFinishUC();
                    }
                    else if (OpenViewModels[4] is CustomHeaderVM)
                    {
                        this.RemoveUserControl(4);
                        if (OpenViewModels.Count == 4)
                            this.AddFinishUC();
                    }
                }
                
                return true;
            }
            return false;
        }
        
        private bool GetPageAfterCSVHeaderSelector()
        {
            if (this.SelectedOpenViewModel is CustomHeaderVM && this.ExportKonfig.Format == ExportFormat.CSV)
            {
                CustomHeaderVM selectedHeaderSelector = (CustomHeaderVM)this.SelectedOpenViewModel;
                CSVProperties oldCSVProperties = (CSVProperties)this.ExportKonfig.Format_Properties;
                this.ExportKonfig.Format_Properties = new CSVProperties(oldCSVProperties.Seperator, oldCSVProperties.ExcludeDoubleTimestamp, selectedHeaderSelector.Header, oldCSVProperties.DecimalMark, oldCSVProperties.ScaleValues, oldCSVProperties.SortChannels, oldCSVProperties.ContainEOF, false, false);
                this.csvProperties = new CSVProperties(oldCSVProperties.Seperator, oldCSVProperties.ExcludeDoubleTimestamp, selectedHeaderSelector.Header, oldCSVProperties.DecimalMark, oldCSVProperties.ScaleValues, oldCSVProperties.SortChannels, oldCSVProperties.ContainEOF, false, false);
                if (this.OpenViewModels.Count == 5)
                {
                    this.AddFinishUC();
                }                
                return true;
            }
            else if (this.SelectedOpenViewModel is CustomHeaderVM && this.ExportKonfig.Format == ExportFormat.BIN)
            {
                CustomHeaderVM selectedHeaderSelector = (CustomHeaderVM)this.SelectedOpenViewModel;
                BINProperties oldBINProperties = (BINProperties)this.ExportKonfig.Format_Properties;
                this.ExportKonfig.Format_Properties = new BINProperties(oldBINProperties.ExcludeHeader, selectedHeaderSelector.Header, oldBINProperties.ScaleValues, oldBINProperties.ExcludeTimeLines);
                this.binProperties = new BINProperties(oldBINProperties.ExcludeHeader, selectedHeaderSelector.Header, oldBINProperties.ScaleValues, oldBINProperties.ExcludeTimeLines);
                if (this.OpenViewModels.Count == 5)
                {
                    this.AddFinishUC();
                }
                return true;
            }
            return false;
        }

        private bool GetPageAfterBINPropertySelector() //BINPropertySelector
        {
            if (this.SelectedOpenViewModel is BINPropertySelectorVM)
            {
                BINPropertySelectorVM selectedBINSelector = this.SelectedOpenViewModel as BINPropertySelectorVM;
                this.ExportKonfig.Format_Properties = selectedBINSelector.Properties;
                this.binProperties = (BINProperties)selectedBINSelector.Properties;
                if (CustomBINHeader)
                {
                    if (this.OpenViewModels.Count == 4)
                    {
                        this.AddUserControl(new CustomHeaderV(), new CustomHeaderVM(this.binProperties.Header, ExportFormat.BIN) { MenuTitle = "Custom BIN-Header" });
                    }
                    else if(OpenViewModels[4] is FinishVM)
                    {
                        this.InsertUserControl(new CustomHeaderV(), new CustomHeaderVM(this.binProperties.Header, ExportFormat.BIN) { MenuTitle = "Custom BIN-Header" }, 4);
                    }
                }
                else
                {
                    if (this.OpenViewModels.Count == 4)
                    {
                        this.AddFinishUC();
                    }
                    else if (OpenViewModels[4] is CustomHeaderVM)
                    {
                        this.RemoveUserControl(4);
                        if (OpenViewModels.Count == 4)
                            this.AddFinishUC();
                    }
                }
                return true;
            }
            return false;
        }

        private bool GetPageAfterFinish()
        {
            if (this.SelectedOpenViewModel is FinishVM)
            {
                this.ExportKonfig.FilePath = ((FinishVM)this.SelectedOpenViewModel).FullPath;
                return true;
            }
            return false;
        }

        private void AddFormatUserControl(ExportFormat Format)
        {
            if (this.OpenViewModels.Count == TimeSelector + 1) // == 3
            {
                switch (Format)
                {
                    case ExportFormat.CSV:
                        CSVPropertySelectorVM csvSelectorVM = new CSVPropertySelectorVM(this.csvProperties, !(this.csvProperties.HeaderKonfiguration == HeaderKonfig.All || this.csvProperties.HeaderKonfiguration == HeaderKonfig.None || this.csvProperties.HeaderKonfiguration == HeaderKonfig.Name || this.csvProperties.HeaderKonfiguration == HeaderKonfig.Name)); //Define Custom
                        this.CSVPropertySelector_HeaderChanged(this, new HeaderChangedEventArgs((this.csvProperties.HeaderKonfiguration == HeaderKonfig.All || this.csvProperties.HeaderKonfiguration == HeaderKonfig.None || this.csvProperties.HeaderKonfiguration == HeaderKonfig.Name || this.csvProperties.HeaderKonfiguration == HeaderKonfig.Name) ? HeaderKonfig.All : (HeaderKonfig)int.MaxValue));//Initial Custom-Header
                        csvSelectorVM.HeaderChanged += this.CSVPropertySelector_HeaderChanged;
                        this.AddUserControl(new CSVPropertySelectorV(), csvSelectorVM);
                        break;
                    case ExportFormat.TDMS:
                        this.AddUserControl(new TDMSPropertySelectorV(), new TDMSPropertySelectorVM(this.tdmsProperties));
                        break; 
                    case ExportFormat.DAT:
                        this.AddUserControl(new DATPropertySelectorV(), new DATPropertySelectorVM(this.datProperties));
                        break; 
                    case ExportFormat.BIN:
                        BINPropertySelectorVM selectorVM = new BINPropertySelectorVM(this.binProperties, this.binProperties.Header != HeaderKonfig.StandardBIN);
                        this.BINPropertySelector_StandardHeaderChanged(this, new BoolEventArgs(this.binProperties.Header == HeaderKonfig.StandardBIN));//Initial Custom-Header
                        selectorVM.StandardHeaderChanged += this.BINPropertySelector_StandardHeaderChanged;
                        this.AddUserControl(new BINPropertySelectorV(), selectorVM);
                        break; 
                }
            }
        }

        private void AddFinishUC()
        {
            switch (this.ExportKonfig.Format)
            {
                case ExportFormat.CSV:
                    this.AddUserControl(new FinishV(), new CSVFinishVM(this.ExportKonfig));
                    break;
                case ExportFormat.TDMS:
                    this.AddUserControl(new FinishV(), new TDMSFinishVM(this.ExportKonfig));
                    break;
                case ExportFormat.DAT:
                    this.AddUserControl(new FinishV(), new DATFinishVM(this.ExportKonfig));
                    break;
                case ExportFormat.BIN:
                    this.AddUserControl(new FinishV(), new BINFinishVM(this.ExportKonfig));
                    break;
                case ExportFormat.SVD:
                    this.AddUserControl(new FinishV(), new SVDFinishVM(this.ExportKonfig));
                    break;
                default:
                    break;

            }
        }
        #endregion

        #region Events

        private void OnSelectedChannelsChanged(ScopeViewControlChannel[] added, ScopeViewControlChannel[] removed, ScopeViewControlChannel[] contained)
        {
            if(this.SelectedChannelsChanged != null)
            {
                this.SelectedChannelsChanged(this, new EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>(contained, added, removed));
            }
        }

        private void CSVPropertySelector_HeaderChanged(object sender, HeaderChangedEventArgs e)
        {
            this.CustomCSVHeader = e.Header == (HeaderKonfig)int.MaxValue;
        }

        private void BINPropertySelector_StandardHeaderChanged(object sender, BoolEventArgs e)
        {
            this.CustomBINHeader = !e.Value;
        }

        #endregion
    }

    class SelectedChannelChangedEventArgs : EventArgs
    {
        public SelectedChannelChangedEventArgs(ScopeViewControlChannel[] added, ScopeViewControlChannel[] removed, ScopeViewControlChannel[] total)
        {
            this.Added = added;
            this.Removed = removed;
            this.Total = total;
        }

        public ScopeViewControlChannel[] Added { get; private set; }
        public ScopeViewControlChannel[] Removed { get; private set; }
        public ScopeViewControlChannel[] Total { get; private set; }
    }
}
