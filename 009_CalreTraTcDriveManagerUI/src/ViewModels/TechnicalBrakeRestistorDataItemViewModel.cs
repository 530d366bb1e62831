/*
 * Builds one display row for a brake resistor parameter. The constructor stores the parameter,
 * decides IsSimpleValue and then runs init. init fills Description, SymbolWithUnit and Value from
 * a scalar Data value. If there is a pair of data tables, init also sets the diagram units, labels
 * the symbol, plots the points and appends them to Value as text. The parameterless constructor
 * skips init, so every display property except the diagram stays unset.
 */
using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Globalization;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class TechnicalBrakeRestistorDataItemViewModel : BaseTechnicalDataItemViewModel
    {
        protected BrakeResistanceParameterType para;
        public TechnicalBrakeRestistorDataItemViewModel(BrakeResistanceParameterType para) : base()
        {
            this.para = para;
            // Example: Data set and DataTable null gives true; Data and DataTable both set gives
            // false. A null parameter also counts as a simple value.
            IsSimpleValue = para == null || (para.Data != null && para.DataTable == null);
            init();
        }
        public TechnicalBrakeRestistorDataItemViewModel() : base()
        {

        }

        public BrakeResistanceParameterType ParaData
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
                // The parameter is cast to its base type to reach Comment; without a comment the
                // enum name of the parameter is shown.
                Description = ((ParameterBaseType)para).Comment != null ? ((ParameterBaseType)para).Comment.Value : para.Name.ToString();


                if (para.Data != null)
                {

                    string unitSI = DataSheetDataHelper.GetDisplayUnitInSymbol(para.Data.unitSiNumerator, para.Data.unitSiDenominator);

                    // When the unit text is empty, only the name is shown, with no trailing space.
                    SymbolWithUnit = !string.IsNullOrEmpty(unitSI) ? $"{para.Name} {unitSI}" : para.Name.ToString();
                    Value = para.Data.Value;


                }

                // Only exactly two tables are handled, the first as X and the second as Y; any
                // other count leaves the scalar results untouched.
                if (para.DataTable != null && para.DataTable.Length == 2)
                {
                    DataTableType dataTableX = para.DataTable[0];
                    DataTableType dataTableY = para.DataTable[1];

                    string unitXSI = DataSheetDataHelper.GetDisplayUnitInSymbol(dataTableX.unitSiNumerator, dataTableX.unitSiDenominator);
                    string unitYSI = DataSheetDataHelper.GetDisplayUnitInSymbol(dataTableY.unitSiNumerator, dataTableY.unitSiDenominator);

                    // For the overload factor, the SI units are replaced by fixed percent labels,
                    // and the diagram axes get the prefixes D and K.
                    if (para.Name == BrakeResistanceDataNameType.OverloadFactor)
                    {
                        unitXSI = "[100%]";
                        unitYSI = "[100%]";

                        CharacteristicDiagram.setUnit(new Tuple<string, string>("D"+unitXSI, "K"+unitYSI));

                    }
                    else
                    { 
                        CharacteristicDiagram.setUnit(new Tuple<string, string>(unitXSI, unitYSI));
                    }

                    


                    SymbolWithUnit = para.Name.ToString();
                    if ( para.Name == BrakeResistanceDataNameType.OverloadFactor)
                    {
                        // The resource format string receives the Y unit first and the X unit
                        // second.
                        SymbolWithUnit = string.Format(Strings.OverloadFactor_K0_vs_duty_cycl, unitYSI, unitXSI);
                    }
                    else
                    if (!string.IsNullOrEmpty(unitXSI) || !string.IsNullOrEmpty(unitYSI))
                    {
                        // This branch runs when at least one unit is non-empty, so an empty unit
                        // leaves an empty slot after the comma.
                        SymbolWithUnit = SymbolWithUnit + string.Format("({0}, {1})", unitXSI, unitYSI);
                    }
                    
                    // Missing or unequal item arrays skip plotting, and Value keeps whatever the
                    // scalar branch set.
                    if (dataTableX.item != null && dataTableY.item != null && dataTableX.item.Length == dataTableY.item.Length)
                    {
                        if(para.Name == BrakeResistanceDataNameType.OverloadFactor)
                        {
                              // The overload factor plot is shown only with more than two points;
                              // for other names PlotVisible is left as it is.
                              CharacteristicDiagram.PlotVisible = dataTableX.item.Length > 2;
                           
                        }

                        if (dataTableX.type == DataTypeType.real641 && dataTableY.type == DataTypeType.real641)
                        {
                            // Items are text, parsed with the invariant culture; non-numeric text
                            // makes double.Parse throw out of the constructor.
                            double[] dataX = dataTableX.item.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                            double[] dataY = dataTableY.item.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();

                            CharacteristicDiagram.setDiagramSize(200, 150);
                            CharacteristicDiagram.setData(new Vector(dataX), new Vector(dataY));
                            CharacteristicDiagram.RefreshPlot();

                            for (int i = 0; i < dataX.Length; i++)
                            {
                                // The pairs are appended, so they follow any scalar value. For
                                // example, X {1,2} and Y {3,4} give "(1,3)(2,4)".
                                Value += string.Format(CultureInfo.InvariantCulture, "({0},{1})", dataX[i], dataY[i]);
                            }
                        }
                    }
                }




            }
        }


    }
}
