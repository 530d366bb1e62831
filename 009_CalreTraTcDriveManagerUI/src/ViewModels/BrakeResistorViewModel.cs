/*
 * Wraps one external brake resistor record for display. On construction it builds a one-line
 * summary from vendor name, order code, resistance and nominal power. It also fills the inherited
 * TechnicalDatas collection with the record's database parameters, minus the identity entries
 * listed in the loop. The parameterless constructor leaves the record null, so Summary stays null,
 * TechnicalDatas is never touched and Name returns an empty string. Other view models compare
 * ExternalBrakeResistor by reference to decide whether to rebuild this wrapper.
 */
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using System.Text;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BrakeResistorViewModel : TechnicalDataViewModel
    {
        /// <summary>
        /// Set only by the second constructor; FillTechnicalData and Name both check it for null
        /// before use.
        /// </summary>
        private ExternalBrakeResistorType dmBrakeResistor;

        public BrakeResistorViewModel()
        {
        }

        public BrakeResistorViewModel(ExternalBrakeResistorType dmBrakeResistor)
            : this()
        {
            this.dmBrakeResistor = dmBrakeResistor;
            // Must follow the assignment, because FillTechnicalData does nothing while the record
            // is null.
            FillTechnicalData();
        }

        public ExternalBrakeResistorType ExternalBrakeResistor { get { return this.dmBrakeResistor; } }

        protected override void FillTechnicalData()
        {
            if (this.dmBrakeResistor != null)
            {
                // Without a resistance model no summary is built and Summary keeps its previous
                // value, but the parameter list below is still rebuilt.
                if (this.dmBrakeResistor.BrakeResistanceModel != null)
                {
                    StringBuilder brSumStr = new StringBuilder();
                    if (!string.IsNullOrEmpty(dmBrakeResistor.VendorName))
                    {
                        brSumStr.Append(dmBrakeResistor.VendorName + " ");
                    }

                    if (!string.IsNullOrEmpty(dmBrakeResistor.DatabaseType?.OrderCode))
                    {
                        brSumStr.Append(dmBrakeResistor.DatabaseType.OrderCode + "; ");
                    }

                    // Vendor and order code are each skipped when empty, giving for example "X
                    // BR1; R: <resistance>; Pn: <power>" or just "R: <resistance>; Pn: <power>";
                    // both values are formatted with currentCulture.
                    brSumStr.AppendFormat("R: {0}; ", this.dmBrakeResistor.BrakeResistanceModel.Resistance.ToString(currentCulture));
                    brSumStr.AppendFormat("Pn: {0}", this.dmBrakeResistor.BrakeResistanceModel.NominalPower.ToString(currentCulture));

                    this.Summary = brSumStr.ToString();
                }

                // Cleared before refilling, so repeated calls replace the rows instead of
                // appending duplicates.
                this.TechnicalDatas.Clear();
                foreach (BrakeResistanceParameterType item in this.dmBrakeResistor.DatabaseParameters)
                {
                    //Foolowing items shoud not been shown
                    if (item.Name == BrakeResistanceDataNameType.AhrerenceTyoe
                        || item.Name == BrakeResistanceDataNameType.OrderCode
                        || item.Name == BrakeResistanceDataNameType.ProductionDate
                        || item.Name == BrakeResistanceDataNameType.CheckedByBK
                        || item.Name == BrakeResistanceDataNameType.SerialNumber
                        || item.Name == BrakeResistanceDataNameType.PartNumber
                        || item.Name == BrakeResistanceDataNameType.ProductGroup
                        || item.Name == BrakeResistanceDataNameType.VendorName
                        || item.Name == BrakeResistanceDataNameType.ProductName)
                    {
                        continue;
                    }

                    this.TechnicalDatas.Add(new TechnicalBrakeRestistorDataItemViewModel(item));
                }
            }
        }

        public override string Name
        {
            // Falls back to an empty string when there is no record or no database type; the order
            // code itself may still be null.
            get { return this.dmBrakeResistor != null && this.dmBrakeResistor.DatabaseType != null ? this.dmBrakeResistor.DatabaseType.OrderCode : ""; }
        }

        public string Summary { get; private set; }

        public string OrderCode { get; set; }
    }
}
