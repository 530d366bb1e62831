/*
 * Wraps a brake resistor data model and exposes its electrical data, mostly by forwarding to that
 * model. GetNominalData builds a localized parameter collection in a fixed order: protection
 * class, resistance, maximum DC link voltage and continuous power come first. Next comes one peak
 * power for each duty cycle of the model's overload characteristic, then peak powers at specific
 * supply voltages, each only when lower than the unrestricted peak. Optional cable length and mass
 * come last. Instances come from a model, from an order code lookup in the pooled data, or from
 * XML through the private constructor. Ordering defers to the model's own comparison.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Privalix.TcDriveCommon.Unit;
using System.Xml;

namespace CalreTra.TcDriveBase.Models
{
    public class BrakeResistance : Article<BrakeResistanceModel>, IComparable, IComparable<BrakeResistance>
    {
        /// <summary>
        /// Used only by createArticleFromXml, which fills the instance through ReadXml right after
        /// construction.
        /// </summary>
        private BrakeResistance() : base(true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrakeResistance"/> class.
        /// </summary>
        /// <param name="model">The associated model.</param>
        public BrakeResistance(BrakeResistanceModel model) : base(model, true)
        {
        }

        /// <summary>
        /// Gets the accessories.
        /// </summary>
        /// <value>
        /// The accessories.
        /// </value>
        public IReadOnlyList<ArticleWithQuantity<Accessory>> Accessories
        {
            get
            {
                // Read from the child articles on every access rather than cached here.
                return GetChildArticles<ArticleWithQuantity<Accessory>>();
            }
        }

        protected override BrakeResistanceModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            // The model is resolved through the shared pool instance using the plain order code.
            return PoolExtra<BrakeResistancePoolExtra, BrakeResistanceModel, BrakeResistancesDataSheet, BrakeResistancePool, BrakeResistanceParameterType>.Instance.LookupFromOrderCode(ordercode);
        }

        public override ParameterCollection GetNominalData(CultureInfo cult)
        {
            // Normalizes the culture before any translation lookups use it.
            cult = CultureHelperBase.CheckCulture(cult);
            List<ParameterDefinition> definition = new List<ParameterDefinition>()
            {
                new TextParameterDefinition("IPclass",CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult),UnitType.SCALAR,""),
                new DoubleParameterDefinition("resistance", CultureHelperBasic.Inst.GetTranslation("Resistance", cult), UnitType.RESISTANCE, "R"),
                new DoubleParameterDefinition("maxlDcLinkVoltage",CultureHelperBasic.Inst.GetTranslation("DcLinkVoltageMaximal", cult), UnitType.VOLTAGE, ""),
                new DoubleParameterDefinition("bleederContPower",CultureHelperBasic.Inst.GetTranslation("BrakeResistanceRatedPower", cult), UnitType.POWER, "P", "cont")
            };

            // Kept parallel to definition, so every later definition.Add is paired with a
            // values.Add. Slot 0 is a placeholder because parameter 0 is the text protection
            // class, set separately below.
            List<double> values = new List<double>() { 0, Resistance.ValueInSI, MaxDCLinkVoltage.ValueInSI, NominalPower.ValueInSI };
            // The duty cycles are the x values of the model's overload characteristic. A duty of
            // 0.1 yields key "bleederPeakPower0.1" and a label reading 10 % duty cycle.
            Vector characteristicLine = Model.OverloadFactors.x;
            foreach(double duty in characteristicLine)
            {
                definition.Add(new DoubleParameterDefinition("bleederPeakPower" + duty.ToString(), CultureHelperBasic.Inst.GetTranslation("BrakeResistancePeakPower", cult) + " " + (duty * 100).ToString() + " % " + CultureHelperBasic.Inst.GetTranslation("DutyCycle", cult), UnitType.POWER, "P", "max" + (duty * 100).ToString() + "%"));
                values.Add(getPeakPower(duty, -1).ValueInSI);
            }
            // Enumerable.Min throws on an empty sequence, so the characteristic must hold at least
            // one duty cycle. The peak at the smallest duty with the -1 voltage argument is the
            // reference the voltage-specific peaks are compared against.
            var minDuty = characteristicLine.Min();
            var maxPeak = getPeakPower(minDuty, -1).ValueInSI;
            var specialcase = getPeakPower(minDuty, 48).ValueInSI;
            // The 48 V entry appears only when that voltage strictly lowers the peak below the
            // reference.
            if (specialcase < maxPeak)
            {
                definition.Add(new DoubleParameterDefinition("bleederPeakPower48V", CultureHelperBasic.Inst.GetTranslation("BrakeResistancePeakPower", cult) + " @ 48 V DC", UnitType.POWER, "P", "max48V"));
                values.Add(specialcase);
            }
            foreach (double voltage in new double[] { 115, 230, 400, 480 })
            {
                // Each AC RMS voltage is scaled by √2 to its peak DC link value, e.g. 230 V gives
                // about 325.3 V. The entry is added only when the resulting peak is below the
                // reference.
                specialcase = getPeakPower(minDuty, voltage * Math.Sqrt(2)).ValueInSI;
                if (specialcase < maxPeak)
                {
                    definition.Add(new DoubleParameterDefinition("bleederPeakPower" + voltage.ToString() + "V", CultureHelperBasic.Inst.GetTranslation("BrakeResistancePeakPower", cult) + " @ " + voltage.ToString() + " V AC", UnitType.POWER, "P", "max" + voltage.ToString() + "V"));
                    values.Add(specialcase);
                }
            }
            if (HasCable)
            {
                definition.Add(new DoubleParameterDefinition("cableLength",CultureHelperBasic.Inst.GetTranslation("CableLength", cult), UnitType.POSITION, ""));
                values.Add(CableLength.ValueInSI);
            }
            if (Mass != null)
            {
                definition.Add(new DoubleParameterDefinition("mass", CultureHelperBasic.Inst.GetTranslation("Mass", cult), UnitType.MASS, ""));
                values.Add(Mass.ValueInSI);
            }
            ParameterCollection parameters = new ParameterCollection(definition.ToArray());
            IPClassEnumConverter converter = new IPClassEnumConverter();
            parameters.SetTextParameter(0, converter.ConvertTo(Model.IPClass, cult));
            // Starts at 1 because index 0 was set as text. Index i in values matches parameter i
            // because the two lists were filled in step.
            for (int i = 1; i < values.Count; i++)
            {
                parameters.SetParameter((uint)i,values[i]);
            }
            return parameters;
        }
        #region FileElement
        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            // Wraps this article with a quantity of 1.
            return new ArticleWithQuantity<BrakeResistance>(this, 1);
        }
        #endregion

        public static BrakeResistance createArticleFromXml(XmlReader reader)
        {
            var br = new BrakeResistance();
            br.ReadXml(reader);
            return br;
        }
        #region Article<BrakeResistanceModel>

        public MDDouble Resistance
        {
            get
            {
                return Model.Resistance;
            }
        }

        public MDDouble NominalPower
        {
            get
            {
                return Model.NominalPower;
            }
        }

        /// <summary>
        /// Delegates entirely to the model, so the handling of the voltage argument, including -1,
        /// lies there.
        /// </summary>
        public MDDouble getPeakPower(double dutyCycle, double dcLinkVoltage)
        {
            return Model.getPeakPower(dutyCycle, dcLinkVoltage);
        }

        public MDDouble CableLength
        {
            get
            {
                return Model.CableLength;
            }
        }

        public bool HasCable
        {
            get
            {
                return Model.HasCable;
            }
        }

        public MDDouble Mass
        {
            get
            {
                return Model.Mass;
            }
        }

        public MDDouble MaxDCLinkVoltage
        {
            get
            {
                return Model.MaxDCLinkVoltage;
            }
        }

        protected override DSType DataSheetType
        {
            get
            {
                return DSType.BrakeResistance;
            }
        }


        #endregion

        /// <summary>
        /// A null argument sorts before any instance. Otherwise the order is that of the underlying
        /// models.
        /// </summary>
        public int CompareTo(BrakeResistance cmp)
        {
            if (cmp == null)
            {
                return 1;
            }
            return Model.CompareTo(cmp.Model);
        }
        
        /// <summary>
        /// Null sorts first, while a non-null object of any other type throws an ArgumentException
        /// instead of being ordered.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            var article = obj as BrakeResistance;
            if (article != null)
            {
                return CompareTo(article);
            }
            throw new ArgumentException("Object must be of type BrakeResistance");
        }
    }
}
