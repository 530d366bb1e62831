/*
 * Turns one node of a feedback data tree into a single display row. The main constructor stores
 * the node, marks the row as a simple value and runs init, which builds an indented description, a
 * unit symbol and a value text. A value with a nonzero unit prefix is shown as a power of ten.
 * Otherwise, for five specific tag names, the stored number is translated into the XML name of the
 * matching enumeration member. The parameterless constructor leaves the node null and does not
 * call init itself, so that row gets no text from this class.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
using System;
using System.Text;
using CalreTra.TcDriveManagerLib;

    public class TechnicalFeedbackDataItemViewModel : BaseTechnicalDataItemViewModel
    {
        /// <summary>
        /// Node this row describes; left null by the parameterless constructor, in which case init
        /// writes nothing.
        /// </summary>
        protected FeedbackDataTree tree;
        public TechnicalFeedbackDataItemViewModel(FeedbackDataTree tree)
        {
            this.tree = tree;
            this.IsSimpleValue = true;
            // init reads the tree field, so it has to run after the assignment above.
            this.init();
        }

        public TechnicalFeedbackDataItemViewModel() {
        }

        public FeedbackDataTree Tree
        {
            get
            {
                return this.tree;
            }
        }

        protected override void init()
        {
            if (tree != null)
            {
                StringBuilder sb = new StringBuilder();
                // Adds one tab per depth level, so a node with ndepth 2 gets two tabs before its
                // name and nesting shows as indentation in a flat list; a depth of zero or less
                // adds none.
                for (int i = 0; i < tree.ndepth; i++)
                {
                    sb.Append('\t');
                }
                this.Description = sb.ToString() + tree.name;
                if (tree.tag != null)
                {
                    var dataType = tree.tag.Data;
                    if (dataType != null)
                    {
                        // The symbol is derived from the SI numerator and denominator of the tag's
                        // data, independent of which value branch follows.
                        this.SymbolWithUnit = Helper.DataSheetDataHelper.GetDisplayUnitInSymbol(dataType.unitSiNumerator, dataType.unitSiDenominator);
                        // A nonzero prefix is treated as a power of ten: Value "1.5" with
                        // unitPrefix 3 becomes "1.5 x 10" followed by ToSuperscriptNumber(3), and
                        // in that case no enumeration name lookup happens.
                        if (dataType.unitPrefix != 0)
                        {
                            this.Value = string.Format("{0} x 10{1}", dataType.Value, TcBaseData.Extra.ToSuperscriptNumber(dataType.unitPrefix));
                        }
                        else
                        {
                            // The raw value is set first, so it stays on screen when the tag is
                            // not one of the names below, when conversion returns no number or
                            // when a lookup throws.
                            this.Value = dataType.Value;
                            //FeedbackDataName
                            if (tree.tag.Name == TcDriveBase.FeedbackDataNameType.Kind)
                            {
                                // Each of these branches converts the data to a number, casts it
                                // to the enumeration for that tag and shows the member's XML name;
                                // any exception is swallowed and the raw value from above remains.
                                try
                                {
                                    double? value = DMUtil.GetDoubleValue(tree.tag.Data);
                                    if (value.HasValue)
                                    {
                                        Value = DMUtil.GetXmlEnumName((TcDriveBase.KindType)value.Value);
                                    }
                                }
                                catch (Exception)
                                {

                                }

                            }
                            else if (tree.tag.Name == TcDriveBase.FeedbackDataNameType.AbsolutePositionInterface)
                            {
                                try
                                {
                                    double? value = DMUtil.GetDoubleValue(tree.tag.Data);
                                    if (value.HasValue)
                                    {
                                        Value = DMUtil.GetXmlEnumName((TcDriveBase.AbsolutePositionInterfaceType)value.Value);
                                    }
                                }
                                catch (Exception)
                                {

                                }


                            }
                            else if (tree.tag.Name == TcDriveBase.FeedbackDataNameType.RelativePositionInterface)
                            {
                                try
                                {
                                    double? value = DMUtil.GetDoubleValue(tree.tag.Data);
                                    if (value.HasValue)
                                    {
                                        Value = DMUtil.GetXmlEnumName((TcDriveBase.RelativePositionInterfaceType)value.Value);
                                    }
                                }
                                catch (Exception)
                                {

                                }


                            }
                            else if (tree.tag.Name == TcDriveBase.FeedbackDataNameType.PowerManagement_PowerSupply)
                            {
                                try
                                {
                                    double? value = DMUtil.GetDoubleValue(tree.tag.Data);
                                    if (value.HasValue)
                                    {
                                        Value = DMUtil.GetXmlEnumName((TcDriveBase.FeedbackPowerSupplyType)value.Value);
                                    }
                                }
                                catch (Exception)
                                {

                                }


                            }
                            else if (tree.tag.Name == TcDriveBase.FeedbackDataNameType.TypeOfConstruction)
                            {
                                try
                                {
                                    double? value = DMUtil.GetDoubleValue(tree.tag.Data);
                                    if (value.HasValue)
                                    {
                                        Value = DMUtil.GetXmlEnumName((TcDriveBase.FeedbackDataLayoutType)value.Value);
                                    }
                                }
                                catch (Exception)
                                {

                                }

                            }
                        }
                    }
                }
            }

        }
    }
}
