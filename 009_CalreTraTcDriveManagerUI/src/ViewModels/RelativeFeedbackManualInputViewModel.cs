/*
 * Drives a form for typing in a relative-position feedback device by hand. InitResetManualInputs
 * replaces the parameter collection with fresh rows for vendor, order code, interfaces, kind,
 * power supply and power-up delay, plus a rotary- or linear-specific resolution and speed. It
 * prefills these rows from a given feedback only when that feedback matches the chosen kind and
 * interfaces, then calls RefreshView to rebuild the editor list. Validate checks the editable rows
 * and marks the editors that fail. TryGetInputDMFeedbackType turns the entered values into a
 * manual-input DMFeedbackType. Validate looks up editors in MDEditors, so it relies on RefreshView
 * having run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using static Privalix.TcDriveCommon.Systems.ParameterDefinition;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class RelativeFeedbackManualInputViewModel : ObservableObject
    {
        /// <summary>
        /// The interface and kind fields are copied into the database type built by
        /// TryGetInputDMFeedbackType; they are not read back from the rows.
        /// </summary>
        private AbsolutePositionInterfaceType absPosIntfType;
        private RelativePositionInterfaceType relPosIntfType;
        private KindType kindType;
        private ManualDataSheetParameterCollection manualDataSheetParaCol;
        public ManualDataSheetParameterCollection ManualDataSheetParaCol {
            get {
                return manualDataSheetParaCol;
            }
        }

        DMFeedbackType initDMFeedback = null;
        /// <summary>
        /// Each call builds a new collection, so earlier entries are discarded. kindType becomes
        /// Item0Rotatory for rotary and Item1Linear otherwise.
        /// </summary>
        public void InitResetManualInputs(DMFeedbackType initDMFeedback, RelativePositionInterfaceType relPosIntfType, bool isRotary)
        {
            this.initDMFeedback = initDMFeedback;
            this.relPosIntfType = relPosIntfType;
            this.kindType = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;
            // Prefilling is allowed only when the given feedback has both a database type and a
            // model, and its rotary flag and both interfaces equal the values in use. Otherwise
            // every row starts empty, at its enum default or at 0.0.
            bool isFditFeedback = (
                initDMFeedback?.DatabaseType != null &&
                initDMFeedback?.FeedbackDatabaseModel != null &&
                initDMFeedback.DatabaseType.IsRotary == isRotary &&
                initDMFeedback.DatabaseType.AbsolutePosInterface == absPosIntfType &&
                initDMFeedback.DatabaseType.RelativePosInterface == relPosIntfType
                );

            // The power supply choices are the XML names of every FeedbackPowerSupplyType member
            // except UNKNOWN.
            List<string> fbPowerTypeList = new List<string>();
            foreach (FeedbackPowerSupplyType fb in Enum.GetValues(typeof(FeedbackPowerSupplyType))) {
                if (fb != FeedbackPowerSupplyType.UNKNOWN) {
                    fbPowerTypeList.Add(DMUtil.GetXmlEnumName<FeedbackPowerSupplyType>(fb));
                }
            }
            manualDataSheetParaCol = new ManualDataSheetParameterCollection();
            string vendorName = isFditFeedback ? initDMFeedback?.DatabaseType?.VendorName : null;
            this.manualDataSheetParaCol.EnsureTextItemWrapper(FeedbackDataNameType.Vendor.ToString(), "Vendor",
                vendorName, 0);
            string orderCode = isFditFeedback ? initDMFeedback?.DatabaseType?.OrderCode : null;
            this.manualDataSheetParaCol.EnsureTextItemWrapper(FeedbackDataNameType.OrderCode.ToString(), "Order code",
                orderCode, 0);

            // The interface and kind rows list the enum member names and start at the current
            // field values, also as member names.
            this.manualDataSheetParaCol.EnsureEnumItemWrapper(FeedbackDataNameType.AbsolutePositionInterface.ToString(),
                "Absolute position interface", new List<string>(Enum.GetNames(typeof(AbsolutePositionInterfaceType))) { }, absPosIntfType.ToString(), 0);
            this.manualDataSheetParaCol.EnsureEnumItemWrapper(FeedbackDataNameType.RelativePositionInterface.ToString(), "Relative position interface",
                new List<string>(Enum.GetNames(typeof(RelativePositionInterfaceType))) { }, relPosIntfType.ToString(), 0);
            this.manualDataSheetParaCol.EnsureEnumItemWrapper(FeedbackDataNameType.Kind.ToString(), "Kind",
                new List<string>(Enum.GetNames(typeof(KindType))) { }, kindType.ToString(), 0);
            // Without a matching model or power data, the power supply starts at the enum default,
            // converted to its XML name like the list entries.
            FeedbackPowerSupplyType powersupply = isFditFeedback && initDMFeedback?.FeedbackDatabaseModel?.PowerManagement != null ?
                initDMFeedback.FeedbackDatabaseModel.PowerManagement.PowerSupply : default(FeedbackPowerSupplyType);
            string powerSupply = DMUtil.GetXmlEnumName<FeedbackPowerSupplyType>(powersupply);
            this.manualDataSheetParaCol.EnsureEnumItemWrapper(FeedbackDataNameType.PowerManagement_PowerSupply.ToString(), "Power supply",
                fbPowerTypeList, powerSupply, 0);
            // Doubles are taken in SI units through ValueInSI; a missing value becomes 0.0, which
            // Validate later rejects.
            double delayTimeAfterPowerUp = isFditFeedback && initDMFeedback?.FeedbackDatabaseModel?.PowerManagement?.DelayTimeAfterPowerUp != null ?
                initDMFeedback.FeedbackDatabaseModel.PowerManagement.DelayTimeAfterPowerUp.ValueInSI : 0.0;
            this.manualDataSheetParaCol.EnsureDoubleItemWrapper(FeedbackDataNameType.PowerManagement_DelayTimeAfterPowerUp.ToString(),
                "Delay time after power up", UnitType.TIME, delayTimeAfterPowerUp, 0);

            // Rotary devices get a signal period count per rotation (scalar) and a
            // rotational-velocity speed. Linear devices get a length per signal period (position)
            // and a linear velocity. Both cases use the same speed property name, so there is a
            // single speed row either way.
            if (isRotary) {
                double signalPeriodPerRotation = isFditFeedback && initDMFeedback?.FeedbackDatabaseModel?.RelativePositionData?.ResolutionPerRotation != null ?
                    initDMFeedback.FeedbackDatabaseModel.RelativePositionData.ResolutionPerRotation.ValueInSI : 0.0;
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(FeedbackDataNameType.RelativePositonData_ResolutionPerRotation.ToString(),
                    "Signal period per rotation", UnitType.SCALAR, signalPeriodPerRotation, 0);
                double maxConOpSpeed = isFditFeedback && initDMFeedback?.FeedbackDatabaseModel?.MaxContinousOperationSpeed != null ?
                    initDMFeedback.FeedbackDatabaseModel.MaxContinousOperationSpeed.ValueInSI : 0.0;
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(FeedbackDataNameType.MaxContinousOperationSpeed.ToString(),
                    "Max continous operation speed", UnitType.ROT_VELOCITY, maxConOpSpeed, 0);
            } else {/*Linear case*/
                double lengthPerSignalPeriod = isFditFeedback && initDMFeedback?.FeedbackDatabaseModel?.RelativePositionData?.LengthPerSignalPeriod != null ?
                    initDMFeedback.FeedbackDatabaseModel.RelativePositionData.LengthPerSignalPeriod.ValueInSI : 0.0;
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(FeedbackDataNameType.RelativePositonData_LengthPerSignalPeriod.ToString(),
                    "Length per signal period", UnitType.POSITION, lengthPerSignalPeriod, 0);
                double maxConOpSpeed = isFditFeedback && initDMFeedback?.FeedbackDatabaseModel?.MaxContinousOperationSpeed != null ?
                    initDMFeedback.FeedbackDatabaseModel.MaxContinousOperationSpeed.ValueInSI : 0.0;
                this.manualDataSheetParaCol.EnsureDoubleItemWrapper(FeedbackDataNameType.MaxContinousOperationSpeed.ToString(),
                    "Max continous operation speed", UnitType.VELOCITY, maxConOpSpeed, 0);
            }
            RefreshView();
        }

        /// <summary>
        /// Returns the Data value of the first parameter named dt whose data is of visibleString
        /// type. Returns an empty string when the list is null or holds no such parameter.
        /// </summary>
        protected string GetInitText(FeedbackDataNameType dt, List<FeedbackParameterType> initDatabaseParameters)
        {
            if (initDatabaseParameters != null) {
                FeedbackParameterType fbType = initDatabaseParameters.FirstOrDefault(p => p.Name == dt);
                if (fbType != null && fbType.Data != null && fbType.Data.type == DataTypeType.visibleString) {
                    return fbType.Data.Value;
                }
            }
            return String.Empty;
        }

        #region Properties
        public ObservableCollection<MDEditorViewModel> MDEditors { get; private set; }

        /// <summary>
        /// Creates the editor collection on first use and refills it in item order. Interface rows,
        /// the kind row and every INTERGER row get no editor; text editors get a value column width
        /// of 160.
        /// </summary>
        internal virtual void RefreshView()
        {
            if (this.MDEditors == null) {
                this.MDEditors = new ObservableCollection<MDEditorViewModel>();
            }
            this.MDEditors.Clear();
            foreach (var item in manualDataSheetParaCol.ItemWrappers) {
                if (item.ParaDef.propertyName == FeedbackDataNameType.AbsolutePositionInterface.ToString() ||
                    item.ParaDef.propertyName == FeedbackDataNameType.RelativePositionInterface.ToString() ||
                    item.ParaDef.propertyName == FeedbackDataNameType.Kind.ToString() ||
                    item.ParaDef.paramType == ParameterType.INTERGER
                    ) {
                    continue;
                }
                MDEditorViewModel newItem = MDEditorViewModel.createEditor(item.ParaDef, manualDataSheetParaCol, item.ConfigMode, item.ParaDef.unit, MDEditorViewModel.DriveUnitGroup.Normal);
                newItem.Comment = item.Comment;
                MDEditors.Add(newItem);
                if (item.ParaDef.paramType == ParameterDefinition.ParameterType.TEXT) {
                    newItem.ColValueInUnitWidth = 160;
                }
            }
        }

        #endregion
        /// <summary>
        /// Only rows with ConfigMode 0 are checked, and each failure counts as a warning; the
        /// result is true only when there are no warnings. An exception ends the loop silently, so
        /// the result then reflects only the rows checked before it.
        /// </summary>
        internal virtual bool Validate()
        {
            int cntWarning = 0;
            int cntError = 0;
            try {
                foreach (var item in manualDataSheetParaCol.ItemWrappers) {
                    if (item.ConfigMode == 0) {// editable
                         bool errorFlag = false;
                        string errorMsg = String.Empty;
                        var paradef = item.ParaDef;
                        if (paradef.paramType == ParameterType.INTERGER) {
                        } else {
                            if (paradef.paramType == ParameterType.TEXT) {
                                // The assignment inside the condition both sets the flag and tests
                                // it. Only one type branch applies per row, so the flag is not
                                // overwritten.
                                if (errorFlag = String.IsNullOrEmpty(manualDataSheetParaCol.GetTextParameter(paradef.propertyName))) {
                                    errorMsg = Culture.Strings.Value_should_not_be_empty;
                                }
                            }
                            if (paradef.paramType == ParameterType.FLOATING_POINT) {
                                // Zero or any negative value fails, since both are at or below
                                // double.Epsilon. For example, the 0.0 default of an unfilled row
                                // fails, while 0.001 passes.
                                if (errorFlag = manualDataSheetParaCol.GetParameter(paradef.propertyName) <= double.Epsilon) {
                                    errorMsg = Culture.Strings.Value_should_be_greater_than_0;
                                }
                            }
                            // The interface and kind rows hold the dialog's choice and are not shown; their
                            // first members (no absolute interface, rotary) are valid choices.
                            if (paradef.paramType == ParameterType.ENUMERATION && this.MDEditors.Any(e => e.Name == paradef.propertyName)) {
                                // Only enumerations with a visible editor reach this test, which
                                // fails for an integer value of 0 or less.
                                if (errorFlag = manualDataSheetParaCol.GetIntParameter(paradef.propertyName) <= 0) {
                                    errorMsg = Culture.Strings.Value_should_be_greater_than_0;
                                }
                            }
                            if (errorFlag) {
                                cntWarning++;
                                MDEditorViewModel foundEditor = null;
                                // The message goes to the editor whose Name equals the row's
                                // property name; a failing row without an editor still counts as a
                                // warning.
                                foundEditor = this.MDEditors.FirstOrDefault(e => e.Name == paradef.propertyName);
                                if (foundEditor != null) {
                                    foundEditor.ErrorInfo = errorMsg;
                                }
                            }
                        }
                    }
                }
            } catch (Exception) {
            }
            return cntWarning == 0 && cntError == 0;
        }

        /// <summary>
        /// Returns false with a null result when the collection yields no parameters. It also
        /// returns false when building fails, after showing the exception text in a message box
        /// over the main window.
        /// </summary>
        internal bool TryGetInputDMFeedbackType(out DMFeedbackType selFeedback)
        {
            try {
                List<FeedbackParameterType> fisFeedbackTypeList = manualDataSheetParaCol.GetFeedbackParameterTypeList();
                if (fisFeedbackTypeList != null && fisFeedbackTypeList.Count > 0) {
                    // These keys match the names given to the vendor and order code rows, which
                    // are the member names FeedbackDataNameType.Vendor and OrderCode.
                    string vendorName = manualDataSheetParaCol.GetTextParameter("Vendor");
                    string orderCode = manualDataSheetParaCol.GetTextParameter("OrderCode");
                    // The device is flagged as manual input. Its kind and interfaces come from the
                    // fields set at initialization, and the full parameter list is kept as its
                    // database parameters.
                    selFeedback = new DMFeedbackType() {
                        IsManualInput = true,
                        DatabaseType = new FeedbackType {
                            OrderCode = orderCode,
                            VendorName = vendorName,
                            IsRotary = kindType == KindType.Item0Rotatory,
                            AbsolutePosInterface = absPosIntfType,
                            RelativePosInterface = relPosIntfType
                        },
                        DatabaseParameters = fisFeedbackTypeList
                    };
                    return true;
                }
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.ToString());
            }
            selFeedback = null;
            return false;
        }
    }
}
