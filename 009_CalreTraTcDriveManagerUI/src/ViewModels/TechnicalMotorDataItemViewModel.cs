/*
 * Builds one display row for a motor datasheet parameter, in the same way as the brake resistor
 * row. Several names hold a number that is turned into an enum member name for display. Table
 * items are already numeric, and the plot is shown from two points on. The constructor must run
 * init after storing the parameter, because init reads only that field. Clone copies the finished
 * display state, not the parameter.
 */
using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Globalization;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// ViewModel entspricht in der Regel einem Parameter vom Typ <seealso cref="DSParameterType"/>.
    /// </summary>
    public class TechnicalMotorDataItemViewModel : BaseTechnicalDataItemViewModel
    {
        protected DSParameterType para;
        public TechnicalMotorDataItemViewModel(DSParameterType para) : base()
        {
            this.para = para;
            // A null parameter or a scalar Data value without a table counts as a simple value; a
            // table makes it false.
            IsSimpleValue = para==null || (para.Data !=null && para.DataTable==null);
            init();
        }

        public TechnicalMotorDataItemViewModel() : base()
        {

        }

        public DSParameterType ParaData
        {
            get
            {
                return para;
            }
        }

        protected override void init()
        {
            if (para != null)
            {
                // The comment text is preferred; otherwise the enum name of the parameter is used.
                Description = para.Comment != null ? para.Comment.Value : para.Name.ToString();


                if (para.Data != null)
                {

                    string unitSI = DataSheetDataHelper.GetDisplayUnitInSymbol(para.Data.unitSiNumerator, para.Data.unitSiDenominator);

                    // Empty unit text shows the bare name with no trailing space.
                    SymbolWithUnit = !string.IsNullOrEmpty(unitSI) ? $"{para.Name} {unitSI}" : para.Name.ToString();
                    Value = para.Data.Value;




                    // The number is truncated to int and looked up with Enum.GetName. For example,
                    // 2.0 gives the member whose value is 2, while a number matching no member
                    // gives null, so Value becomes null.
                    if (para.Name == DataNameType.BrakeType)
                    {
                        var brakeType = DMUtil.GetDoubleValue(para.Data);
                        if (brakeType.HasValue)
                        {
                            Value = Enum.GetName(typeof(BrakeTypeType), (int)brakeType.Value);
                        }
                    }
                    if (para.Name == DataNameType.ConstrType)
                    {
                        var constrType = DMUtil.GetDoubleValue(para.Data);
                        if (constrType.HasValue)
                        {
                            Value = Enum.GetName(typeof(ConstrTypeType), (int)constrType.Value);
                        }
                    }
                    // From here on, each conversion sits in a try with an empty catch, so any
                    // exception leaves Value as the raw Data text.
                    if (para.Name == DataNameType.TempSensorCon)
                    {
                        try
                        {
                            var tempSensorCon = DMUtil.GetDoubleValue(para.Data);
                            if (tempSensorCon.HasValue)
                            {
                                Value = DMUtil.GetXmlEnumName<TempSensorConEnum>((TempSensorConEnum)tempSensorCon.Value);
                            }
                        }
                        catch (Exception) { }
                    }
                    if (para.Name == DataNameType.TempSensorType)
                    {
                        try
                        {
                            var tempSensorMaxValue = DMUtil.GetDoubleValue(para.Data);
                            if (tempSensorMaxValue.HasValue)
                            {
                                Value = DMUtil.GetXmlEnumName<TempSensorTypeEnum>((TempSensorTypeEnum)tempSensorMaxValue.Value);
                            }
                        }
                        catch (Exception) { }
                    }
                    if (para.Name == DataNameType.FeedbackMotorPhaseSeq)
                    {
                        try
                        {
                            var FeedbackCommutationMode = DMUtil.GetDoubleValue(para.Data);
                            if (FeedbackCommutationMode.HasValue)
                            {
                                Value = DMUtil.GetXmlEnumName<FbCommutationModeEnum>((FbCommutationModeEnum)FeedbackCommutationMode.Value);
                            }
                        }
                        catch (Exception) { }
                    }
                    if (para.Name == DataNameType.FeedbackControl)
                    {
                        try
                        {
                            var feedbackControlValue = DMUtil.GetDoubleValue(para.Data);
                            if (feedbackControlValue.HasValue)
                            {
                                Value = DMUtil.GetXmlEnumName<FeedbackConEnum>((FeedbackConEnum)feedbackControlValue.Value);
                            }
                        }
                        catch (Exception) { }
                    }
                    if (para.Name == DataNameType.NamePlate)
                    {
                        try
                        {
                            var namePlateFeedBackValue = DMUtil.GetDoubleValue(para.Data);
                            if (namePlateFeedBackValue.HasValue)
                            {
                                Value = DMUtil.GetXmlEnumName<NamePlateEnum>((NamePlateEnum)namePlateFeedBackValue.Value);
                            }
                        }
                        catch (Exception) { }
                    }







                }

                // Only a pair of tables is handled, the first as X and the second as Y.
                if (para.DataTable != null && para.DataTable.Length == 2)
                {
                    ParameterTypeDataTable dataTableX = para.DataTable[0];
                    ParameterTypeDataTable dataTableY = para.DataTable[1];

                    string unitXSI = DataSheetDataHelper.GetDisplayUnitInSymbol(dataTableX.unitSiNumerator, dataTableX.unitSiDenominator);
                    string unitYSI = DataSheetDataHelper.GetDisplayUnitInSymbol(dataTableY.unitSiNumerator, dataTableY.unitSiDenominator);

                    // The SI units go to the diagram axes unchanged; unlike the brake resistor
                    // row, no name gets special units.
                    CharacteristicDiagram.setUnit(new Tuple<string, string>(unitXSI, unitYSI));


                    SymbolWithUnit = para.Name.ToString();
                    // At least one unit must be non-empty; an empty unit leaves an empty slot, for
                    // example "Name(, unit)".
                    if (!string.IsNullOrEmpty(unitXSI) || !string.IsNullOrEmpty(unitYSI))
                    {
                        SymbolWithUnit = SymbolWithUnit + string.Format("({0}, {1})", unitXSI, unitYSI);
                    }

                    // Missing or unequal item arrays skip both plotting and the value text.
                    if (dataTableX.item != null && dataTableY.item != null && dataTableX.item.Length == dataTableY.item.Length)
                    {
                          // A single-point table still fills Value but hides the plot.
                          CharacteristicDiagram.PlotVisible = dataTableX.item.Length > 1;

                          // The items are already doubles; ToArray gives the diagram its own copy.
                          double[] dataX = dataTableX.item.ToArray();
                          double[] dataY = dataTableY.item.ToArray();

                          CharacteristicDiagram.setDiagramSize(200, 150);
                          CharacteristicDiagram.setData(new Vector(dataX), new Vector(dataY));
                          CharacteristicDiagram.RefreshPlot();

                          for (int i = 0; i < dataX.Length; i++)
                          {
                              // The pairs are appended after any scalar value, formatted with the
                              // invariant culture so decimals use a dot. For example, X {1,2} and
                              // Y {3,4} give "(1,3)(2,4)".
                              Value += string.Format(CultureInfo.InvariantCulture, "({0},{1})", dataX[i], dataY[i]);
                          }
                    }
                }




            }
        }

        /// <summary>
        /// The clone copies the display properties and a cloned diagram, but not the parameter, so
        /// its ParaData is null; init is not run again.
        /// </summary>
        public TechnicalMotorDataItemViewModel Clone()
        {
            TechnicalMotorDataItemViewModel clone = new TechnicalMotorDataItemViewModel();
            clone.IsSimpleValue = IsSimpleValue;
            clone.Description = Description;
            clone.SymbolWithUnit = SymbolWithUnit;
            clone.Value = Value;
            clone.CharacteristicDiagram = CharacteristicDiagram.Clone();

            return clone;
        }
    }
}
