/*
 * Declares the shared option enumerations and plain value structs for the filter designer, with no
 * methods of its own. The enums cover display options, axis scaling, terminal models, coefficient
 * structure kinds, pairing, precision, impulse response, filter family and filter type. The
 * structs carry frequency-response points, second-order coefficient sets, polar values, elliptic
 * function values, ADS and CoE addressing for a terminal, and tokenized PLC source text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

using System.Windows.Forms;


// Using Ads Interface
using TwinCAT.Ads;
using TwinCAT.Measurement;
using System.Numerics;



namespace TwinCAT.Measurement.FilterDesigner
{
    #region Enumerations

    /// <summary>
    /// No values are given, so None is 0 and is the default of an unset field, and All is 1.
    /// </summary>
    public enum ECursorVisibility
    {
        None,               // Do not show the cursors
        All,                // Show all cursors if available and useful
    }

    /// <summary>
    /// This enum and the next two start at 1, so the default value 0 of an unset field matches none
    /// of their named members.
    /// </summary>
    public enum EScaleMode
    {
        Manual = 1,                // manual axis scaling
        AutoX = 2,                 // X axis automatic scaling
    }

    public enum EXAxisScale
    {
        Logarithmic = 1,                // Logarithmic X axis scaling
        Linear = 2                      // Linear X axis scaling
    }

    public enum EMagnitudeMode
    {
        normalized = 1,                // Normalized Magnitude
        dB = 2                         // dB Magnitude
    }

    /// <summary>
    /// Terminals featuring filter functionality
    /// </summary>
    public enum EFilterTerminals
    {
        /// <summary>
        /// Each terminal has an explicit number, so values do not depend on declaration order; 0 is
        /// not named.
        /// </summary>
        EL3751 = 1,
        ELM3004 = 2,
        ELM3002 = 3,
        ELM3104 = 4,
        ELM3102 = 5,
        ELM3504 = 6,
        ELM3502 = 7,
        ELM3604 = 8,
        ELM3602 = 9,
        ELM3702 = 10,
        ELM3704 = 11
    }

    public enum EStructType
    {
        ST_FTR_IIRSpec = 1,
        ST_FTR_IIRCoeff = 2,
        ST_FTR_IIRSos = 3,
    }

    public enum EPairing
    {
        nearest = 1,
        nearestRev = 2,
    }

    public enum EPrecision
    {
        FixedPoint32Bit = 5,
        FloatingPoint64Bit = 10,
    }

    #endregion

    #region Structures

    public struct FilterDesignerResultValue
    {
        public double Gain;
        public double Phase;
        public double Frequency;
    }

    /// <summary>
    /// Holds one second-order section: numerator b0 to b2, denominator a0 to a2, and a separate
    /// field G.
    /// </summary>
    public struct Biquad
    {
        public double G;
        public double b0;
        public double b1;
        public double b2;
        public double a0;
        public double a1;
        public double a2;
    }

    public struct Polar
    {
        public double Magnitude;
        public double Phase;
        public double angle; //angle in deg
    }

    public struct EllipticFunctions
    {
        public double sn;
        public double cn;
        public double sc;
        public double dn;
    }

    /// <summary>
    /// Pairs the terminal path and ADS address (AmsNetId, AmsPort) with version, device type and
    /// filter and channel counts.
    /// </summary>
    public struct FilterInfoHeader
    {
        public string TerminalPath;
        public string AmsNetId;
        public int AmsPort;
        public int Version;
        public int DevType;
        public int FilterNumbers;
        public int ChannelNumbers;
        public int CharacteristicFlags;
    }

    public struct Filterbench
    {
        public string AmsNetId;
        public int AmsPort;
        public string BenchPath;
        public int ChannelNo;
        public int FilterNo;
        public int AccessFlag;
        public int IIRmaxCoeff;
        public int FIRmaxCoeff;
        /// <summary>
        /// The CoE fields come in index, subindex and size groups for the setting, coefficient and
        /// description objects; the setting group lists size first, so match fields by name, not
        /// position.
        /// </summary>
        public int CoeSettingSize;
        public int SubIdxCoeSettingAdr;
        public int IdxCoeSettingAdr;
        public int IdxCoeCoeffAdr;
        public int SubIdxCoeCoeffAdr;
        public int CoeCoeffSize;
        public int IdxCoeDiscriptionAdr;
        public int SubIdxCoeDiscriptionAdr;
        public int CoeDiscriptionSize;
        public float SamplingRate;
        public int CharacteristicFlags;
    }

    /// <summary>
    /// IIR Filter available
    /// </summary>
    public enum ImpulseResponse
    {
        IIR = 1
    }

    /// <summary>
    /// Implemented filter types
    /// </summary>
    public enum FilterName
    {
        Butterworth = 1,
        /// <summary>
        /// Chebyshev takes 2 implicitly, following Butterworth = 1.
        /// </summary>
        Chebyshev
    }

    /// <summary>
    /// Desinged filter type
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// None = 0 is also default(FilterType), so an unset field reads as None; the rest count up
        /// implicitly: LowPass 1, HighPass 2, BandPass 3, BandStop 4.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        None = 0,
        LowPass,
        HighPass,
        BandPass,
        BandStop,
    }

    /// <summary>
    /// The dictionary and list fields are references, so copying this struct shares the same
    /// collections between copies, and both stay null until assigned.
    /// </summary>
    public struct STFilterPlc
    {
        public string sFilename;
        public string sNodeName;
        public Dictionary<string, string> dictComment;
        public List<STFilterTokens> ListSTFilterTokens;
        public string tokenizedText;
        public string originalText;
    }

    public struct StTokenInfoArray
    {
        public string token;
        public string oldText;
        public string affectedSnippet;
        public string arrayTypeAB;
        public string arrayName;
    }
    #endregion
}
