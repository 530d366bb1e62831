/*
 * Builds the rating data of one drive's axis part from a drive type and a data sheet. The
 * constructor finds the parameter set whose AxisType matches the drive type's AxisModule, then
 * reads channel count, allowed feedbacks, option bits, five current configurations, a smallest
 * current and a table of per-interface frequency limits. Values are resolved through static
 * helpers on DriveModuleModel, while the three supply-dependent tuples start from a local table of
 * defaults. Drives that are neither axis nor integrated axis modules get zero counts, no feedbacks
 * and null current configurations. After construction the object is only read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveAxisModuleModel
    {
        /// <summary>
        /// Builds a new dictionary on each call, so no caller shares or changes the defaults.
        /// Non-axis modules keep these values as they are: efficiency 1.0 and both cable lengths
        /// -1.0. Axis modules pass only the keys on.
        /// </summary>
        private static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> MDDoubleParameters
        {
            get
            {
                return new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>()
                {
                    { DriveDataNameType.AxisEfficiency, new DriveTuple<MDDouble>(new MDDouble(1.0, new ScaleUnit()))},
                    { DriveDataNameType.AxisMotorChokeCableLength, new DriveTuple<MDDouble>(new MDDouble(-1.0, new DistanceUnit()))},
                    { DriveDataNameType.AxisMotorMaxCableLength, new DriveTuple<MDDouble>(new MDDouble(-1.0, new DistanceUnit()))}
                };
            }
        }

        public DriveAxisModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds, DriveFunctionType demandedFunction)
        {
            var parms = DriveAxisModuleModel.MDDoubleParameters;

            // Only axis and integrated axis modules read the data sheet; any other module falls to
            // the else branch below.
            if (mod.isAxisModule || mod.IsIntegratedAxisModule)
            {

                // Stays null when t.AxisModule is empty or no set matches; the first matching set
                // wins.
                DriveParameterType[] ax = null;
                if (!String.IsNullOrEmpty(t.AxisModule))
                {
                    ax = ds.Parametersets.AxisParameterset.Where((set) => set.AxisType == t.AxisModule).Select((set) => set.Parameter).FirstOrDefault();
                }

                // Replaces the default table with whatever the helper returns for the same three
                // keys; the default values themselves are not passed.
                parms = DriveModuleModel.GetMDDoubleParameters(parms.Keys.ToList(), t, ax);

                // uint.Parse throws if the resolved string is null, empty, negative or not a
                // number, so construction fails without a channel count.
                nrOfChannels = uint.Parse(DriveModuleModel.GetStringParam(t, ax, DriveDataNameType.AxisNrOfChannels));

                var strAllowedFeedbacks = DriveModuleModel.GetStringParam(t, ax, DriveDataNameType.AxisAllowedFeedbacks);
                // An empty or missing value leaves allowedFeedbacks at its None initializer.
                // Otherwise the integer becomes the enum value; for example "3" gives
                // (FeedbackEnum)3.
                if (!String.IsNullOrEmpty(strAllowedFeedbacks))
                {
                    allowedFeedbacks = (FeedbackDict.FeedbackEnum)int.Parse(strAllowedFeedbacks);
                }
                // Bit field read by NeedsParameterizedDcLinkInformation; for example "5" sets bit
                // 0, so that property returns true.
                driveModuleOptions = uint.Parse(DriveModuleModel.GetStringParam(t, ax, DriveDataNameType.AxisModuleOptions));

                // These five configurations come from the axis parameter set alone, not from t.
                contCurrent = AxisCurrentConfig.CreateAxisCurrentConfig(ax, DriveDataNameType.AxisContinuousCurrent);
                maxConfigurableContCurrent = AxisCurrentConfig.CreateAxisCurrentConfig(ax, DriveDataNameType.AxisMaxConfigContinuousCurrent);
                peakCurrent = AxisCurrentConfig.CreateAxisCurrentConfig(ax, DriveDataNameType.AxisPeakCurrent);
                contDeviceCurrent = AxisCurrentConfig.CreateAxisCurrentConfig(ax, DriveDataNameType.AxisOverallContinuousCurrent);
                peakDeviceCurrent = AxisCurrentConfig.CreateAxisCurrentConfig(ax, DriveDataNameType.AxisOverallPeakCurrent);

                var tmp = DriveModuleModel.GetMDDoubleParam(ax, DriveDataNameType.AxisSmallestCurrentAtHighestResolution);

                // No entry leaves a 0 A value instead of null for axis modules.
                if (tmp == null)
                {
                    this.SmallestChannelCurrentAtHighestResolution = new MDDouble(0.0, new CurrentUnit());
                }
                else
                {
                    // Always takes the three-phase AC entry, whatever supply the drive is later
                    // used with.
                    this.SmallestChannelCurrentAtHighestResolution = tmp[MainSupplyType.PHASE_3_AC];
                }

                // ax is still null when t.AxisModule is empty or matches no parameter set; the
                // frequency limit is then absent.
                var posIfMaxFreq = ax?.Where((type) => type.Name == DriveDataNameType.AxisFeedbackAnalogFrequencyLimit).FirstOrDefault();

                // The dictionaries exist whenever the parameter is present, even if its table is
                // malformed, so they may be empty; without the parameter both properties return
                // null.
                if (posIfMaxFreq != null)
                {
                    this.maxRelPosInterfaceFreqLimit = new Dictionary<RelativePositionInterfaceType, MDDouble>();
                    this.maxAbsPosInterfaceFreqLimit = new Dictionary<AbsolutePositionInterfaceType, MDDouble>();

                    // The table needs exactly two rows of equal length: row 0 holds interface
                    // codes and row 1 the matching frequency limits. Any other shape leaves both
                    // dictionaries empty.
                    if (posIfMaxFreq.DataTable.Length == 2 && posIfMaxFreq.DataTable[0].item.Length == posIfMaxFreq.DataTable[1].item.Length)
                    {
                        var IFDomainVal = posIfMaxFreq.DataTable[0].itemAsInt;
                        var IFRangeVal = posIfMaxFreq.DataTable[1].itemAsDouble;

                        for (var i = 0; i < posIfMaxFreq.DataTable[0].item.Length; i++)
                        {
                            //for Relative Position Interfaces, the first byte (MSB) is 0xFF
                            if ((IFDomainVal[i] & 0xFF00) == 0xFF00)
                            {
                                // The low byte is the relative interface type; for example 0xFF03
                                // gives type 3. Add throws ArgumentException if a type repeats.
                                this.maxRelPosInterfaceFreqLimit.Add((RelativePositionInterfaceType)(IFDomainVal[i] & 0xFF), new MDDouble(IFRangeVal[i], new FrequencyUnit()));
                            }
                            //for Absolute Position Interfaces, the first byte (MSB) is the interface type
                            else
                            {
                                // Masks off the low byte and shifts the high byte down; for
                                // example 0x0512 gives absolute type 5.
                                this.maxAbsPosInterfaceFreqLimit.Add((AbsolutePositionInterfaceType)((IFDomainVal[i] & 0xFF00) >> 8), new MDDouble(IFRangeVal[i], new FrequencyUnit()));
                            }
                        }
                    }
                }
            }
            else
            {
                // Current configurations, frequency limits and the smallest current stay null
                // here, so IsDataConsistent returns false for these modules.
                this.driveModuleOptions = 0;
                this.nrOfChannels = 0;
                this.allowedFeedbacks = FeedbackDict.FeedbackEnum.None;
            }

            // Indexing throws KeyNotFoundException if the resolved dictionary lacks one of the
            // three keys.
            this.efficiency = parms[DriveDataNameType.AxisEfficiency];
            this.motorChokeCableLength = parms[DriveDataNameType.AxisMotorChokeCableLength];
            this.motorMaxCableLength = parms[DriveDataNameType.AxisMotorMaxCableLength];
        }

        /// <summary>
        /// Needs the continuous and peak current configurations and the maximum cable length tuple.
        /// Nothing else is checked.
        /// </summary>
        public bool IsDataConsistent(string orderCode)
        {
            return ((this.ContCurrentConfig != null) && (this.PeakCurrentConfig != null) && (this.motorMaxCableLength != null));
        }
        private uint nrOfChannels = 0;

        private AxisCurrentConfig contCurrent = null;
        private AxisCurrentConfig maxConfigurableContCurrent = null;
        private AxisCurrentConfig peakCurrent = null;
        private AxisCurrentConfig contDeviceCurrent = null;
        private AxisCurrentConfig peakDeviceCurrent = null;
        private DriveTuple<MDDouble> efficiency = null;
        private DriveTuple<MDDouble> motorChokeCableLength = null;
        private DriveTuple<MDDouble> motorMaxCableLength = null;
        private FeedbackDict.FeedbackEnum allowedFeedbacks = FeedbackDict.FeedbackEnum.None;
        private uint driveModuleOptions = 0;

        /// <summary>
        /// Null unless the axis frequency limit parameter exists; keyed by decoded interface type.
        /// </summary>
        private Dictionary<AbsolutePositionInterfaceType, MDDouble> maxAbsPosInterfaceFreqLimit = null;
        private Dictionary<RelativePositionInterfaceType, MDDouble> maxRelPosInterfaceFreqLimit = null;

        public uint NrOfChannels
        {
            get { return nrOfChannels; }
        }
        public AxisCurrentConfig ContCurrentConfig
        {
            get { return contCurrent; }
        }
        public AxisCurrentConfig MaxConfigurableContCurrentConfig
        {
            get { return maxConfigurableContCurrent; }
        }
        public AxisCurrentConfig PeakCurrentConfig
        {
            get { return peakCurrent; }
        }
        public AxisCurrentConfig ContDeviceCurrentConfig
        {
            get { return contDeviceCurrent; }
        }
        public AxisCurrentConfig PeakDeviceCurrentConfig
        {
            get { return peakDeviceCurrent; }
        }

        /// <summary>
        /// Null for modules that took the non-axis branch.
        /// </summary>
        public MDDouble SmallestChannelCurrentAtHighestResolution
        {
            get;
            private set;
        }

        public MDDouble getEfficiency(MainSupplyType t)
        {
            return this.efficiency[t];
        }

        /// <summary>
        /// A null tuple yields -1.0, the same value as the table default.
        /// </summary>
        public MDDouble getMotorChokeCableLength(MainSupplyType t)
        {
            if (this.motorChokeCableLength == null)
            {
                return new MDDouble(-1.0, new DistanceUnit());
            }
            else
            {
                return this.motorChokeCableLength[t];
            }
        }
        /// <summary>
        /// There is no null fallback here. IsDataConsistent checks for this tuple.
        /// </summary>
        public MDDouble getMotorMaxCableLength(MainSupplyType t)
        {
            return this.motorMaxCableLength[t];
        }
        public FeedbackDict.FeedbackEnum AllowedFeedbacks
        {
            get { return this.allowedFeedbacks; }
        }

        /// <summary>
        /// Tests bit 0 of the option bits read in the constructor; for example options 6 give
        /// false.
        /// </summary>
        public bool NeedsParameterizedDcLinkInformation
        {
            get { return (driveModuleOptions & 0x00000001) != 0; }
        }

        /// <summary>
        /// Returns the dictionary or null, so callers must check for null before looking up a type.
        /// </summary>
        public IReadOnlyDictionary<AbsolutePositionInterfaceType,MDDouble> MaxAbsPosInterfaceFreqLimit
        {
            get { return this.maxAbsPosInterfaceFreqLimit; }
        }

        public IReadOnlyDictionary<RelativePositionInterfaceType, MDDouble> MaxRelPosInterfaceFreqLimit
        {
            get { return this.maxRelPosInterfaceFreqLimit; }
        }
    }
}
