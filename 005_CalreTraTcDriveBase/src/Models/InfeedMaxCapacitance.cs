/*
 * Holds the maximum capacitance an infeed can load. It is read from the
 * InfeedMaxLoadableCapacitance parameter, either as one fixed value or as a table keyed by
 * voltage. The private constructor leaves both fields null, and the factory fills exactly one of
 * them or returns null. GetMaxCapacitance uses the fixed value when present and otherwise looks up
 * the voltage table.
 */
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    class InfeedMaxCapacitance
    {
        MDDouble maxCapacitance;
        Dictionary<double, double> supplyCapacitanceDict;

        InfeedMaxCapacitance() { }

        public static InfeedMaxCapacitance CreateInfeedMaxCapacitance(DriveParameterType[] param = null)
        {
            if (param == null)
            {
                return null;
            }

            var parameterType = param.Where(type => type.Name == DriveDataNameType.InfeedMaxLoadableCapacitance).FirstOrDefault();
            // The table must have exactly two rows: row 0 holds voltages and row 1 holds
            // capacitances.
            if (parameterType == null || parameterType.DataTable == null || parameterType.DataTable.Length != 2)
            {
                return null;
            }

            InfeedMaxCapacitance res = new InfeedMaxCapacitance();

            // An empty voltage row with a single capacitance means one value that holds for every
            // voltage.
            if (parameterType.DataTable[0].HasNoData && parameterType.DataTable[1].item.Length == 1)
            {
                res.maxCapacitance = new MDDouble(parameterType.DataTable[1].itemAsDouble[0], new CapacitanceUnit());
            }
            else if (parameterType.DataTable[0].item.Length == parameterType.DataTable[1].item.Length)
            {
                res.supplyCapacitanceDict = new Dictionary<double, double>();

                var voltages = parameterType.DataTable[0].itemAsDouble;
                var capacitances = parameterType.DataTable[1].itemAsDouble;

                for (int i = 0; i < voltages.Length; i++)
                {
                    res.supplyCapacitanceDict.Add(voltages[i], capacitances[i]);
                }
            }

            // Rows that fit neither form fill no field, so no object is returned.
            if (res.maxCapacitance == null && res.supplyCapacitanceDict == null)
            {
                return null;
            }

            return res;
        }

        /// <summary>
        /// get max Capacitance value
        /// </summary>
        /// <param name="dcLinkVoltage">DCLink Voltage</param>
        public MDDouble GetMaxCapacitance(double dcLinkVoltage)
        {
            if (maxCapacitance != null)
            {
                // Builds a new MDDouble on each call from the stored SI value.
                return new MDDouble(maxCapacitance.ValueInSI, new CapacitanceUnit());
            }

            // Picks the entry with the highest voltage at or below dcLinkVoltage. With entries
            // 400 V and 600 V, a link voltage of 560 V gives the 400 V capacitance and 600 V
            // gives the 600 V capacitance.
            double lastVoltage = 0;
            double lastCapacitance = -1;
            foreach (KeyValuePair<double, double> kvp in supplyCapacitanceDict)
            {
                if (kvp.Key > lastVoltage && kvp.Key <= dcLinkVoltage)
                {
                    lastVoltage = kvp.Key;
                    lastCapacitance = kvp.Value;
                }
            }
            // A capacitance of zero or less counts as not found and falls through to the
            // lowest-voltage entry; voltages of zero or less are never picked by the loop, because
            // lastVoltage starts at 0.
            if (lastCapacitance > 0)
            {
                return new MDDouble(lastCapacitance, new CapacitanceUnit());
            }

            // No voltage was at or below dcLinkVoltage, so the entry with the lowest voltage is used.
            double minVoltage = supplyCapacitanceDict.Min(x => x.Key);
            return new MDDouble(supplyCapacitanceDict[minVoltage], new CapacitanceUnit());
        }
    }
}
