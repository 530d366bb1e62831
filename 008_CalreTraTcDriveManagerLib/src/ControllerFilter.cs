/*
 * Holds one controller filter's settings as a typed parameter block and turns them into
 * second-order IIR coefficients, in both floating-point and fixed-point form. The static
 * definition table names the filter type, low-pass and high-pass frequencies and dampings, and the
 * base class stores and serializes these by name. Equals, Clone and the XML methods walk the same
 * table, so a parameter added there is compared, copied and written without other changes.
 * GetIRRFilter2OrderCoefficientsSet reads the current values, picks a formula by filter type, and
 * scales the result to integers whose sum must equal the fixed-point unit.
 */
using System;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib {
    /// <summary>
    /// Pairs the integer and double versions of one coefficient set so callers can choose the form
    /// their target needs.
    /// </summary>
    public class IIRFilter2OrderCoefficientsSet {
        public IIRFilter2OrderCoefficients<int> IntCoefficients;
        public IIRFilter2OrderCoefficients<double> DoubleCoefficients;
    }

    public class ControllerFilter : ParameterBlock {

        public ControllerFilter()
            : base(parameterDefinition) {
        }

        override public bool Equals(object obj) {
            bool res;

            // A null or a different type gives false here, and the rest is skipped.
            res = (obj as ControllerFilter) != null;
            if (res) { 
                ControllerFilter cf2 = (obj as ControllerFilter);

                res = cf2.Id == this.Id;
                if (res) { 
                    // Compares each defined parameter by its stored type and stops at the first
                    // mismatch: floats use AboutEqual, text ignores case. If every parameter
                    // matches, the result stays true from the Id check.
                    foreach (var pDef in parameterDefinition) { 
                        if (pDef.paramType == ParameterDefinition.ParameterType.INTERGER) {
                           res = this.GetIntParameter(pDef.propertyName) == cf2.GetIntParameter(pDef.propertyName);
                        } else if (pDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT) {
                            res = this.GetParameter(pDef.propertyName).AboutEqual(cf2.GetParameter(pDef.propertyName));
                        }
                        else if (pDef.paramType == ParameterDefinition.ParameterType.TEXT) {
                            res = string.Compare(this.GetTextParameter(pDef.propertyName), cf2.GetTextParameter(pDef.propertyName), true) == 0;
                        }
                        if (!res) {
                            break;
                        }
                    }
                }
            }

            return res;
        }

        override public int GetHashCode() {
            // Combines Id with the four frequency and damping values through an anonymous type's
            // generated hash; the filter type is not part of it.
            return (new { cf = Id, ld = LowPassDamping, lf = LowPassFrequency, 
                hd = HighPassDamping, hf = HighPassFrequency }).GetHashCode();
        }

        public ControllerFilterType FilterType {
            get { return (ControllerFilterType)(GetIntParameter(DriveManagerParaNames.Filter_Type_n)); }
            set { SetIntParameter(DriveManagerParaNames.Filter_Type_n, (int)value); }
        }

        public double LowPassFrequency {
            get {
                return GetParameter(DriveManagerParaNames.Filter_LowPassFrequency_n);
            }
            set {
                SetParameter(DriveManagerParaNames.Filter_LowPassFrequency_n, value);
            }
        }

        public double LowPassDamping {
            get {
                return GetParameter(DriveManagerParaNames.Filter_LowPassDamping_n);
            }
            set {
                SetParameter(DriveManagerParaNames.Filter_LowPassDamping_n, value);
            }
        }

        public double HighPassFrequency {
            get {
                return GetParameter(DriveManagerParaNames.Filter_HighPassFrequency_n);
            }
            set {
                SetParameter(DriveManagerParaNames.Filter_HighPassFrequency_n, value);
            }
        }

        public double HighPassDamping {
            get {
                return GetParameter(DriveManagerParaNames.Filter_HighPassDamping_n);
            }
            set {
                SetParameter(DriveManagerParaNames.Filter_HighPassDamping_n, value);
            }
        }
        
        /// <summary>
        /// Ta must use the reciprocal unit of the frequencies (seconds for Hz). qmath is the
        /// fixed-point unit, 2^30 by default. Every branch sets coefficients whose gain at zero
        /// frequency is 1, that is b0+b1+b2 = 1+a1+a2; the integer check below relies on this. A
        /// filter type that matches no branch keeps all coefficients at zero.
        /// </summary>
        public IIRFilter2OrderCoefficientsSet GetIRRFilter2OrderCoefficientsSet(double Ta, int qmath = (1 << 30)) {
            var ret = new IIRFilter2OrderCoefficientsSet();

            try {
                double a1 = 0, a2 = 0, b0 = 0, b1 = 0, b2 = 0;
                double fl = this.LowPassFrequency;
                double amorLow = this.LowPassDamping;
                double fh = this.HighPassFrequency;
                double amorHigh = this.HighPassDamping;

                if (this.FilterType == ControllerFilterType.NoFilter) {
                    b0 = 1.0;
                    b1 = 0.0;
                    b2 = 0.0;
                    a1 = 0.0;
                    a2 = 0.0;
                }
                else if (this.FilterType == ControllerFilterType.LowPass1stOrder) {
                    // Example: fl = 100 and Ta = 0.001 give TL ≈ 0.00159, exp(-Ta/TL) ≈ 0.534, so
                    // a1 ≈ -0.534 and b0 ≈ 0.466, which sum to unit gain.
                    double TL = 1.0 / (2 * Math.PI * fl);
                    a1 = -Math.Exp(-Ta / TL);
                    a2 = 0;
                    b0 = 1 - Math.Exp(-Ta / TL);
                    b1 = 0;
                    b2 = 0;
                } else if (this.FilterType == ControllerFilterType.PhaseCorrection1stOrder) {
                    // The pole comes from fl and the zero from fl/q = fh; dividing by (1 - zero)
                    // scales b0 so b0 + b1 equals 1 + a1.
                    double q = fl / fh;
                    double TL = 1.0 / (2 * Math.PI * fl);
                    a1 = -Math.Exp(-Ta / TL);
                    a2 = 0;
                    b0 = (1 - Math.Exp(-Ta / TL)) / (1 - Math.Exp(-Ta / (q * TL)));
                    b1 = -Math.Exp(-Ta / (q * TL)) * b0;
                    b2 = 0;
                } else if (this.FilterType == ControllerFilterType.LowPass2ndOrder) {
                    // The numerator is (1, 2, 1) times (1+a1+a2)/4, placing a double zero at z =
                    // -1 while keeping unit gain at zero frequency.
                    a2 = (1 - amorLow * Math.Sin(2 * Math.PI * fl * Ta)) / (1 + amorLow * Math.Sin(2 * Math.PI * fl * Ta));
                    a1 = -(1 + a2) * Math.Cos(2 * Math.PI * fl * Ta);
                    b2 = b0 = (1 + a1 + a2) / 4;
                    b1 = 2 * b0;
                } else if ((this.FilterType == ControllerFilterType.PhaseCorrection2ndOrder) || (this.FilterType == ControllerFilterType.Notch)) {
                    double a2Tilde;
                    double b1Tilde = 1.0;
                    double a1Tilde = 0.0;

                    // Damping up to 1 gives a complex pole pair and uses cos; above 1 the poles
                    // are real and cosh replaces it. The same rule applies to the high-side terms,
                    // which form the numerator.
                    if (amorLow <= 1.0) {
                        a1 = -2 * Math.Exp(-amorLow * 2 * Math.PI * fl * Ta) * Math.Cos(Math.Sqrt(1.0 - amorLow * amorLow) * 2 * Math.PI * fl * Ta);
                    } else {
                        a1 = -2 * Math.Exp(-amorLow * 2 * Math.PI * fl * Ta) * Math.Cosh(Math.Sqrt(amorLow * amorLow - 1.0) * 2 * Math.PI * fl * Ta);
                    }

                    if (amorHigh <= 1.0) {
                        a1Tilde = -2 * Math.Exp(-amorHigh * 2 * Math.PI * fh * Ta) * Math.Cos(Math.Sqrt(1.0 - amorHigh * amorHigh) * 2 * Math.PI * fh * Ta);
                    } else {
                        a1Tilde = -2 * Math.Exp(-amorHigh * 2 * Math.PI * fh * Ta) * Math.Cosh(Math.Sqrt(amorHigh * amorHigh - 1.0) * 2 * Math.PI * fh * Ta);
                    }

                    a2 = Math.Exp(-2 * amorLow * 2 * Math.PI * fl * Ta);
                    a2Tilde = Math.Exp(-2 * amorHigh * 2 * Math.PI * fh * Ta);

                    // k rescales the numerator so its sum at z = 1 matches the denominator's,
                    // giving unit gain at zero frequency.
                    double k = (1 + a1 + a2) / (b1Tilde + a1Tilde + a2Tilde);

                    b0 = b1Tilde * k;
                    b1 = a1Tilde * k;
                    b2 = a2Tilde * k;
                }

                ret.DoubleCoefficients.G = 1.0;
                ret.DoubleCoefficients.a0 = 1.0;
                ret.DoubleCoefficients.a1 = a1;
                ret.DoubleCoefficients.a2 = a2;
                ret.DoubleCoefficients.b0 = b0;
                ret.DoubleCoefficients.b1 = b1;
                ret.DoubleCoefficients.b2 = b2;

                int a1Int = (int)Math.Round(-a1 * qmath);
                int a2Int = (int)Math.Round(-a2 * qmath);
                int b0Int = (int)Math.Round(b0 * qmath);
                int b1Int = (int)Math.Round(b1 * qmath);
                int b2Int = (int)Math.Round(b2 * qmath);

                int sumInt = a1Int + a2Int + b0Int + b1Int + b2Int;

                // Each rounding is off by at most 0.5, so an honest sum differs from qmath by 2 or
                // less; a gap under 10 is accepted as it stands.
                var isIntValuesGood = Math.Abs((double)(sumInt - qmath)) < 10;

                if (isIntValuesGood == false) {
                    // A larger gap is moved entirely into b2 so that the sum becomes exactly
                    // qmath.
                    var diff = qmath - sumInt;
                    b2Int += diff;
                    sumInt = a1Int + a2Int + b0Int + b1Int + b2Int;
                    isIntValuesGood = sumInt == qmath;
                    if (isIntValuesGood == false) {
                        throw new InvalidOperationException($"The calculated value sum {sumInt} is not same as the required sum {qmath}");
                    }
                }

                if (isIntValuesGood) {
                    // G holds the scale factor, while a0 stays 1 and is not scaled.
                    ret.IntCoefficients.G = qmath;
                    ret.IntCoefficients.a0 = 1;
                    ret.IntCoefficients.a1 = -a1Int;
                    ret.IntCoefficients.a2 = -a2Int;
                    ret.IntCoefficients.b0 = b0Int;
                    ret.IntCoefficients.b1 = b1Int;
                    ret.IntCoefficients.b2 = b2Int;
                }

            } catch (Exception) {
                throw;
            }
            

            return ret;
        }

        /// <summary>
        /// Not part of the parameter table; Equals, Clone and the XML methods handle it separately.
        /// </summary>
        public int Id { get; set; }
        protected override string BaseTagName {
            get { return "ControllerFilter"; }
        }

        protected override void checkParameter(uint idx) {
            /* nop */
        }

        /// <summary>
        /// Passed to the base constructor; its entries decide which parameters exist and their
        /// stored types.
        /// </summary>
        static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[]{
            new IntParameterDefinition(DriveManagerParaNames.Filter_Type_n, "Filter type", UnitType.SCALAR, "", ""),
            new DoubleParameterDefinition(DriveManagerParaNames.Filter_LowPassFrequency_n, "Low pass frequency", UnitType.FREQUENCY, "", ""),
            new DoubleParameterDefinition(DriveManagerParaNames.Filter_LowPassDamping_n, "Low pass damping", UnitType.SCALAR, "", ""),
            new DoubleParameterDefinition(DriveManagerParaNames.Filter_HighPassFrequency_n, "High pass frequency", UnitType.FREQUENCY, "", ""),
            new DoubleParameterDefinition(DriveManagerParaNames.Filter_HighPassDamping_n, "High pass damping", UnitType.SCALAR, "", "")
        };

        public override void WriteXml(XmlWriter writer) {
            if (writer != null) {
                // Wraps the base block's output in a Filter element with Id as an attribute; a
                // null writer writes nothing.
                writer.WriteStartElement("Filter");

                writer.WriteAttributeString("Id", XmlConvert.ToString(this.Id));

                base.WriteXml(writer);

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(XElement xeleThis) {
            if (xeleThis != null) {
                XAttribute xatt;

                // A missing Id attribute leaves the current Id unchanged; a non-integer value
                // makes XmlConvert throw.
                xatt = xeleThis.Attribute("Id");

                if (xatt != null) {
                    this.Id = System.Xml.XmlConvert.ToInt32(xatt.Value);
                }

                // The base class reads from an XmlReader, so the element is turned back into text
                // and parsed again.
                base.ReadXml(XmlReader.Create(new StringReader(xeleThis.ToString())));
            }
        }

        public ControllerFilter Clone() {
            ControllerFilter ret;

            ret = new ControllerFilter();

            ret.Id = this.Id;

            // Copies each defined parameter through the setter for its stored type, so the copy
            // holds the same values without sharing the block.
            foreach (var pDef in parameterDefinition) {
                var name = pDef.propertyName;

                if (pDef.paramType == ParameterDefinition.ParameterType.INTERGER) {
                    ret.SetIntParameter(name, this.GetIntParameter(name));
                } else if (pDef.paramType == ParameterDefinition.ParameterType.TEXT) {
                    ret.SetTextParameter(name, this.GetTextParameter(name));
                } else if (pDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT) {
                    ret.SetParameter(name, this.GetParameter(name));
                }
            }
            return ret;
        }
    }
}
