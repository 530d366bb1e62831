/*
 * Part of the AX8000 drive helper: private enums for file control, NC encoder position source and
 * position offset commands, plus a routine that reads probe unit settings from parameter data and
 * merges them into an inverter channel. It also defines the AX8xxx/AX5xxx main input, which looks
 * up a drive enum value from a position base and power and deep-clones its scaling data. The main
 * result class holds the resolutions, gear ratio and scaling factors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        private enum DSLFileCtrlEnum : int
        {
            eFileCtrl_Delete = 0,
            eFileCtrl_Save = 1,
            eFileCtrl_DeleteUserFileSystem = 2,
        }

        private enum NcEncPosSrc_DS402 : int
        {
            Feedback1 = 0,
            Feedback2 = 1,
        }

        private enum PositionOffsetCmd : int
        {
            None = 0,
            StorePositionOffsetEncoder = 1,
            StoreAdditionalPositionOffsetEncoder = 2,
            DeletePositionOffsetEncoder = 3,
            DeleteAdditionalPositionOffsetEncoder = 4,
            StorePositionOffsetDrive = 5,
            StoreAdditionalPositionOffsetDrive = 6,
            DeletePositionOffsetDrive = 7,
            DeleteAdditionalPositionOffsetDrive = 8,
        }

        /// <summary>
        /// Reads the probe units of an inverter channel from the parameters and merges them into the channel
        /// </summary>
        private async Task UpdateProbeUnitsFromParaAsync(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Only inverter channels carry probe units; any other node, a null node or null
            // parameters leave the tree untouched.
            if (drvTree == null || !(drvTree is DMInverterChannelType) || _parameters == null)
            {
                return;
            }
            IDriveTreeHelper.GetRootDMDrive(drvTree);
            DMInverterChannelType channel = (DMInverterChannelType)drvTree;
            int chnId = channel.ChnId;
            // Reads the set values, not the actual values, of this channel's probe parameters; a
            // null result means there is nothing to merge.
            List<ProbeUnitType> probeUnits = await GetProbeUnitFunctionFromPara(drvTree, _parameters, chnId, WhichValue.SetValue);
            if (probeUnits == null)
            {
                return;
            }
            // With no existing list, the list just read is adopted as it is.
            if (channel.ProbeUnit == null)
            {
                channel.ProbeUnit = probeUnits;
                return;
            }
            foreach (ProbeUnitType probeUnit in probeUnits)
            {
                // Units are matched by ID: unknown ones are appended, and known ones are updated
                // in place so the existing objects keep their identity.
                ProbeUnitType existing = channel.ProbeUnit.FirstOrDefault(p => p.ID == probeUnit.ID);
                if (existing == null)
                {
                    channel.ProbeUnit.Add(probeUnit);
                    continue;
                }
                existing.IsConfigured = probeUnit.IsConfigured;
                existing.ProbeValueSource = probeUnit.ProbeValueSource;
                existing.SupportedProbeValueSources = probeUnit.SupportedProbeValueSources;
                existing.ProbeControl.ActivePositiveEdge = probeUnit.ProbeControl.ActivePositiveEdge;
                existing.ProbeControl.ActiveNegativeEdge = probeUnit.ProbeControl.ActiveNegativeEdge;
                if (existing.Mux != null)
                {
                    // The loop runs over the existing Mux list by index, so the unit just read is
                    // expected to have a Mux entry at each of those positions.
                    for (int i = 0; i < existing.Mux.Count; i++)
                    {
                        // Signals are copied only into an empty existing list from a non-empty
                        // one, so a populated list is never extended. For example, existing 0 and
                        // read 3 copies all 3, but existing 2 and read 3 copies none.
                        if (existing.Mux[i]?.SupportedSignals?.Count == 0
                            && probeUnit.Mux[i]?.SupportedSignals?.Count > 0)
                        {
                            foreach (ProbeUnitSignalType signal in probeUnit.Mux[i].SupportedSignals)
                            {
                                existing.Mux[i].SupportedSignals.Add(signal);
                            }
                        }
                        // The selection is always taken from the value just read, whether or not
                        // any signals were copied.
                        existing.Mux[i].SignalSelection = probeUnit.Mux[i].SignalSelection;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parameters MainInput, for AX8xxx/AX5xxx
    /// </summary>
    internal class AX8yxxAxisMainInput : AxisMainInput
    {
        public bool IsDrvJerkFactorNewCal { get; internal set; }
        public DriveModuloType DrvModulo { get; internal set; }
        public AsynchronDaldaRelMode AsyncDaldaRelMode { get; internal set; }
        public ScalingFactor CurPosResoFb2 { get; internal set; }
        public List<EnumInfoType> NcPosEnumInfos { get; set; }
        /// <summary>
        /// Each enum value packs the base in bits 8 to 11 and the power in bits 0 to 7. For
        /// example, 0x203 gives base 2 and power 3. The method returns the first match, or null for
        /// no match or an empty list. NcPosEnumInfos must be set before calling.
        /// </summary>
        public int? GetNcPosEnumValue(Int64 nPosBase, Int64 nPosPow)
        {
            foreach (var enumInfo in this.NcPosEnumInfos)
            {
                Int64 enumValue = enumInfo.Enum;
                Int64 dwBase = (enumValue >> 8) & 0xF;
                Int64 dwPow = enumValue & 0xFF;
                if (dwBase == nPosBase && dwPow == nPosPow)
                {
                    return (int)enumValue;
                }
            }
            return null;
        }
        public List<EnumInfoType> NcPosPerSecondEnumInfos { get; set; }
        /// <summary>
        /// Uses the same base and power decoding as GetNcPosEnumValue, applied to the per-second
        /// enum list; this list must also be non-null.
        /// </summary>
        public int? GetNcPosPerSecondEnumValue(Int64 nPosBase, Int64 nPosPow)
        {
            foreach (var enumInfo in this.NcPosPerSecondEnumInfos)
            {
                Int64 enumValue = enumInfo.Enum;
                Int64 dwBase = (enumValue >> 8) & 0xF;
                Int64 dwPow = enumValue & 0xFF;
                if (dwBase == nPosBase && dwPow == nPosPow)
                {
                    return (int)enumValue;
                }
            }
            return null;
        }
        /// <summary>
        /// True only when a second feedback exists, is used in drive control and has a weight.
        /// </summary>
        public bool IsFeedback2UsedInDrvCtrlAndWeighted()
        {
            return DMFeedback2 != null && DMFeedback2.UsedInController && DMFeedback2.HasWeight;
        }

        public AX8yxxAxisMainInput Clone()
        {
            // Base fields come from CopyTo, and each reference-typed extra then gets its own
            // clone, so the copy shares no factor, modulo or enum objects with the source.
            AX8yxxAxisMainInput input = new AX8yxxAxisMainInput();
            base.CopyTo(input);
            input.IsDrvJerkFactorNewCal = this.IsDrvJerkFactorNewCal;
            input.AsyncDaldaRelMode = this.AsyncDaldaRelMode;
            if(this.CurPosResoFb2 != null)
            {
                input.CurPosResoFb2 = this.CurPosResoFb2.Clone();
            }
            if (this.DMFeedback2 != null)
            {
                input.DMFeedback2 = this.DMFeedback2.Clone();
            }
            // The cast to object makes this a reference null check, so it bypasses any == operator
            // defined on DriveModuloType.
            if ((object)this.DrvModulo != null)
            {
                input.DrvModulo = this.DrvModulo.Clone();
            }
            if (this.NcPosEnumInfos != null)
            {
                // Each enum entry is cloned into a new list; a null list stays null in the copy.
                input.NcPosEnumInfos = new List<EnumInfoType>();
                foreach (var enumInfo in this.NcPosEnumInfos)
                {
                    input.NcPosEnumInfos.Add(enumInfo.Clone());
                }
            }
            if (this.NcPosPerSecondEnumInfos != null)
            {
                input.NcPosPerSecondEnumInfos = new List<EnumInfoType>();
                foreach (var enumInfo in this.NcPosPerSecondEnumInfos)
                {
                    input.NcPosPerSecondEnumInfos.Add(enumInfo.Clone());
                }
            }
            return input;
        }
    };

    /// <summary>
    /// Parameters MainResult, for AX8xxx/AX5xxx
    /// </summary>
    public class AX8yxxAxisMainResult : AxisMainResult
    {
        /// <summary>
        /// The current Feedback1 position resolution for AX8xxx/AX5xxx
        /// </summary>
        public ScalingFactor DrvPosResoFb1 { get; internal set; }
        /// <summary>
        /// The current Feedback2 position resolution for AX8xxx
        /// </summary>
        public ScalingFactor DrvPosResoFb2 { get; internal set; }
        /// <summary>
        /// Motor-to-gearbox revolution ratio that applies to the second feedback.
        /// </summary>
        public GearRatio DrvGearRatioFb2 { get; internal set; }
        /// <summary>
        /// All possible position resolutions for AX8xxx/AX5xxx
        /// </summary>
        public Dictionary<double, String> DrvPossiblePosResos { get; internal set; }

        public double? DrvFollowingErr { get; internal set; }
        public ScalingFactor DrvVeloFactor { get; internal set; }
        public ScalingFactor DrvAccelFactor { get; internal set; }
        public ScalingFactor DrvJerkFactor { get; internal set; }
        /// <summary>
        /// Holds the enum index chosen for each scaling quantity; the position indices may be null.
        /// </summary>
        public ScalingIndex DrvScalingIndex { get; internal set; }
    }
}
