/*
 * Maps a drive's ProductRevision or OrderCode to the options its family offers, by testing the
 * string against family regex patterns kept elsewhere in the class (AX5xxx, AX8xxx, ELJP72xx and
 * the rest). From that match it picks digital input usages, builds default probe units, limit
 * switch and hardware enable objects, and decides whether one drive can be compared with or
 * imported into another. In each if/else chain the first matching family wins, so moving a branch
 * changes the result for revisions that match more than one pattern. VerifyIfImportableDrive runs
 * VerifyIfComparableDrive first and adds its own checks only when that passes. Those checks
 * compare fields that GetAxAxisModuleFeatureCode reads from the dash-separated revision. ResetAll
 * resets one inverter channel through the tcLogic object, and GetDpiAwareness caches its result in
 * the dpiAwareness field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CalreTra.TcDriveManagerLib.Culture;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
    {
        #region 获取数字IO接口使用选项
        /// <summary>
        /// 获取当前驱动模块针对指定数字IO接口支持的使用方式
        /// </summary>
        /// <param name="drvData">驱动模块</param>
        /// <param name="nDigIoId">数字IO接口的Id</param>
        /// <returns></returns>
        public static List<DigitalIOUsageType> GetDigitalIOSupportedUsages(TcDMDrive drvData, int nDigIoId)
        { 
            // The list starts empty and is filled by at most one family branch below, so an
            // unknown family or an unlisted input Id gives an empty list, never null.
            List<DigitalIOUsageType> supportedUsages = new List<DigitalIOUsageType>();
            // A null drive or an empty revision returns the empty list before any regex call, so
            // the Regex.IsMatch calls below never get a null input.
            if (string.IsNullOrEmpty(drvData?.ProductRevision))
                return supportedUsages;

            // AX5xxx
            if (Regex.IsMatch(drvData.ProductRevision, AX5xxx))
            {
                // For AX5xxx every input Id gets both limit switches, probe unit 1 and hardware
                // enable. The Id then adds more: Id 3 gives these four plus ready-to-operate input
                // (5 entries), Id 7 gives six, and Id 8 or higher gives only the four.
                supportedUsages.Add(DigitalIOUsageType.PostiveLimitSwitch);
                supportedUsages.Add(DigitalIOUsageType.NegativeLimitSwitch);
                supportedUsages.Add(DigitalIOUsageType.ProbeUnit1);
                supportedUsages.Add(DigitalIOUsageType.HardwareEnable);
                if (nDigIoId < 7)
                    supportedUsages.Add(DigitalIOUsageType.ReadyToOperationInput);
                // Id 7 is the only input that offers output usages. It never offers the
                // ready-to-operate input, because the test above needs Id below 7.
                if (nDigIoId == 7)
                {
                    supportedUsages.Add(DigitalIOUsageType.ReadyToOperationOutput);
                    supportedUsages.Add(DigitalIOUsageType.DiagnosticOutput);
                }
            }
            // AX8xxx
            else if (Regex.IsMatch(drvData.ProductRevision, AX8xxx))
            {
                // DI0,DI1:-0112/0122(STO); -0212/0222(STO&SBC)
                if (Regex.IsMatch(drvData.ProductRevision, @"^AX8[1-2]\d\d-0[1-2]\d\d") && 
                    (nDigIoId == 0 || nDigIoId == 1))
                    return supportedUsages;
                else
                {
                    // Reached for every AX8xxx input except inputs 0 and 1 of revisions that match
                    // the pattern above; those return an empty list. Inputs 0 and 1 of AX8xxx
                    // revisions outside that pattern still get the limit switch and hardware
                    // enable usages.
                    supportedUsages.Add(DigitalIOUsageType.PostiveLimitSwitch);
                    supportedUsages.Add(DigitalIOUsageType.NegativeLimitSwitch);
                    supportedUsages.Add(DigitalIOUsageType.HardwareEnable);
                    // DI2,DI3
                    if (nDigIoId == 2 || nDigIoId == 3)
                    {
                        // Only inputs 2 and 3 offer probe units on AX8xxx, and each offers both
                        // units. Input 2, for example, gives limit switches, hardware enable,
                        // probe 1 and probe 2.
                        supportedUsages.Add(DigitalIOUsageType.ProbeUnit1);
                        supportedUsages.Add(DigitalIOUsageType.ProbeUnit2);
                    }
                }
            }
            // ELJP72xx
            else if (Regex.IsMatch(drvData.ProductRevision, ELJP72xx) ||
                     Regex.IsMatch(drvData.ProductRevision, ELM72xx) ||
                     Regex.IsMatch(drvData.ProductRevision, ELJP74xx) ||
                     Regex.IsMatch(drvData.ProductRevision, EL7062) ||
                     Regex.IsMatch(drvData.ProductRevision, ASI8xxx))
            {
                // For this group only Id 0 maps to probe unit 1. Every other Id, including
                // negative or out-of-range values, maps to probe unit 2, so the list is never
                // empty here.
                if (nDigIoId == 0)
                    supportedUsages.Add(DigitalIOUsageType.ProbeUnit1);
                else
                    supportedUsages.Add(DigitalIOUsageType.ProbeUnit2);
            }
            // AMI8261
            else if (Regex.IsMatch(drvData.ProductRevision, AMI8xxx))
            {
                // DI0,DI1:-0100
                if (Regex.IsMatch(drvData.ProductRevision, @"^AMI8\d\d\d-\d\d00"))
                {
                    // For AMI8xxx revisions whose suffix has 00 as its third and fourth digits,
                    // input 0 offers probe 1 and input 1 offers probe 2. Any other Id gets an
                    // empty list. NewCoEProbeUnit uses the same inputs for this variant.
                    if (nDigIoId == 0)
                        supportedUsages.Add(DigitalIOUsageType.ProbeUnit1);

                    if (nDigIoId == 1)
                        supportedUsages.Add(DigitalIOUsageType.ProbeUnit2);
                }
                // DI2,DI3 -0190
                else if (Regex.IsMatch(drvData.ProductRevision, @"^AMI8\d\d\d-\d\d90"))
                {
                    // For the suffix ending in 90, the probe inputs move to 2 and 3. AMI8xxx
                    // revisions with any other suffix fall through both tests and offer nothing.
                    if (nDigIoId == 2)
                        supportedUsages.Add(DigitalIOUsageType.ProbeUnit1);

                    if (nDigIoId == 3)
                        supportedUsages.Add(DigitalIOUsageType.ProbeUnit2);
                }
            }
            // ELJP70xx
            else if (Regex.IsMatch(drvData.ProductRevision, ELJP70xx))
            {
                // ELJP70xx offers only its own hardware enable usage, and only on inputs 0 and 1.
                // Other Ids return empty.
                if (nDigIoId == 0 || nDigIoId == 1)
                    supportedUsages.Add(DigitalIOUsageType.ELJP70xx_HardwareEnable);
            }
            // Revisions that match no family reach this line with the empty list created at the
            // start.
            return supportedUsages;
        }
        #endregion

        #region ProbeUnit
        /// <summary>
        /// Picks the probe unit layout by family. The listed families get the single-mux CoE layout
        /// and AX5xxx gets the two-mux SoE layout. A null drive, an empty revision or an unknown
        /// family gets a bare ProbeUnitType with only ID set. The CoE list is tested first, so a
        /// revision matching both lists gets the CoE layout.
        /// </summary>
        public static ProbeUnitType NewProbeUnit(TcDMDrive drvData, int nProbeUnitId)
        {
            // AX8xxx
            if (!string.IsNullOrEmpty(drvData?.ProductRevision) && 
                (Regex.IsMatch(drvData.ProductRevision, AX8xxx) ||
                 Regex.IsMatch(drvData.ProductRevision, ELJP72xx) ||
                 Regex.IsMatch(drvData.ProductRevision, ELJP70xx) ||
                 Regex.IsMatch(drvData.ProductRevision, ELJP74xx) ||
                 Regex.IsMatch(drvData.ProductRevision, AMI8xxx) ||
                 Regex.IsMatch(drvData.ProductRevision, ELM72xx) ||
                 Regex.IsMatch(drvData.ProductRevision, EL7062) ||
                 Regex.IsMatch(drvData.ProductRevision, ASI8xxx)))
            {
                // Reached only after the revision was checked as non-empty; NewCoEProbeUnit reads
                // ProductRevision in its object initializer.
                return NewCoEProbeUnit(drvData, nProbeUnitId);
            }
            // AX5xxx
            else if (!string.IsNullOrEmpty(drvData?.ProductRevision) && Regex.IsMatch(drvData.ProductRevision, AX5xxx))
            {
                // The SoE layout depends only on the Id, so the drive is not passed on.
                return NewSoEProbeUnit(nProbeUnitId);
            }
            else
                return new ProbeUnitType() { ID = nProbeUnitId };
        }

        internal static ProbeUnitType NewSoEProbeUnit(int nProbeUnitId)
        {
            // Two muxes with Ids 0 and 1 exist so that the Mux2 and combined logic operations in
            // the supported list have a second input to refer to. The chosen defaults are Mux1,
            // single measuring, activation by command and Feedback1, and each is also the first
            // entry of its supported list.
            return new ProbeUnitType()
            {
                ID = nProbeUnitId,
                ProbeControl = new ProbeUnitTypeProbeControl(),
                Mux = new List<ProbeUnitTypeMux>()
                {
                    new ProbeUnitTypeMux() { Id = 0 },
                    new ProbeUnitTypeMux() { Id = 1 }
                },
                Logic = new ProbeUnitTypeLogic()
                {
                    LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux1,
                    SupportedLogicOperations = new List<ProbeUnitTypeLogicLogicOperation>()
                    {
                        ProbeUnitTypeLogicLogicOperation.Mux1,
                        ProbeUnitTypeLogicLogicOperation.Mux2,
                        ProbeUnitTypeLogicLogicOperation.Mux1AndMux2,
                        ProbeUnitTypeLogicLogicOperation.Mux1OrMux2,
                        ProbeUnitTypeLogicLogicOperation.Mux1AndRisingEdgeMux2
                    }
                },
                Mode = ProbeUnitTypeMode.SingleMeasuring,
                SupportedModes = new List<ProbeUnitTypeMode>()
                {
                    ProbeUnitTypeMode.SingleMeasuring,
                    ProbeUnitTypeMode.ContinousMeasuring
                },
                AutoActivation = ProbeUnitTypeAutoActivation.ActivationWithCommand,
                SupportedAutoActivation = new List<ProbeUnitTypeAutoActivation>()
                {
                    ProbeUnitTypeAutoActivation.ActivationWithCommand,
                    ProbeUnitTypeAutoActivation.AutoActivationFromSafteOpToOP
                },
                ProbeValueSource = ProbeUnitTypeProbeValueSource.Feedback1Value,
                SupportedProbeValueSources = new List<ProbeUnitTypeProbeValueSource>()
                {
                    ProbeUnitTypeProbeValueSource.Feedback1Value,
                    ProbeUnitTypeProbeValueSource.Feedback2Value
                }
            };
        }

        /// <summary>
        /// Builds a unit with one mux, fixed Mux1 logic and Feedback1 as the only value source. It
        /// then binds a fixed hardware input as the mux signal for the families whose input wiring
        /// is known below.
        /// </summary>
        internal static ProbeUnitType NewCoEProbeUnit(TcDMDrive drvData, int nProbeUnitId)
        {
            // CanActivateBothPosAndNegEdge is false only for ELJP74xx revisions and true for all
            // other families routed here.
            ProbeUnitType pbUnit = new ProbeUnitType()
            {
                ID = nProbeUnitId,
                ProbeControl = new ProbeUnitTypeProbeControl()
                {
                    CanActivateBothPosAndNegEdge = !Regex.IsMatch(drvData.ProductRevision, ELJP74xx)
                },
                Mux = new List<ProbeUnitTypeMux>()
                {
                    new ProbeUnitTypeMux() { Id = 0 }
                },
                Logic = new ProbeUnitTypeLogic()
                {
                    LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux1
                },
                Mode = ProbeUnitTypeMode.SingleMeasuring,
                SupportedModes = new List<ProbeUnitTypeMode>()
                {
                    ProbeUnitTypeMode.SingleMeasuring,
                    ProbeUnitTypeMode.ContinousMeasuring
                },
                ProbeValueSource = ProbeUnitTypeProbeValueSource.Feedback1Value,
                SupportedProbeValueSources = new List<ProbeUnitTypeProbeValueSource>()
                {
                    ProbeUnitTypeProbeValueSource.Feedback1Value
                }
            };

            // AX8xxx and ELJP70xx match neither branch below, so for them the mux keeps no preset
            // signal and no supported signal.
            if (!string.IsNullOrEmpty(drvData?.ProductRevision))
            {
                if (Regex.IsMatch(drvData.ProductRevision, ELJP72xx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELJP74xx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELM72xx) ||
                    Regex.IsMatch(drvData.ProductRevision, EL7062) ||
                    Regex.IsMatch(drvData.ProductRevision, ASI8xxx))
                {
                    // Probe unit Id n becomes the 1-based label n+1 in Tag and Name, while Number
                    // keeps the 0-based n. For example, Id 1 gives Tag 2, "Digital Input 2" and
                    // Number 1, which fits GetDigitalIOSupportedUsages, where input 0 offers probe
                    // 1.
                    int di = nProbeUnitId + 1;
                    ProbeUnitTypeSignalSelectionHardware hardware = new ProbeUnitTypeSignalSelectionHardware()
                    {
                        Tag = di,
                        Trigger = new DigitalIoType()
                        {
                            Name = $"Digital Input {di}",
                            Number = nProbeUnitId,
                            Type = DigitalIoTypeType.Input
                        }
                    };
                    // The same hardware object is added as the supported signal and set as the
                    // selection, so the mux starts with a valid choice.
                    pbUnit.Mux[0].SupportedSignals.Add(hardware);
                    pbUnit.Mux[0].SignalSelection = hardware;
                }
                else if (Regex.IsMatch(drvData.ProductRevision, AMI8xxx))
                {
                    if (Regex.IsMatch(drvData.ProductRevision, @"^AMI8\d\d\d-\d\d00"))
                    {
                        // Same Id-to-input mapping as the group above. This fits the 00 variant
                        // offering probes on inputs 0 and 1.
                        int di = nProbeUnitId + 1;
                        ProbeUnitTypeSignalSelectionHardware hardware = new ProbeUnitTypeSignalSelectionHardware()
                        {
                            Tag = di,
                            Trigger = new DigitalIoType()
                            {
                                Name = $"Digital Input {di}",
                                Number = nProbeUnitId,
                                Type = DigitalIoTypeType.Input
                            }
                        };
                        pbUnit.Mux[0].SupportedSignals.Add(hardware);
                        pbUnit.Mux[0].SignalSelection = hardware;
                    }
                    else if (Regex.IsMatch(drvData.ProductRevision, @"^AMI8\d\d\d-\d\d90"))
                    {
                        // The 90 variant uses inputs 2 and 3. Id 0 gives label 3 with Number 2,
                        // and any other Id gives label 4 with Number 3, so Number always equals
                        // the label minus one.
                        int di = nProbeUnitId == 0 ? 3 : 4;
                        ProbeUnitTypeSignalSelectionHardware hardware = new ProbeUnitTypeSignalSelectionHardware()
                        {
                            Tag = di,
                            Trigger = new DigitalIoType()
                            {
                                Name = $"Digital Input {di}",
                                Number = di - 1,
                                Type = DigitalIoTypeType.Input
                            }
                        };
                        pbUnit.Mux[0].SupportedSignals.Add(hardware);
                        pbUnit.Mux[0].SignalSelection = hardware;
                    }
                }
            }
            // AMI8xxx revisions with a suffix other than 00 or 90 return the unit without a
            // selected signal.
            return pbUnit;
        }
        #endregion ProbeUnit

        /// <summary>
        /// This method tests OrderCode, not ProductRevision. AX8xxx, ELJP72xx and AMI8xxx get
        /// NoLimitSwitch with no reaction list. AX5xxx also gets three supported reactions. Any
        /// other family keeps only the direction and the constructor defaults.
        /// </summary>
        public static PositionLimitSwitchType NewLimitSwitchType(TcDMDrive drvData, PositionLimitSwitchTypeDirection direction)
        {
            PositionLimitSwitchType limit = new PositionLimitSwitchType()
            {
                Direction = direction
            };
            /// AX8xxx doesn't support this optional parameter
            if (Regex.IsMatch(drvData.OrderCode, AX8xxx) ||
                Regex.IsMatch(drvData.OrderCode, ELJP72xx) ||
                Regex.IsMatch(drvData.OrderCode, AMI8xxx))
            {
                limit.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
            }
            else if (Regex.IsMatch(drvData.OrderCode, AX5xxx))
            {
                // AX5xxx is the only family here that fills SupportedReactions.
                limit.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                limit.SupportedReactions = new List<PositionLimitSwitchTypeReaction>()
                {
                    PositionLimitSwitchTypeReaction.EStopwithanerror,
                    PositionLimitSwitchTypeReaction.EStopwithawarning,
                    PositionLimitSwitchTypeReaction.Axishaltwithawarning
                };
            }
            // The caller always gets a new object with Direction set, whatever the family.
            return limit;
        }

        #region 比较/导入所需接口，请参考比较导入功能的实现进行了解，特别是轴模块与功能模块的判断
        /// <summary>
        /// 当前树节点是否支持对比 ; 请注意功率部件/CU等内在数据兼容性需自行实现
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public static bool IsCompareDriveSupported(IDriveTree drvTree)
        {
            // Any non-null tree node can be compared, except a single inverter channel node.
            return (drvTree != null && !(drvTree is DMInverterChannelType));
        }

        /// <summary>
        /// 当前树节点是否支持导入
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public static bool IsImportDriveSupported(IDriveTree drvTree)
        {
            // Import needs compare support plus a root drive that is an axis module or a
            // regenerator. A channel node is therefore rejected by the first condition, even when
            // its root qualifies.
            bool bSupported = IsCompareDriveSupported(drvTree);

            /// import is only possible from a axis module node 
            TcDMDrive drvData = (drvTree != null) ? IDriveTreeHelper.GetRootDMDrive(drvTree) : null;
            // GetRootDMDrive is only called for a non-null node; a null node gives drvData null
            // and so false.
            return (bSupported && drvData != null && (drvData.IsAxisModule || drvData.IsRegenerator));
        }

        /// <summary>
        /// 判断两个驱动是否可对比
        /// </summary>
        /// <param name="targetDrvData">目标驱动</param>
        /// <param name="sourceDrvData">源驱动</param>
        /// <returns></returns>
        public static VerifyResult VerifyIfComparableDrive(TcDMDrive targetDrvData, TcDMDrive sourceDrvData)
        {
            // Starts from a new VerifyResult and sets IsValid on every path. If either drive is
            // null, the result is invalid with no error message.
            VerifyResult vResult = new VerifyResult();
            if (targetDrvData == null || sourceDrvData == null)
            {
                vResult.IsValid = false;
                return vResult;
            }

            /// 模块属性不相同不可导入 比较
            if (targetDrvData.DriveModuleType != sourceDrvData.DriveModuleType)
            {
                // A different DriveModuleType is tolerated when both drives agree on the axis
                // module and power supply flags. Only a mismatch in one of those flags is rejected
                // with a message.
                if ((targetDrvData.IsAxisModule != sourceDrvData.IsAxisModule) ||
                    (targetDrvData.IsPowerSupply != sourceDrvData.IsPowerSupply))
                {
                    vResult.IsValid = false;
                    vResult.ErrMessage = string.Format(Strings._1_has_a_different_module_type_,
                        targetDrvData.ProductRevision, sourceDrvData.ProductRevision);
                    return vResult;
                }
            }

            // From here the branches are chosen by the target's family, and each one returns. For
            // most families the source only has to match the same family pattern, and a mismatch
            // gives IsValid false with no message.
            if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, ELJP72xx))
            {
                vResult.IsValid = (!string.IsNullOrEmpty(sourceDrvData?.ProductRevision) && Regex.IsMatch(sourceDrvData.ProductRevision, ELJP72xx));
                if (vResult.IsValid)
                {
                    // ELJP72xx also requires the first ten characters of both revisions to be
                    // equal, so two revisions that differ only after the tenth character are still
                    // comparable.
                    string ProductCode = targetDrvData.ProductRevision.Substring(0, 10);
                    string sourceProductCode = sourceDrvData.ProductRevision.Substring(0, 10);
                    if (ProductCode != sourceProductCode)
                    {
                        vResult.IsValid = false;
                        vResult.ErrMessage = string.Format(Strings._0_and_1_are_different_product,
                            targetDrvData.ProductRevision, sourceDrvData.ProductRevision);
                    }
                }
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, ELJP74xx))
            {
                vResult.IsValid = (!string.IsNullOrEmpty(sourceDrvData?.ProductRevision) && Regex.IsMatch(sourceDrvData.ProductRevision, ELJP74xx));
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, ELJP70xx))
            {
                vResult.IsValid = (!string.IsNullOrEmpty(sourceDrvData?.ProductRevision) && Regex.IsMatch(sourceDrvData.ProductRevision, ELJP70xx));
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, ELM72xx))
            {
                // ELM72xx, EL7062 and ASI8xxx need only a source revision in the same family.
                vResult.IsValid = Regex.IsMatch(sourceDrvData.ProductRevision, ELM72xx);
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, EL7062))
            {
                vResult.IsValid = Regex.IsMatch(sourceDrvData.ProductRevision, EL7062);
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, ASI8xxx))
            {
                vResult.IsValid = Regex.IsMatch(sourceDrvData.ProductRevision, ASI8xxx);
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, AMI8xxx))
            {
                // When both drives carry TcLink.Info, AMI8xxx drives are matched by their numeric
                // product code, not by text. Without that info, the source only has to match the
                // AMI8xxx pattern.
                if (targetDrvData.TcLink?.Info != null && sourceDrvData?.TcLink?.Info != null)
                {
                    uint nTargetAxisCode = (uint)targetDrvData.TcLink.Info.ProductCode;
                    uint nsourceAxisCode = (uint)sourceDrvData.TcLink.Info.ProductCode;
                    vResult.IsValid = (!string.IsNullOrEmpty(sourceDrvData?.ProductRevision) && nTargetAxisCode == nsourceAxisCode);
                }
                else
                {
                    vResult.IsValid = Regex.IsMatch(sourceDrvData.ProductRevision, AMI8xxx);
                }
                return vResult;
            }
            // AX5axxx feature group judging
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision) && Regex.IsMatch(targetDrvData.ProductRevision, AX5xxx))
            {
                // AX5xxx targets need an AX5xxx source. Channel count and software version are
                // checked later by VerifyIfImportableDrive.
                vResult.IsValid = (!string.IsNullOrEmpty(sourceDrvData?.ProductRevision) && Regex.IsMatch(sourceDrvData.ProductRevision, AX5xxx));
                return vResult;
            }
            else if (!string.IsNullOrEmpty(targetDrvData?.ProductRevision))
            {
                // For any other family the first three characters are compared. A mismatch is
                // accepted only when both are axis modules and each revision is in the AX8xxx,
                // AMP8xxx or MD8xxx set; for example an AX8xxx target and an MD8xxx axis module
                // source are valid.
                if (!string.IsNullOrEmpty(sourceDrvData?.ProductRevision) && targetDrvData.ProductRevision.Substring(0, 3) != sourceDrvData.ProductRevision.Substring(0, 3))
                {
                    // MD/AMP/AX8xxx的兼容性
                    if (targetDrvData.IsAxisModule && sourceDrvData.IsAxisModule &&
                        (Regex.IsMatch(targetDrvData.ProductRevision, AX8xxx) ||
                         Regex.IsMatch(targetDrvData.ProductRevision, AMP8xxx) ||
                         Regex.IsMatch(targetDrvData.ProductRevision, MD8xxx)
                         ) && (Regex.IsMatch(sourceDrvData.ProductRevision, AX8xxx) ||
                               Regex.IsMatch(sourceDrvData.ProductRevision, AMP8xxx) ||
                               Regex.IsMatch(sourceDrvData.ProductRevision, MD8xxx)))
                    {
                        vResult.IsValid = true;
                        return vResult;
                    }

                    // 不兼容的驱动
                    vResult.IsValid = false;
                    // Any other prefix mismatch is rejected, and the message names both revisions.
                    vResult.ErrMessage = string.Format(Strings._1_is_in_a_different_product_gr,
                        targetDrvData.ProductRevision, sourceDrvData.ProductRevision);
                    return vResult;
                }
            }

            // 完全兼容
            vResult.IsValid = true;
            // Reached when the three-character prefixes are equal, or when either revision is
            // empty. An empty target revision skips every family test and is treated as
            // compatible.
            return vResult;
        }

        /// <summary>
        /// 判断两个驱动是否可导入; targetDrv 目标驱动; sourceDrv 源驱动
        /// </summary>
        /// <param name="targetDrvData"></param>
        /// <param name="sourceDrvData"></param>
        /// <param name="ignorChannelCount">如果目标轴数小于被导入的源轴数，则导入将忽略被导入的轴</param>
        /// <returns></returns>
        public static VerifyResult VerifyIfImportableDrive(TcDMDrive targetDrvData, TcDMDrive sourceDrvData, bool ignorChannelCount)
        {
            // Warnings are written to WarningMessage and leave IsValid true; only ErrMessage paths
            // set it false. An exception in any step is caught, and the result is returned as it
            // stood at that point.
            VerifyResult vResult = new VerifyResult();
            try
            {
                /// Check if the target drive and source drive are compatible
                vResult = VerifyIfComparableDrive(targetDrvData, sourceDrvData);
                // Every check below runs only when the two drives are comparable, and each one
                // refines that result.
                if (vResult.IsValid)
                {
                    /// AMP8 with integrated motor
                    if (IsAMP8xxxWithMotor(sourceDrvData))
                    {
                        // import into a AMP8 with integrated motor is possible
                        if (IsAMP8xxxWithMotor(targetDrvData))
                        {
                            // An AMP8xxx source with an integrated motor can only go into a target
                            // that also has one; that case is valid with a warning. The early
                            // return skips all checks below for such sources.
                            vResult.WarningMessage = string.Format(Strings._0_has_an_integrated_motor_Scan,
                                targetDrvData.ProductRevision);
                        }
                        else
                        {
                            vResult.IsValid = false;
                            vResult.ErrMessage = string.Format(Strings._0_can_not_be_imported_from_1_w,
                                targetDrvData.ProductRevision, sourceDrvData.ProductRevision);
                        }
                        return vResult;
                    }

                    /// AMP8 with an integrated motor can be imported only from another AMP8 with integrated motor
                    if (Regex.IsMatch(targetDrvData.ProductRevision, AMP8xxx))
                    {
                        // The reverse case: an AMP8xxx target with an integrated motor is rejected
                        // when the source has no motor. AMP8xxx targets without a motor pass with
                        // no further checks.
                        if (IsAMP8xxxWithMotor(targetDrvData))
                        {
                            vResult.IsValid = false;
                            vResult.ErrMessage = string.Format(Strings._0_has_an_integrated_motor_but_, targetDrvData.ProductRevision,
                                sourceDrvData.ProductRevision);
                            return vResult;
                        }
                    }
                    /// AX5 channel count
                    else if (Regex.IsMatch(targetDrvData.ProductRevision, AX5xxx) && Regex.IsMatch(sourceDrvData.ProductRevision, AX5xxx))
                    {
                        // channel count
                        if (!ignorChannelCount)
                        {
                            // A channel count mismatch only warns, and ignorChannelCount skips the
                            // check completely.
                            int nTargetChannelCount = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.ChannelCount);
                            int nSourceChannelCount = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.ChannelCount);
                            if (nTargetChannelCount != nSourceChannelCount)
                            {
                                vResult.WarningMessage = string.Format(Strings._0_has_different_channel_count_,
                                    sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                        }

                        // IsValid is still true here, because the steps above in this branch only
                        // set a warning. Any version warning below replaces the channel count
                        // warning, since there is only one WarningMessage.
                        if (vResult.IsValid)
                        {
                            int nTargetSWVersion = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.SoftwareVersion);
                            int nSourceSWVersion = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.SoftwareVersion);
                            // Software versions come from the third revision field. Crossing 210
                            // is tested before crossing 100, and only a newer source without a
                            // crossing warns about new features. For example, source 205 and
                            // target 215 cross 210; source 95 and target 105 cross 100; source 150
                            // and target 120 give the new-features warning; source 120 and target
                            // 150 give nothing.
                            if ((nSourceSWVersion < 210 && nTargetSWVersion >= 210) ||
                                (nSourceSWVersion >= 210 && nTargetSWVersion < 210))
                            {
                                vResult.WarningMessage = string.Format(Strings._0_is_NOT_compatible_with_1,
                                    sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                            else if ((nSourceSWVersion < 100 && nTargetSWVersion >= 100) ||
                                     (nSourceSWVersion >= 100 && nTargetSWVersion < 100))
                            {
                                vResult.WarningMessage = string.Format(Strings._0_is_NOT_compatible_with_1_due,
                                    sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                            else if (nSourceSWVersion > nTargetSWVersion)
                            {
                                vResult.WarningMessage = string.Format(Strings._0_has_new_features_which_are_n,
                                    sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                        }
                    }
                    /// AX8xxx/MD channel count
                    else if (Regex.IsMatch(targetDrvData.ProductRevision, AX8xxx) || Regex.IsMatch(targetDrvData.ProductRevision, MD8xxx))
                    {
                        // channel count
                        if (!ignorChannelCount)
                        {
                            // For AX8xxx and MD8xxx targets the channel count check matches AX5xxx
                            // and also warns only.
                            int nTargetChannelCount = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.ChannelCount);
                            int nSourceChannelCount = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.ChannelCount);
                            if (nTargetChannelCount != nSourceChannelCount)
                            {
                                vResult.WarningMessage = string.Format(Strings._0_has_different_channel_count_,
                                    sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                        }
                        // hardware
                        int nTargetHW = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.Hardware);
                        // The hardware field is the second revision field. A mismatch sets a
                        // warning and returns at once, so IsValid stays true and the software
                        // version check is skipped.
                        int nSourceHW = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.Hardware);
                        if (nTargetHW != nSourceHW)
                        {
                            vResult.WarningMessage = string.Format(Strings._0_and_1_are_different_product_,
                                targetDrvData.ProductRevision, sourceDrvData.ProductRevision);
                            return vResult;
                        }
                        // SW version
                        if (vResult.IsValid)
                        {
                            int nTargetSWVersion = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.SoftwareVersion);
                            int nSourceSWVersion = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.SoftwareVersion);
                            // Here only a newer source warns; there are no version thresholds as
                            // with AX5xxx.
                            if (nSourceSWVersion > nTargetSWVersion)
                            {
                                vResult.WarningMessage = string.Format(Strings._0_has_new_features_which_are_n,
                                    sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                        }
                    }
                    /// ELM72xx channel count
                    else if (Regex.IsMatch(targetDrvData.ProductRevision, ELM72xx))
                    {
                        // channel count
                        if (!ignorChannelCount)
                        {
                            // ELM72xx targets only check the channel count, unless
                            // ignorChannelCount is set.
                            int nTargetChannelCount = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.ChannelCount);
                            int nSourceChannelCount = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.ChannelCount);
                            if (nTargetChannelCount != nSourceChannelCount)
                            {
                                vResult.WarningMessage = string.Format(Strings._0_has_different_channel_count_,
                                     sourceDrvData.ProductRevision, targetDrvData.ProductRevision);
                            }
                        }
                    }
                    /// ELJP70xx hardware
                    else if (Regex.IsMatch(targetDrvData.ProductRevision, ELJP70xx))
                    {
                        // For ELJP70xx a hardware field mismatch is an error, unlike the warning
                        // for AX8xxx/MD8xxx.
                        int nTargetHW = GetAxAxisModuleFeatureCode(targetDrvData, AxisModuleFeatureCode.Hardware);
                        int nSourceHW = GetAxAxisModuleFeatureCode(sourceDrvData, AxisModuleFeatureCode.Hardware);
                        if (nTargetHW != nSourceHW)
                        {
                            vResult.IsValid = false;
                            vResult.ErrMessage = string.Format(Strings._0_and_1_are_different_product,
                                targetDrvData.ProductRevision, sourceDrvData.ProductRevision);
                            return vResult;
                        }
                    }
                }
            }
            catch (Exception ex) { }
            
            // Drives that matched none of the family branches keep the comparability result
            // unchanged.
            return vResult;
        }

        /// <summary>
        /// 获取模块某一功能代码
        /// </summary>
        /// <param name="dmDrive"></param>
        /// <param name="feature"></param>
        /// <returns></returns>
        private static int GetAxAxisModuleFeatureCode(TcDMDrive dmDrive, AxisModuleFeatureCode feature)
        {
            // Returns 0 for a null drive, an empty revision, a missing field or any parse failure.
            // Two drives that both lack data therefore give equal values and raise no mismatch
            // warning.
            if (dmDrive == null)
                return 0;

            string drvRevision = dmDrive.ProductRevision;
            if (string.IsNullOrEmpty(drvRevision))
                return 0;

            try
            {
                string[] strCode = drvRevision?.Split('-');
                if (strCode != null && strCode.Length > 0)
                {
                    // The channel count does not come from the revision text. AMP8xxx always
                    // counts as 1, axis modules use NrOfChannels from their database model, and
                    // anything else gives 0.
                    if (feature == AxisModuleFeatureCode.ChannelCount)
                    {
                        /// AMP8 series is always 1  channel
                        if (Regex.IsMatch(drvRevision, AMP8xxx))
                            return 1;
                        else if (dmDrive.IsAxisModule && dmDrive.DataBaseModel?.AxisModule != null)
                            return (int)dmDrive.DataBaseModel.AxisModule.NrOfChannels;
                    }
                    else if (feature == AxisModuleFeatureCode.Hardware)
                    {
                        // Fields are split on '-', so a revision such as "ABC-0012-0208" gives
                        // Hardware 12; int.Parse ignores the leading zeros.
                        if (strCode.Length >= 2)
                            return int.Parse(strCode[1]);
                    }
                    else if (feature == AxisModuleFeatureCode.SoftwareVersion)
                    {
                        // The same example gives SoftwareVersion 208. A revision with fewer than
                        // three fields gives 0.
                        if (strCode.Length > 2)
                            return int.Parse(strCode[2]);
                    }
                }
            }
            catch (Exception ex) { }

            // Reached for unsupported features, for channel counts with no database model and
            // after a swallowed exception.
            return 0;
        }
        #endregion 比较/导入所需接口

        /// <summary>
        /// AX8xxx and AX5xxx are tested on OrderCode, and ELJP70xx on ProductRevision. All three
        /// start at NoHardwareEnable but offer different disable reactions, and other families get
        /// a default HardwareEnableType.
        /// </summary>
        public static HardwareEnableType NewHardwareEnableType(TcDMDrive drvData)
        {
            HardwareEnableType hwt = new HardwareEnableType();
            if (Regex.IsMatch(drvData.OrderCode, AX8xxx))
            {
                hwt.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                hwt.SupportedDisableReactions = new List<HardwareEnableTypeDisableReaction>();
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.TorqueOff);
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.ClosedLoopRamp);
            }
            else if (Regex.IsMatch(drvData.OrderCode, AX5xxx))
            {
                hwt.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                hwt.SupportedDisableReactions = new List<HardwareEnableTypeDisableReaction>();
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.TorqueOff);
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.SlowDownToConfigedValue);
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.EmergencyRamp);
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.HaltRamp);
            }
            else if (Regex.IsMatch(drvData.ProductRevision, ELJP70xx))
            {
                hwt.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                hwt.SupportedDisableReactions = new List<HardwareEnableTypeDisableReaction>();
                hwt.SupportedDisableReactions.Add(HardwareEnableTypeDisableReaction.TorqueOff);
            }
            // For an unmatched family, SupportedDisableReactions is left as the constructor sets
            // it.
            return hwt;
        }

        #region ResetAll
        /// <summary>
        /// Works only on an inverter channel node and counts each reset step that succeeds. It
        /// returns true, and marks and notifies, only if at least one step succeeded; a zero return
        /// from ResetMotor or ResetFeedbeck counts as success.
        /// </summary>
        public bool ResetAll(TwinCATLogic tcLogic, IDriveTree drvTree, bool bResetSlots)
        {
            if (tcLogic != null && drvTree != null && drvTree is DMInverterChannelType)
            {
                int SuccessCount = 0;
                DMInverterChannelType chTree = (drvTree as DMInverterChannelType);
                if (chTree.Block != null)
                {
                    // For each block the motor, the commutation feedback and feedback 2 are reset
                    // with both flags false. The load is then removed whatever those resets
                    // returned, and the removal is not counted.
                    for (int i = 0; i < chTree.Block.Count; i++)
                    {
                        if (ResetMotor(tcLogic, chTree, i, false, false) == 0)
                            SuccessCount++;
                        if (ResetFeedbeck(tcLogic, chTree, i, FeedbackTypeFeedbackUse.Commutation, false, false) == 0)
                            SuccessCount++;
                        if (ResetFeedbeck(tcLogic, chTree, i, FeedbackTypeFeedbackUse.Feedback2, false, false) == 0)
                            SuccessCount++;
                        /// Remove the load
                        chTree.Block[i].RemoveLoad();
                    }

                    // Each digital IO function of the channel is reset through tcLogic; a null
                    // result or an invalid one is not counted.
                    List<IDigtalIOFunction> diFunctions = chTree.GetAllDigitalIOFunctions();
                    foreach (IDigtalIOFunction fun in diFunctions)
                    {
                        VerifyResult vr = tcLogic.ResetDigitalIOFunction(drvTree, fun);
                        if (vr != null && vr.IsValid)
                            SuccessCount++;
                    }
                }

                // Reset Parameters
                if (tcLogic.ResetParameters(drvTree))
                    SuccessCount++;

                // Reset SlotCfg
                if (bResetSlots)
                {
                    // Slot configuration is reset only when the caller asks for it.
                    if (tcLogic.ResetSlotsManager(drvTree))
                        SuccessCount++;
                }

                // Marking the root drive dirty and sending notifications happens only after a real
                // change, so a channel where nothing reset stays clean and returns false.
                if (SuccessCount > 0)
                {
                    TcDMDrive drvDataRoot = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    drvDataRoot.SetDirty();
                    /// Notify the connectived data content changed or probe changed
                    NotifyDataContentChanged(drvTree);
                    NotifyFieldbusConnectivityChanged(drvTree);
                    /// AX5: notify the other channel as well
                    if (Regex.IsMatch(drvDataRoot.OrderCode, AX5xxx))
                    {
                        if (drvDataRoot.Inverter.Channels.Count > 0)
                        {
                            // For AX5xxx the first other channel of the same inverter is also told
                            // its data changed; a single-channel inverter finds none and skips
                            // this.
                            DMInverterChannelType channel1 = drvDataRoot.Inverter.Channels.FirstOrDefault(c => c != drvTree);
                            if(channel1 != null)
                                NotifyDataContentChanged(channel1);
                        }
                    }
                    // True means at least one reset step succeeded; it does not mean every step
                    // did.
                    return true;
                }
            }
            return false;
        }
        #endregion ResetAll

        #region Auto Handle Scaling Gui
        /// <summary>
        /// The result is cached in dpiAwareness only when the shell major version is 15 or higher;
        /// a version of "16.0" gives 16 and caches -4. A missing version, a lower version or a
        /// parse exception caches nothing, so the lookup runs again on the next call and returns
        /// -2.
        /// </summary>
        public int GetDpiAwareness()
        {
            try
            {
                if (!dpiAwareness.HasValue)
                {
                    string sVersion = dm2Solution?.GetVSShellVersion();
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        string[] arrVersions = sVersion.Split('.');
                        if (arrVersions.Length > 0)
                        {
                            int iMajor = int.Parse(arrVersions[0]);
                            if (iMajor >= 15) // Visual Studio 2017 and above
                            {
                                dpiAwareness = -4; // per monitor aware v2
                            }
                        }
                    }
                }
            }
            catch { }

            return (dpiAwareness.HasValue) ? dpiAwareness.Value : -2; // system aware
        }
        #endregion Auto Handle Scaling Gui
    }
}
