/*
 * Compares the brake settings of one block of an inverter channel across four sources and lets the
 * user copy one of them into the channel. Init reads the configured brake from the channel, the
 * brake in the drive's startup list and the matching motor from the motor pool, stores each as a
 * source with SetType, then runs Compare. RefreshOnlineType adds the values active on a live drive
 * and patches only the online column of the existing rows. TakeOver writes a chosen source's brake
 * into the channel after a confirmation dialog, then refreshes the surrounding view.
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
    public class CheckMotorBrakeConfig : CheckSoftwareItem, ICheckSoftwareConfig<DMBrakeType>
    {
        /// <summary>
        /// These fields are set only when the view model has a DriveLogic; otherwise tcLogic and
        /// drvChn stay null, Init returns false and RefreshOnlineType does nothing.
        /// </summary>
        TwinCATLogic tcLogic;
        /// <summary>
        /// Offline parameter list, read once in the constructor and passed to every brake read from
        /// the drive.
        /// </summary>
        List<ParaData> _parameters = null;
        CheckSoftwareConfigViewModel checkSoftwareConfigViewModel;
        DriveLogic drvLogic;
        DMInverterChannelType drvChn;
        /// <summary>
        /// Index into drvChn.Block selecting the block whose brake is checked.
        /// </summary>
        int nBlock;

        

        #region Constructor
        public CheckMotorBrakeConfig(CheckSoftwareConfigViewModel checkSoftwareConfigViewModel, int nBlock) : base(CheckTypeEnum.MotorBrake)
        {
            this.checkSoftwareConfigViewModel = checkSoftwareConfigViewModel;
            drvLogic = checkSoftwareConfigViewModel.DrvLogic;
            if(drvLogic != null)
            {
                tcLogic = checkSoftwareConfigViewModel.TcLogic;
                // drvChn is null when the selected tree node is not an inverter channel, which
                // disables the checks just as a missing DriveLogic does.
                drvChn = checkSoftwareConfigViewModel.DrvTree as DMInverterChannelType;
                this.nBlock = nBlock;
                _parameters = tcLogic.GetOfflineParameterlist();
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when the three offline sources were gathered and compared; any
        /// exception is caught and reported as false.
        /// </summary>
        internal override async Task<bool> Init()
        {
            try
            {
                if (tcLogic != null && drvChn != null)
                {
                    var configuratedDMBrakeMotor = GetConfiguratedWorkMotorBrakeType();

                    var startUpListMotor = await tcLogic.TryGetChannelMotorBrakeFromDrive(drvChn, nBlock, _parameters, WhichValue.Startuplist);

                    DMBrakeType databaseMotorBrake = null;

                    // The database source exists only if the configured brake names a database
                    // motor. The data sheet is found by the mounted motor order code, then the
                    // motor inside it by the order code.
                    if(configuratedDMBrakeMotor != null && configuratedDMBrakeMotor.DatabaseType != null )
                    {
                        var motorDataSheet = Pool<MotorDataSheet, MotorPool>.Instance.LookupMotorDataSheet(configuratedDMBrakeMotor.DatabaseType.MountedMotorOrderCode);
                        if(motorDataSheet != null)
                        {
                            var dbMotor = motorDataSheet.Motors.FirstOrDefault(m => m.OrderCode == configuratedDMBrakeMotor.DatabaseType.OrderCode);
                            if(dbMotor != null)
                            {
                                var brake = new DSBrakeType(dbMotor);
                                databaseMotorBrake = new DMBrakeType();
                                databaseMotorBrake.DatabaseType = brake;
                                databaseMotorBrake.DatabaseParameters = DriveLogic.GetBrakeDatabaseParameters(DriveLogic.GetDatabaseParameters(dbMotor));

                                // The brake type is read from the database parameters as a number
                                // and cast through int to the enum, e.g. a value of 1.0 becomes
                                // (BrakeTypeType)1. If the parameter is missing or not numeric,
                                // NoBrake is kept.
                                var dbp = databaseMotorBrake.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                                var brakeType = BrakeTypeType.NoBrake;
                                if(dbp != null && dbp.Data != null)
                                {
                                    double? dTmp = DMUtil.GetDoubleValue(dbp.Data);
                                    if(dTmp != null)
                                    {
                                        brakeType = (BrakeTypeType)((int)((double)dTmp));
                                    }
                                }
                                brake.BrakeType = brakeType;
                            }
                        }
                    }

                    // All three offline sources are stored before Compare runs, because Compare
                    // builds its rows from whichever sources are set at that moment.
                    SetType(this, configuratedDMBrakeMotor, CompareSourceEnum.ScanedOrSelected);
                    SetType(this, startUpListMotor, CompareSourceEnum.Startuplist);
                    SetType(this, databaseMotorBrake, CompareSourceEnum.Database);

                    Compare();
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        internal override async Task RefreshOnlineType()
        {
            try
            {
                if (tcLogic != null && drvChn != null)
                {
                    DMBrakeType onlineMotorBrake = null;

                    // Online values are read only while the drive reports itself online; otherwise
                    // the online source is left unchanged.
                    if (checkSoftwareConfigViewModel.DrvData.Status.IsDriveOnline)
                    {
                        // WhichValue.SetValue reads the values currently active on the drive,
                        // unlike Init, which reads the startup list.
                        onlineMotorBrake = await tcLogic.TryGetChannelMotorBrakeFromDrive(drvChn, nBlock, _parameters, WhichValue.SetValue);
                        SetType(this, onlineMotorBrake, CompareSourceEnum.Online);
                        // Existing rows only get their online column filled here; the rows are not
                        // rebuilt, so the other columns keep their values.
                        if (onlineMotorBrake != null && this.CompareResultItems != null)
                        {
                            this.RefreshCompareResultItemsOnlineData();
                        }
                    }
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Writes the online column of existing rows and adds no new ones. A parameter without a
        /// matching row, for instance one absent from the source Compare used, is skipped.
        /// </summary>
        internal override void RefreshCompareResultItemsOnlineData()
        {
            if (this.OnlineType != null)
            {
                // An order code row exists only when Compare found no OrderCode parameter, so its
                // value is taken from the online brake's database type instead.
                if (this.OnlineType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.OrderCode) == null)
                {
                    var oc = this.CompareResultItems.FirstOrDefault(r => r.Name == DataNameType.OrderCode.ToString());
                    if (oc != null)
                    {
                        oc.OnlineData = this.OnlineType != null && this.OnlineType.DatabaseType != null ? this.OnlineType.DatabaseType.OrderCode : "";
                    }
                }

                for (int i = 0; i < this.OnlineType.DatabaseParameters.Count; i++)
                {
                    string nameStr = this.OnlineType.DatabaseParameters[i].Name.ToString();
                    // Uses the same CheckNameAndUnit call as Compare, so the possibly rewritten
                    // name matches the row names Compare created.
                    if (this.CheckNameAndUnit(this.OnlineType.DatabaseParameters[i], ref nameStr))
                    {
                        var item = this.CompareResultItems.FirstOrDefault(r => r.Name == nameStr);
                        if (item != null)
                        {
                            item.OnlineData = this.GetDataString(this.OnlineType.DatabaseParameters[i].Name, CompareSourceEnum.Online);
                        }
                    }
                }
            }
        }

        private DMBrakeType GetConfiguratedWorkMotorBrakeType()
        {
            DMBrakeType brake = null;
            if(drvChn != null && drvChn.Block != null)
            {
                if(drvChn.Block.Count > nBlock)
                {
                    var b = drvChn.Block[nBlock];
                    if(b != null && b.Brake !=  null && b.Brake.DatabaseType != null)
                    {
                        brake = b.Brake;
                    }
                }
            }
            return brake;
        }

        /// <summary>
        /// Rebuilds every row from scratch. Parameter names come from the first source that is set,
        /// in the order configured, startup list, database, online. For example, with no configured
        /// brake but a startup list brake, the startup list decides which rows appear, and each row
        /// still shows all four sources' values.
        /// </summary>
        internal override void Compare()
        {
            this.CompareResultItems.Clear();

            var dmBrakeType = this.ConfiguredType;
            if(dmBrakeType == null)
            {
                dmBrakeType = this.StartuplistType;
            }
            if (dmBrakeType == null)
            {
                dmBrakeType = this.DatabaseType;
            }
            if (dmBrakeType == null)
            {
                dmBrakeType = this.OnlineType;
            }

            if (dmBrakeType != null)
            {
                // When the leading source has no OrderCode parameter, a separate order code row is
                // added, filled from each source's database type, with an empty string where a
                // source or its database type is missing.
                if (dmBrakeType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.OrderCode) == null)
                {
                    CompareResultItem citem = new CompareResultItem(this, false);
                    citem.Name = DataNameType.OrderCode.ToString();
                    citem.ConfiguredData = this.ConfiguredType != null && this.ConfiguredType.DatabaseType != null ? this.ConfiguredType.DatabaseType.OrderCode : "";
                    citem.StartuplistData = this.StartuplistType != null && this.StartuplistType.DatabaseType != null ? this.StartuplistType.DatabaseType.OrderCode : "";
                    citem.DatabaseData = this.DatabaseType != null && this.DatabaseType.DatabaseType != null ? this.DatabaseType.DatabaseType.OrderCode : "";
                    citem.OnlineData = this.OnlineType != null && this.OnlineType.DatabaseType != null ? this.OnlineType.DatabaseType.OrderCode : "";
                    this.CompareResultItems.Add(citem);
                }

                for (int i = 0; i < dmBrakeType.DatabaseParameters.Count; i++)
                {
                    string nameStr = dmBrakeType.DatabaseParameters[i].Name.ToString();
                    // Only parameters accepted by CheckNameAndUnit become rows; its ref argument
                    // can change the displayed row name.
                    if (CheckNameAndUnit(dmBrakeType.DatabaseParameters[i], ref nameStr))
                    {
                        CompareResultItem citem = new CompareResultItem(this, false);
                        citem.Name = nameStr;
                        citem.ConfiguredData = GetDataString(dmBrakeType.DatabaseParameters[i].Name, CompareSourceEnum.ScanedOrSelected);
                        citem.StartuplistData = GetDataString(dmBrakeType.DatabaseParameters[i].Name, CompareSourceEnum.Startuplist);
                        citem.DatabaseData = GetDataString(dmBrakeType.DatabaseParameters[i].Name, CompareSourceEnum.Database);
                        citem.OnlineData = GetDataString(dmBrakeType.DatabaseParameters[i].Name, CompareSourceEnum.Online);
                        CompareResultItems.Add(citem);
                    }
                }
            }
            
        }
        
        /// <summary>
        /// Returns the plain value when the parameter has one, otherwise its data table as text,
        /// and an empty string when the source, its parameter list or the named parameter is
        /// missing.
        /// </summary>
        private string GetDataString(DataNameType name, CompareSourceEnum compareSourceEnum)
        {
            var m = GetCompareType(compareSourceEnum);
            if (m != null && m.DatabaseParameters != null)
            {
                var p = m.DatabaseParameters.FirstOrDefault(item => item.Name == name);
                if (p != null)
                {
                    if (p.Data != null)
                    {
                        return p.Data.Value;
                    }
                    else if (p.DataTable != null)
                    {
                        return GetParameterTypeDataTableString(p.DataTable);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false once the brake has been written to the channel and null when the user does
        /// not confirm. With takeAsItIs set the dialog is skipped. The block at nBlock must already
        /// exist in drvChn.Block.
        /// </summary>
        internal static bool? TakeOverMotorBrake(string dialogName, DriveLogic drvLogic, DMInverterChannelType drvChn, int nBlock, DMBrakeType motorBrakeType, CompareSourceEnum compareSourceEnum, bool takeAsItIs)
        {
            bool? ret = null;
            if (takeAsItIs)
            {
                // The channel gets a clone rather than the compared object itself. The
                // notification lets listeners on drvLogic react to the changed channel.
                drvChn.Block[nBlock].Brake = motorBrakeType.Clone();
                drvLogic.NotifyDataContentChanged(drvChn);
                ret = false;
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(string.Format(Strings.Parameters_from_0_for_the_moto, compareSourceEnum));
                sb.AppendLine(Strings.Are_you_sure_to_continue);

                DMSimpleSelectionWindow w = new DMSimpleSelectionWindow();
                w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (!string.IsNullOrEmpty(dialogName))
                {
                    w.Title = dialogName;
                }
                w.lblDescription.Text = sb.ToString();
                w.lblDescription.FontSize = 14;
                // The selection dialog is reduced to a yes/no confirmation by hiding its combo box
                // and check box.
                w.cmbSeletions.Visibility = Visibility.Collapsed;
                w.chkOption.Visibility = Visibility.Collapsed;

                w.ShowDialog();
                // A dialog closed without a result, or with false, leaves ret null, and the
                // channel is not changed.
                if (w.DialogResult.HasValue)
                {
                    if (w.DialogResult.Value)
                    {
                        drvChn.Block[nBlock].Brake = motorBrakeType.Clone();
                        drvLogic.NotifyDataContentChanged(drvChn);
                        ret = false;
                    }
                }
            }
            return ret;
        }
        #region Take over
        /// <summary>
        /// Only the startup list, database and online sources can be taken over. For
        /// ScanedOrSelected the brake stays null and nothing happens.
        /// </summary>
        public override async Task TakeOver(CompareSourceEnum compareSourceEnum)
        {
            DMBrakeType brake = null;
            if (compareSourceEnum == CompareSourceEnum.Startuplist)
            {
                brake = this.StartuplistType;
            }
            if (compareSourceEnum == CompareSourceEnum.Database)
            {
                brake = this.DatabaseType;
            }
            if (compareSourceEnum == CompareSourceEnum.Online)
            {
                brake = this.OnlineType;
            }
            if (brake != null && brake.DatabaseParameters != null)
            {
                if (brake != null)
                {
                    try
                    {
                        var r = TakeOverMotorBrake(this.Name, this.drvLogic, this.drvChn, this.nBlock, brake, compareSourceEnum, false);
                        // A null result means nothing was written. False means the brake was
                        // written, so the whole view is refreshed instead of only this check.
                        if (r != null)
                        {
                            if (r.Value)
                            {
                                this.Compare();
                            }
                            else
                            {
                                await this.checkSoftwareConfigViewModel.RefreshView(TcDMRefreshMode.Normal);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Failed to take over.\r\n" + ex.Message, this.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // The cursor override is cleared on every path, including after an error
                        // message.
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }
        #endregion

        #region ICheckSoftwareConfig<DMBrakeType> Members

        public DMBrakeType ConfiguredType { get; set; }
        public DMBrakeType StartuplistType { get; set; }
        public DMBrakeType DatabaseType { get; set; }
        public DMBrakeType OnlineType { get; set; }

        /// <summary>
        /// Maps a source to its stored brake; any other enum value gives null, which GetDataString
        /// turns into empty strings.
        /// </summary>
        public DMBrakeType GetCompareType(CompareSourceEnum compareSourceEnum)
        {
            DMBrakeType type = null;

            if (compareSourceEnum == CompareSourceEnum.ScanedOrSelected)
            {
                type = this.ConfiguredType;
            }
            if (compareSourceEnum == CompareSourceEnum.Startuplist)
            {
                type = this.StartuplistType;
            }

            if (compareSourceEnum == CompareSourceEnum.Database)
            {
                type = this.DatabaseType;
            }

            if (compareSourceEnum == CompareSourceEnum.Online)
            {
                type = this.OnlineType;
            }

            return type;
        }


        #endregion
    }
}
