/*
 * Gathers a drive's external brake resistor settings from four sources and sets them side by side,
 * one row per parameter. The sources are the drive's configuration, the device's startup list set
 * values, the catalogue entry matching the configured order code, and the device's actual values.
 * The constructor caches the drive logic, root drive and offline parameter list. Init then reads
 * the first three sources, hands each to SetType tagged with its source and builds the rows
 * through Compare. RefreshOnlineType later fills only the online column. TakeOver copies one
 * source back into the drive's configuration after the user confirms a dialog.
 */
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Views;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class CheckBrakeResistorConfig : CheckSoftwareItem, ICheckSoftwareConfig<ExternalBrakeResistorType>
    {
        private TwinCATLogic tcLogic;
        /// <summary>
        /// Offline parameter list, read once in the constructor and passed to every device read and
        /// every DMCalc row helper.
        /// </summary>
        private List<ParaData> _parameters;
        private TcDMDrive dmDrive;

        private CheckSoftwareConfigViewModel checkSoftwareConfigViewModel;
        private DriveLogic drvLogic;

        public CheckBrakeResistorConfig(CheckSoftwareConfigViewModel checkSoftwareConfigViewModel)
            : base(CheckTypeEnum.ExternalBrakeResistor)
        {
            this.checkSoftwareConfigViewModel = checkSoftwareConfigViewModel;
            drvLogic = checkSoftwareConfigViewModel.DrvLogic;
            // Without drive logic, tcLogic, dmDrive and _parameters all stay null, and Init then
            // returns false without reading anything.
            if (drvLogic != null)
            {
                tcLogic = checkSoftwareConfigViewModel.TcLogic;
                dmDrive = IDriveTreeHelper.GetRootDMDrive(checkSoftwareConfigViewModel.DrvTree);
                _parameters = tcLogic.GetOfflineParameterlist();
            }
        }

        internal override async Task<bool> Init()
        {
            try
            {
                // Returns false when the constructor could not resolve the logic or the root
                // drive. Any exception thrown while reading also ends in false through the empty
                // catch.
                if (tcLogic != null && dmDrive != null)
                {
                    ExternalBrakeResistorType configuratedExtBR = GetConfiguratedBrakeResistorType();

                    // Set values from the device's startup list, as opposed to the actual values
                    // read in RefreshOnlineType.
                    ExternalBrakeResistorType startuplistExtBR = await tcLogic.TryGetExternalBrakeResistorFromDevice(dmDrive, _parameters, WhichValue.SetValue);

                    ExternalBrakeResistorType dbExtBR = null;

                    // The catalogue column is only looked up from the configured resistor's order
                    // code, so it stays null when the drive has no configured resistor.
                    if (configuratedExtBR?.DatabaseType != null)
                    {
                        // Finds the first data sheet holding an entry with exactly the same order
                        // code string, then takes that entry from the sheet.
                        BrakeResistancesDataSheet selectedPowerSupplyDatabase = BrakeResistancePool.Instance.DataSheetList.FirstOrDefault(
                            d => d.BrakeResistances.FirstOrDefault(b => b.OrderCode == configuratedExtBR.DatabaseType.OrderCode) != null);
                        if (selectedPowerSupplyDatabase != null)
                        {
                            BrakeResistanceType resistanceType = selectedPowerSupplyDatabase.BrakeResistances.FirstOrDefault(
                                b => b.OrderCode == configuratedExtBR.DatabaseType.OrderCode);
                            if (resistanceType != null)
                            {
                                dbExtBR = new ExternalBrakeResistorType { DatabaseType = resistanceType };
                                // Copies the catalogue parameters into the new object's own
                                // parameter list, so the catalogue column is compared like the
                                // other sources.
                                dbExtBR.DatabaseParameters.AddRange(resistanceType.Parameter);
                            }
                        }
                    }

                    SetType(this, configuratedExtBR, CompareSourceEnum.ScanedOrSelected);
                    SetType(this, startuplistExtBR, CompareSourceEnum.Startuplist);
                    SetType(this, dbExtBR, CompareSourceEnum.Database);
                    // Compare needs all three sources in place, because its rows take their layout
                    // from the first source that is not null.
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
                ExternalBrakeResistorType onlineExtBR = null;
                // When the drive is offline, null is passed on as the online type and the row
                // refresh below is skipped.
                if (checkSoftwareConfigViewModel.DrvData.Status.IsDriveOnline)
                {
                    onlineExtBR = await tcLogic.TryGetExternalBrakeResistorFromDevice(dmDrive, _parameters, WhichValue.ActValue);
                }
                SetType(this, onlineExtBR, CompareSourceEnum.Online);
                if (onlineExtBR != null && CompareResultItems != null)
                {
                    // Only updates rows that already exist, so Compare must have built them first.
                    RefreshCompareResultItemsOnlineData();
                }
            }
            catch
            {
            }
        }

        internal override void RefreshCompareResultItemsOnlineData()
        {
            if (OnlineType != null)
            {
                foreach (BrakeResistanceParameterType brakeResistanceParameter in OnlineType.DatabaseParameters)
                {                    
                    // CheckNameAndUnit may rewrite nameStr. Rows are keyed by the resulting text,
                    // so this lookup matches only because Compare runs the same check.
                    string nameStr = brakeResistanceParameter.Name.ToString();
                    if (CheckNameAndUnit(brakeResistanceParameter.Data, brakeResistanceParameter.DataTable, ref nameStr))
                    {
                        CompareResultItem compareResultItem = CompareResultItems.FirstOrDefault(r => r.Name == nameStr);
                        if(compareResultItem != null)
                        {
                            // Rows whose parameter is missing from the online type keep their
                            // previous online value, and online parameters without a row are
                            // ignored.
                            compareResultItem.OnlineData = GetDataString(brakeResistanceParameter.Name, CompareSourceEnum.Online);
                        }
                    }
                }
                DMCalc dmcAlc = OnlineType.Calc;
                RefreshCompareResultItemsOnlineDataWithDMCalc(dmcAlc, tcLogic, _parameters, this);
            }
        }

        /// <summary>
        /// Hier werden die im aktuellen XML File konfigurierten Einstellungen des BR abgefragt
        /// </summary>
        private ExternalBrakeResistorType GetConfiguratedBrakeResistorType()
        {
            if (dmDrive != null && dmDrive.IsChopper)
            {
                // Only a chopper drive carries an external brake resistor; for any other drive the
                // configured column is null.
                return dmDrive.ExternalBrakeResistor;
            }
            return null;
        }

        internal override void Compare()
        {
            // Cleared first, so a repeated call rebuilds the rows instead of adding duplicates.
            CompareResultItems.Clear();
            // The row layout comes from the first source that exists, in the order configured,
            // startup list, database, online. For example, on a drive that is not a chopper but
            // has a startup list entry, the rows follow the startup list's parameters.
            ExternalBrakeResistorType type = ConfiguredType;
            if (type == null) type = StartuplistType;
            if (type == null) type = DatabaseType;
            if (type == null) type = OnlineType;

            if (type != null)
            {
                foreach (BrakeResistanceParameterType resistor in type.DatabaseParameters)
                {
                    string nameStr = resistor.Name.ToString();
                    if (CheckNameAndUnit(resistor.Data, resistor.DataTable, ref nameStr))
                    {
                        CompareResultItem compareResultItem = new CompareResultItem(this, false);
                        compareResultItem.Name = nameStr;
                        // Each column is filled by name from its own source, so a parameter
                        // missing from a source shows an empty string there.
                        compareResultItem.ConfiguredData = GetDataString(resistor.Name, CompareSourceEnum.ScanedOrSelected);
                        compareResultItem.StartuplistData = GetDataString(resistor.Name, CompareSourceEnum.Startuplist);
                        compareResultItem.DatabaseData = GetDataString(resistor.Name, CompareSourceEnum.Database);
                        compareResultItem.OnlineData = GetDataString(resistor.Name, CompareSourceEnum.Online);
                        CompareResultItems.Add(compareResultItem);
                    }
                }

                DMCalc dmCalc = type.Calc;
                FillCompareResultItemsWithDMCalc(dmCalc, tcLogic, _parameters, this);
            }
        }

        private string GetDataString(BrakeResistanceDataNameType name, CompareSourceEnum compareSourceEnum)
        {
            ExternalBrakeResistorType compareType = GetCompareType(compareSourceEnum);
            if (compareType != null && compareType.DatabaseParameters != null)
            {
                BrakeResistanceParameterType type = compareType.DatabaseParameters.FirstOrDefault(p => p.Name == name);
                if (type != null)
                {
                    // A single value takes priority over a data table when a parameter carries
                    // both.
                    if(type.Data != null)
                    {
                        return type.Data.Value;
                    }
                    else if(type.DataTable != null)
                    {
                        return GetParameterTypeDataTableString(type.DataTable);
                    }                   
                }
            }
            // Also returned when the source is null, the parameter is absent, or it has neither a
            // value nor a table.
            return string.Empty;
        }

        /// <summary>
        /// Uebernahme des ausgelesenen BR in den aktuellen Antrieb
        /// </summary>
        public override async Task TakeOver(CompareSourceEnum compareSourceEnum)
        {
            ExternalBrakeResistorType type = GetCompareType(compareSourceEnum);
            // Without a catalogue type and a parameter list, nothing is taken over and no dialog
            // appears.
            if (type != null && type.DatabaseType != null && type.DatabaseParameters != null)
            {
                try
                {
                    bool writeToDrive = false;

                    // An order code containing both '[' and ']', such as "ABC[xx]", is treated as
                    // a pattern, and the user may type the exact code. An empty code or a code
                    // without brackets is not editable.
                    bool isOrderCodeEditable = !string.IsNullOrEmpty(type.DatabaseType.OrderCode) && (type.DatabaseType.OrderCode.Contains('[') && type.DatabaseType.OrderCode.Contains(']'));
                    StringBuilder sb = new StringBuilder();
                    if(!string.IsNullOrEmpty(type.DatabaseType.OrderCode))
                        sb.AppendLine(string.Format(Strings.Parameters_from_0_for_the_brak, compareSourceEnum, type.DatabaseType.OrderCode));
                    else
                        sb.AppendLine(string.Format(Strings.Parameters_from_0_for_the_brak_1, compareSourceEnum));

                    if (writeToDrive)
                    {
                        sb.AppendLine(Strings.The_device_and_its_controller_);
                        sb.AppendLine();
                    }
                    sb.AppendLine(Strings.Are_you_sure_to_continue);
                    if (isOrderCodeEditable)
                    {
                        sb.AppendLine();
                        sb.Append(Strings.An_exact_order_code_can_be_giv);
                    }

                    DMSimpleSelectionWindow dMSimpleSelectionWindow = new DMSimpleSelectionWindow();
                    dMSimpleSelectionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dMSimpleSelectionWindow.Title = Name;
                    dMSimpleSelectionWindow.lblDescription.Text = sb.ToString();
                    dMSimpleSelectionWindow.lblDescription.FontSize = 14;
                    // The shared dialog is reduced to a message, plus the text box when the code
                    // is editable.
                    dMSimpleSelectionWindow.cmbSeletions.Visibility = Visibility.Collapsed;
                    dMSimpleSelectionWindow.chkOption.Visibility = Visibility.Collapsed;
                    if (isOrderCodeEditable)
                    {
                        dMSimpleSelectionWindow.txtInput.Visibility = Visibility.Visible;
                        dMSimpleSelectionWindow.txtInput.Text = type.DatabaseType.OrderCode;
                    }
                    dMSimpleSelectionWindow.Owner = Application.Current.MainWindow;
                    dMSimpleSelectionWindow.ShowDialog();
                    // Closing or cancelling the dialog leaves DialogResult false or null, and
                    // nothing changes.
                    if (dMSimpleSelectionWindow.DialogResult.HasValue && dMSimpleSelectionWindow.DialogResult.Value)
                    {
                        if (isOrderCodeEditable)
                        {
                            // The entered text is written into a copy of the database type held by
                            // the source object, so the compared column also shows the new code
                            // while the catalogue entry keeps its pattern.
                            type.DatabaseType = type.DatabaseType.Clone();
                            type.DatabaseType.OrderCode = dMSimpleSelectionWindow.txtInput.Text;
                        }

                        if (writeToDrive)
                        {
                            if (drvLogic.SelectExternalBrakeResistor(tcLogic, dmDrive, type) == 0)
                            {
                                drvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(dmDrive, false, false);
                            }
                            // The compared types were read before the resistor changed, so the
                            // whole view reloads from the changed drive.
                            await checkSoftwareConfigViewModel.RefreshView(TcDMRefreshMode.Normal);
                        }
                        else
                        {
                            // Only a chopper drive can hold a resistor configuration. For any
                            // other drive, a confirmed take-over changes nothing and the view is
                            // not refreshed.
                            if (dmDrive.IsChopper)
                            {
                                // A clone is stored so the drive's configuration does not share an
                                // object with the compared source.
                                dmDrive.ExternalBrakeResistor = type.Clone();
                                drvLogic.NotifyDataContentChanged(dmDrive);
                                await checkSoftwareConfigViewModel.RefreshView(TcDMRefreshMode.Normal);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during the dialog or the take-over is shown to the user instead
                    // of being thrown to the caller.
                    MessageBox.Show(Application.Current.MainWindow, Strings.Failed_to_take_over + "\r\n" + ex.Message, Name, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public ExternalBrakeResistorType ConfiguredType { get; set; }
        public ExternalBrakeResistorType StartuplistType { get; set; }
        public ExternalBrakeResistorType DatabaseType { get; set; }
        public ExternalBrakeResistorType OnlineType { get; set; }

        /// <summary>
        /// Maps a source to its stored type. Any enum value not listed below yields null, which
        /// every caller treats as a missing source.
        /// </summary>
        public ExternalBrakeResistorType GetCompareType(CompareSourceEnum compareSourceEnum)
        {
            ExternalBrakeResistorType externalBrakeResistorType = null;
            switch (compareSourceEnum)
            {
                case CompareSourceEnum.ScanedOrSelected:
                    externalBrakeResistorType = ConfiguredType;
                    break;
                case CompareSourceEnum.Startuplist:
                    externalBrakeResistorType = StartuplistType;
                    break;
                case CompareSourceEnum.Database:
                    externalBrakeResistorType = DatabaseType;
                    break;
                case CompareSourceEnum.Online:
                    externalBrakeResistorType = OnlineType;
                    break;
            }
            return externalBrakeResistorType;
        }
    }
}
