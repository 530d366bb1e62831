/*
 * Derives motion settings for an NC or MC axis bound to a drive channel, reads its live values
 * back from the running target over ADS, and writes changed settings into the TwinCAT
 * configuration. Items in an NcAxisDefWrapper are filled in three slots:
 * UpdateNcAxisDefWrapperDynamicsNewValue fills NewValue from the maximum velocity and the load,
 * UpdateNcAxisDefWrapperOnlineValue fills OnlineValue from the target, and SaveNcParameter turns
 * changed items into XML for EnsureConsumeXml and then resets the items. The methods share
 * chnNcItemDic (channel id to axis tree item), NcCncMcConfig with its NC, MC and CNC ADS clients,
 * sysMan, and a cached protocol type. The remaining query methods walk from a drive channel to its
 * linked axis and return one runtime value, or null when any link in that chain is missing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;

using TCatSysManagerLib;
using TwinCAT;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;

using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    #region public class TwinCATLogic : DMReportable, IDisposable

    /// <summary>
    /// Class to do operations on TwinCAT
    /// </summary>
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        #region private/internal
        /// <summary>
        /// Computes default velocities, acceleration, deceleration and jerk from VmaxInNcUnit and
        /// the acceleration time, caps the dynamics at the axis maxima, and writes them all as
        /// NewValue items. It returns true when the values were written and false, with nothing
        /// changed, when the maximum velocity is not positive.
        /// </summary>
        internal bool UpdateNcAxisDefWrapperDynamicsNewValue(NcAxisDefWrapper ncwrapper,
            InverterChannelTypeBlockLoad load, double fAccTimeInS)
        {
            // A zero or negative maximum velocity would make every derived value zero or negative,
            // so the whole calculation is skipped and the method returns false.
            if (ncwrapper.VmaxInNcUnit > double.Epsilon)
            {
                //Set acceleration, less than motor maximum acceleration or NC maximum acceleration. 
                //We use 150% of VMax for a factor.
                double factor = 1.5;
                // Example: with VmaxInNcUnit 1000 and fAccTimeInS 0.5, acc = 1.5 * 1000 / 0.5 =
                // 3000. Deceleration starts from the same value and each is capped separately
                // below.
                double acc = factor * ncwrapper.VmaxInNcUnit / fAccTimeInS;
                //Set deceleration, less than motor maximum deceleration or NC maximum deceleration. 
                //We use 150% of VMax for a factor.
                var defaultDcc = acc;
                // With factor 1.5, factorJerk is 0.5 and factorJerk2 is 3. Taking the example of
                // 1000 and 0.5 s, jerk = 3 * 3 * 0.5 * 1000 / 0.25 = 18000.
                double factorJerk = factor - 1;
                double factorJerk2 = factor / factorJerk;
                //default jerk = factorJerk2 * factorJerk2 * factorJerk * Vmax / fAccTimeInS / fAccTimeInS
                double defaultJerk = factorJerk2 * factorJerk2 * factorJerk
                    * ncwrapper.VmaxInNcUnit / (fAccTimeInS * fAccTimeInS);

                ///Compare with NC maximum parameters.
                double defaultNcAcc = double.NaN;
                double defaultNcDcc = double.NaN;
                double defaultNcJerk = double.NaN;
                // This runs before the maximum items are looked up, so the lookups below see the
                // items as they stand after the load has been applied.
                SetNcAxisDefWrapperNewUnitWithLoad(ncwrapper, load);
                // Each maximum only lowers the derived value when its item exists, is a double
                // item and has an OldValue. Otherwise the derived value stays as computed and the
                // NaN placeholder is never used.
                var axisParaAccMax_param = ncwrapper.Items.FirstOrDefault(p
                    => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_AccelerationMaximum);
                if (axisParaAccMax_param != null && axisParaAccMax_param is NcAxisDefWrapperDoubleParaItem)
                {
                    // The cap uses OldValue, the value already stored for the axis, not a NewValue
                    // that this method or an earlier call may have set.
                    var v = ((NcAxisDefWrapperDoubleParaItem)axisParaAccMax_param).OldValue;
                    if (v.HasValue)
                    {
                        defaultNcAcc = v.Value;
                        acc = Math.Min(acc, defaultNcAcc);
                    }
                }
                var axisParaDccMax_param = ncwrapper.Items.FirstOrDefault(p
                    => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_DecelerationMaximum);
                if (axisParaDccMax_param != null && axisParaDccMax_param is NcAxisDefWrapperDoubleParaItem)
                {
                    var v = ((NcAxisDefWrapperDoubleParaItem)axisParaDccMax_param).OldValue;
                    if (v.HasValue)
                    {
                        defaultNcDcc = v.Value;
                        defaultDcc = Math.Min(defaultDcc, defaultNcDcc);
                    }
                }
                var axisParaJerkMax_param = ncwrapper.Items.FirstOrDefault(p
                    => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_JerkMaximum);
                if (axisParaJerkMax_param != null && axisParaJerkMax_param is NcAxisDefWrapperDoubleParaItem)
                {
                    var v = ((NcAxisDefWrapperDoubleParaItem)axisParaJerkMax_param).OldValue;
                    if (v.HasValue)
                    {
                        defaultNcJerk = v.Value;
                        defaultJerk = Math.Min(defaultJerk, defaultNcJerk);
                    }
                }

                // A known reference velocity is written unchanged. Without one, the fallback below
                // uses 110% of the maximum velocity, for example 1100 for a maximum of 1000.
                if (ncwrapper.VRefInNcUnit.HasValue)
                {
                    var item = ncwrapper.SetParameter(NcAxisDefWrapper.Drive_DrvParam_Analog_VeloReferenz,
                    NcAxisDefWrapper.NCWhichValue.NewValue, ncwrapper.VRefInNcUnit.Value);
                    if (item != null)
                    {
                        item.DisplayName = string.Format("Reference velocity", ncwrapper.VRefInNcUnit);
                    }
                }
                else
                {
                    var item = ncwrapper.SetParameter(NcAxisDefWrapper.Drive_DrvParam_Analog_VeloReferenz,
                        NcAxisDefWrapper.NCWhichValue.NewValue, ncwrapper.VmaxInNcUnit * 1.1);
                }

                //Set velocity
                ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Velo_Maximum,
                    NcAxisDefWrapper.NCWhichValue.NewValue, ncwrapper.VmaxInNcUnit);
                // Fast velocity is set equal to the maximum velocity rather than to a fraction of
                // it.
                ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Velo_Fast,
                    NcAxisDefWrapper.NCWhichValue.NewValue, ncwrapper.VmaxInNcUnit);

                // These defaults are fractions of the maximum velocity: 300 and 50 for a maximum
                // of 1000. In jog mode they may be replaced by fractions of the move distance
                // below.
                double v_fast = ncwrapper.VmaxInNcUnit * 0.3; //30%
                double v_slow = ncwrapper.VmaxInNcUnit * 0.05;//5%
                bool maneVelocityWithMoveDist = false;//Jog move with move distance property.
                // Only MoveStyle 0 applies the move-distance limit. Any other style keeps the
                // velocity-based manual speeds.
                if (load.MoveStyle == 0)
                { //Jog mode
                    // The flag is assigned inside the condition, so it only becomes true when the
                    // distance is positive and smaller than the maximum velocity. Example:
                    // distance 200 with maximum 1000 gives 60 fast and 10 slow. A distance of 0
                    // leaves the flag false because the assignment is short-circuited.
                    if (load.MaxMoveDistance > double.Epsilon &&
                        (maneVelocityWithMoveDist = load.MaxMoveDistance < ncwrapper.VmaxInNcUnit))
                    {
                        v_fast = load.MaxMoveDistance * 0.3;
                        v_slow = load.MaxMoveDistance * 0.05;
                    }
                }
                // The display name records which base was used, so a user can tell the 30% apart
                // from the motor-speed or move-distance case.
                var item1 = ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Velo_FastManual,
                    NcAxisDefWrapper.NCWhichValue.NewValue, v_fast);
                if (item1 != null)
                {
                    item1.DisplayName = maneVelocityWithMoveDist ?
                        "Manual velocity (fast): 30% of max NC jog speed" : "Manual velocity (fast): 30% of max motor speed";
                }
                var item2 = ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Velo_SlowManual,
                    NcAxisDefWrapper.NCWhichValue.NewValue, v_slow);
                if (item2 != null)
                {
                    item2.DisplayName = maneVelocityWithMoveDist ?
                        "Manual velocity (slow): 5% of max NC jog speed" : "Manual velocity (slow): 5% of max motor speed";
                }

                // Reference search and sync velocities are each 1% of the maximum, for example 10
                // for 1000. They are not limited by the jog distance.
                ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Velo_RefSearch,
                    NcAxisDefWrapper.NCWhichValue.NewValue, ncwrapper.VmaxInNcUnit * 0.01);//1%
                ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Velo_RefSync,
                    NcAxisDefWrapper.NCWhichValue.NewValue, ncwrapper.VmaxInNcUnit * 0.01);//1%


                //Set dynamics
                var item3 = ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Dynamic_Acceleration,
                    NcAxisDefWrapper.NCWhichValue.NewValue, acc);
                if (item3 != null)
                {
                    item3.DisplayName = string.Format("Acceleration with an acceleration time of {0}s and less than the max. dcceleration", fAccTimeInS);
                }


                // item3 is reused for the deceleration and jerk items. Each display name is set
                // only when SetParameter returned an item.
                item3 = ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Dynamic_Deceleration,
                    NcAxisDefWrapper.NCWhichValue.NewValue, defaultDcc);
                if (item3 != null)
                {
                    item3.DisplayName = string.Format("Decceleration with an decceleration time of {0}s and less than the max. decceleration", fAccTimeInS);
                }


                // The jerk written here is already capped by JerkMaximum when that item had an
                // OldValue.
                item3 = ncwrapper.SetParameter(NcAxisDefWrapper.AxisParam_Dynamic_Jerk,
                    NcAxisDefWrapper.NCWhichValue.NewValue, defaultJerk);
                if (item3 != null)
                {
                    item3.DisplayName = string.Format("Jerk with an acceleration time of {0}s", fAccTimeInS);
                    // The "less than max. jerk" text is chosen whenever the jerk-maximum item
                    // exists, whether or not its value took part in the cap.
                    if (axisParaJerkMax_param != null)
                    {
                        item3.DisplayName = string.Format("Jerk with an acceleration time of {0}s but less than max. jerk", fAccTimeInS);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Update NC-AxisDef params from NC online valus. 
        /// </summary>
        public async Task UpdateNcAxisDefWrapperOnlineValue(NcAxisDefWrapper ncwrapper, TreeItem nctreeItem)
        {
            // Any exception from the checks or from either branch ends the update. Items already
            // set keep their new OnlineValue, and the rest keep what they had.
            try
            {
                // Online values are only read when the target runtime is started, the
                // configuration and tree item exist, and the connection is online. Otherwise the
                // method returns without touching the wrapper.
                if (IsTargetTwinCATStarted() && NcCncMcConfig != null && nctreeItem != null && IsOnline())
                {
                    //online mode
                    TcDM2Ads ncAdsClient = null;
                    // For an NC axis, the tree item id is used as the NC axis id for every ADS
                    // read below.
                    if (ncwrapper.AxisType == NcCncMcAxisType.NC)
                    {
                        try
                        {
                            int nNcAxisId = nctreeItem.ItemId;
                            ncAdsClient = NcCncMcConfig.NcTcAdsClient;
                            // One read returns the whole parameter block, and the loop copies
                            // fields out of it by item path. Items whose path matches no branch
                            // are left unchanged.
                            var ncAxisPara = await NcAds.GetNcAxisParam(ncAdsClient, nNcAxisId);
                            if (ncAxisPara != null)
                            {
                                // The loop awaits inside for two paths. If a read throws, items
                                // later in the list are not updated.
                                foreach (var item in ncwrapper.Items)
                                {
                                    if (item.Path == NcAxisDefWrapper.Encoder_EncParam_ScaleFactor)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncScaleFactor);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_ScaleFactorNumerator)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncScaleFactorNumerator);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_ScaleFactorDenominator)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncScaleFactorDenominator);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_MaxCount)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.nEncMaxIncrement);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_Inc_RefSoftSyncMask)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.nEncRefSoftSyncMask);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_Inverse)
                                    {
                                        // Flags arrive as integers, so any nonzero value becomes
                                        // true.
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.bEncIsInverse != 0);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_ModuloFactor)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncModuloFactor);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_ReferenceSystem)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.nEncReferenceSystem);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_Offset)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncOffset);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Enable)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.bEncEnableSoftEndMinControl != 0);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Range)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncSoftEndMin);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Enable)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.bEncEnableSoftEndMaxControl != 0);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Range)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fEncSoftEndMax);
                                    }

                                    else if (item.Path == NcAxisDefWrapper.Drive_DrvParam_Inverse)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.bDriveIsInverse != 0);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Drive_DrvParam_Analog_VeloScale)
                                    {
                                        // Velocity scale is not part of the parameter block and is
                                        // fetched by a separate read. When that read returns no
                                        // value, the item keeps its previous online value.
                                        var veloScale = await NcAds.GetNcDriveParamDouble(ncAdsClient, nNcAxisId, 261u);
                                        if (veloScale.HasValue)
                                        {
                                            ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, veloScale.Value);
                                        }
                                    }
                                    else if (item.Path == NcAxisDefWrapper.Drive_DrvParam_Analog_VeloReferenz)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fDriveVeloReferenz);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Velo_Maximum)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fVeloMaximum);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Velo_Fast)
                                    {
                                        // Fast velocity also comes from its own read and is set
                                        // only when a value came back.
                                        var velo_fast = await NcAds.GetNcAxisParamDouble(ncAdsClient, nNcAxisId, 10u);
                                        if(velo_fast.HasValue)
                                        {
                                            ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, velo_fast.Value);
                                        }
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Velo_FastManual)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fVeloFastManual);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Velo_SlowManual)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fVeloSlowManual);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Velo_RefSearch)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fRefVeloSearch);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Velo_RefSync)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fRefVeloSync);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Dynamic_Acceleration)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fAccelerationDefault);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Dynamic_Deceleration)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fDecelerationDefault);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Dynamic_AccelerationMaximum)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fAccelerationMaximum);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Dynamic_DecelerationMaximum)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fDecelerationMaximum);
                                    }
                                    else if (item.Path == NcAxisDefWrapper.AxisParam_Dynamic_Jerk)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, ncAxisPara.fJerkDefault);
                                    }
                                }
                            }
                        }
                        catch (Exception exp10)
                        {
                        }
                    }
                    else if (ncwrapper.AxisType == NcCncMcAxisType.MC)
                    {
                        // For an MC axis, values come from raw reads on the MC ADS client, grouped
                        // by each item's top-level parameter block.
                        ncAdsClient = NcCncMcConfig.McTcAdsClient;
                        // Grouping items under their top-level TComData lets each block be read
                        // once, however many items point into it.
                        Dictionary<TComData, List<INcAxisDefWrapperParaItemGeneric>> temDic = new Dictionary<TComData, List<INcAxisDefWrapperParaItemGeneric>>();
                        foreach (var item in ncwrapper.Items)
                        {
                            if (item.MCParaData != null)
                            {
                                List<INcAxisDefWrapperParaItemGeneric> list;
                                // Items that share the same top block land in one list. The
                                // Contains check keeps an item from being added twice.
                                if (temDic.TryGetValue(item.MCParaData.GetTopPara() as TComData, out list))
                                {
                                    if (!(list.Contains(item)))
                                        list.Add(item);
                                }
                                else
                                {
                                    temDic.Add(item.MCParaData.GetTopPara() as TComData, new List<INcAxisDefWrapperParaItemGeneric>(new[] { item }));
                                }
                            }
                        }

                        // Each group has its own try, so a failed read or parse for one block
                        // leaves the other blocks to be read.
                        foreach (var kvp in temDic)
                        {
                            try
                            {
                                var temCom = kvp.Key;
                                // The index group is the target tree item object id and the index
                                // offset is the parameter's PTCID, both taken from the top block.
                                var dwHdlGrp = (uint)temCom.TargetSmTreeItemObjectId;
                                var dwIndex = (uint)temCom.PTCID;
                                // Rounds the bit size to whole bytes: 32 bits gives 4.5 and
                                // truncates to 4, and 12 bits gives 2.0, so 2.
                                var nlen = (int)((double)(temCom.BitSize) / 8.0 + 0.5);
                                var readValue = await ncAdsClient.Read(dwHdlGrp, dwIndex, nlen);
                                // The bytes are decoded into the block's ActValue, which also
                                // fills its sub-items, before the items are matched below.
                                temCom.SetValueFromByteArr(WhichValue.ActValue, readValue);
                                foreach (var item in kvp.Value)
                                {
                                    TComDataItem i = null;
                                    // An item bound to the top block itself takes the block's
                                    // value. Any other item is matched to a sub-item by path, and
                                    // an item with no match is skipped.
                                    if (item.MCParaData is TComData)
                                    {
                                        i = temCom;
                                    }
                                    else
                                    {
                                        i = temCom.Items.FirstOrDefault(p => ((TComDataItem)p).GetPath() == item.MCParaData.GetPath()) as TComDataItem;
                                    }
                                    if (i != null)
                                    {
                                        ncwrapper.SetParameter(item.Path, NcAxisDefWrapper.NCWhichValue.OnlineValue, i.ActValue);
                                    }
                                }
                            }
                            catch (Exception exp2)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception exp5)
            {
            }
        }

        /// <summary>
        /// Writes the wrapper's changed items into the configuration of the channel's axis and
        /// resets the items' current values. Returns true only after the XML was handed over. It
        /// returns false when nothing changed, the channel has no axis item, no NC element was
        /// produced, the axis type matches no branch, or an exception occurred.
        /// </summary>
        public bool SaveNcParameter(IDriveTree drvTree, NcAxisDefWrapper ncWrapper, string ncWrapperItemName = null)
        {
            try
            {
                var idt = (drvTree as DMInverterChannelType);
                // Without a changed item nothing is written, which avoids a configuration round
                // trip for an unmodified wrapper.
                if (ncWrapper != null && ncWrapper.IsAnyItemChanged)
                {
                    TcSmTreeItem nctreeItem = null;
                    // chnNcItemDic maps the drive channel id to its axis tree item. A channel
                    // without an entry saves nothing.
                    if (chnNcItemDic.TryGetValue(idt.ChnId, out nctreeItem) && nctreeItem != null)
                    {
                        if (ncWrapper.AxisType == NcCncMcAxisType.NC)
                        {
                            // For NC, one NcAxisDef element describes the whole axis.
                            // ncWrapperItemName is passed through to GetNcXElement.
                            var xe = ncWrapper.GetNcXElement("NcAxisDef", ncWrapperItemName);
                            if (xe != null)
                            {
                                // The element is wrapped in a TreeItem root and serialized with an
                                // XML declaration, and that text is given to EnsureConsumeXml for
                                // the axis item.
                                XElement xml = new XElement("TreeItem");
                                xml.Add(xe);
                                var encoding = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage;
                                XDocument xmlDoc = new XDocument(new XDeclaration("1.0", null, null), xml);
                                using (var writer = new StringWriter())
                                {
                                    xmlDoc.Save(writer);
                                    EnsureConsumeXml(nctreeItem, writer.ToString());
                                }
                                // The reset happens only after the XML was consumed. If consuming
                                // throws, the items stay marked as changed and the method returns
                                // false.
                                ncWrapper.InitResetItemsCurrentValue(nctreeItem);
                                return true;
                            }
                        }
                        else if (ncWrapper.AxisType == NcCncMcAxisType.MC && ncWrapper.McSmTreeItemTreeItemWithModuleInstanceDic != null)
                        {
                            // For MC, each module-instance tree item gets its own XML document. A
                            // key whose element is null is skipped without failing the save.
                            foreach (var kvp in ncWrapper.McSmTreeItemTreeItemWithModuleInstanceDic)
                            {
                                var xe = ncWrapper.GetMcXElement(kvp.Key, ncWrapperItemName);
                                if (xe != null)
                                {
                                    XElement xml = new XElement("TreeItem");
                                    xml.Add(xe);
                                    var encoding = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage;
                                    XDocument xmlDoc = new XDocument(new XDeclaration("1.0", null, null), xml);
                                    using (var writer = new StringWriter())
                                    {
                                        xmlDoc.Save(writer);
                                        EnsureConsumeXml(kvp.Key, writer.ToString());
                                    }
                                }
                            }

                            // After the MC write, the reset also receives the axis item's hidden
                            // sub-items, which the NC path does not pass.
                            ncWrapper.InitResetItemsCurrentValue(nctreeItem, GetHiddenSmTreeItems(nctreeItem, nctreeItem.GetTreeItem()));
                            return true;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are reported against the drive tree's report source instead of being
                // thrown to the caller.
                WriteReport(exp, DriveLogic.GetReportSrc(drvTree), false);
            }
            return false;
        }

        /// <summary>
        /// Returns the coupling state of the NC axis linked to a drive channel, or null as soon as
        /// any step in the chain is missing: no channel type, no NC or NC client, no IO link path,
        /// no NC wrapper, no linked axis, or no tree item.
        /// </summary>
        public async Task<uint?> GetNcAxisCoupleState(IDriveTree drvTree)
        {
            uint? uInt = null;

            if (drvTree is DMInverterChannelType)
            {
                // The null-conditional checks with == true treat a missing configuration the same
                // as one without NC.
                if (NcCncMcConfig?.HasNC == true && NcCncMcConfig?.NcTcAdsClient != null)
                {
                    var drvTreeIdtType = drvTree as DMInverterChannelType;

                    if (drvTreeIdtType.TcLink?.IoItemPathName != null)
                    {
                        int nBlock = 0;
                        // The block-0 wrapper is only used to confirm that the channel has an NC
                        // item of NC axis type before the linked axis is looked up.
                        var ncAxisWrapper = GetNcAxisDefWrapper(drvTree, nBlock);
                        if (ncAxisWrapper?.NcCNCItem != null && ncAxisWrapper?.AxisType == NcCncMcAxisType.NC)
                        {
                            //TcLink may not exist even if the axis setting ist done by PTO
                            var linkeditem = NcCncMcConfig.GetLinkedNcCncMcAxis(drvTreeIdtType.TcLink.IoItemPathName,
                                drvTreeIdtType.ChnId);

                            if (linkeditem != null)
                            {
                                TcSmTreeItem nctreeItem = linkeditem.SmTreeItem;
                                if (nctreeItem != null)
                                {
                                    var ncTreeItem = nctreeItem.GetTreeItem();
                                    // -1 marks a missing tree item, and the check below stops the
                                    // ADS call for it.
                                    int nNcAxisId = ncTreeItem != null ? ncTreeItem.ItemId : -1;
                                    if (nNcAxisId >= 0)
                                    {
                                        // The linked axis's tree item id is used as the NC axis id
                                        // for the ADS query.
                                        uInt = await NcAds.GetNcAxisCoupleState(NcCncMcConfig.NcTcAdsClient, nNcAxisId);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return uInt;
        }

        /// <summary>
        /// Follows the same channel-to-linked-NC-axis chain as GetNcAxisCoupleState and returns the
        /// NC task cycle time for that axis, or null when any step is missing.
        /// </summary>
        public async Task<uint?> GetNCSAFCycleTime(IDriveTree drvTree)
        {
            uint? uInt = null;

            if (drvTree is DMInverterChannelType)
            {
                if (NcCncMcConfig?.HasNC == true && NcCncMcConfig?.NcTcAdsClient != null)
                {
                    var drvTreeIdtType = drvTree as DMInverterChannelType;

                    if (drvTreeIdtType.TcLink?.IoItemPathName != null)
                    {
                        int nBlock = 0;
                        var ncAxisWrapper = GetNcAxisDefWrapper(drvTree, nBlock);
                        if (ncAxisWrapper?.NcCNCItem != null && ncAxisWrapper?.AxisType == NcCncMcAxisType.NC)
                        {
                            //TcLink may not exist even if the axis setting ist done by PTO
                            var linkeditem = NcCncMcConfig.GetLinkedNcCncMcAxis(drvTreeIdtType.TcLink.IoItemPathName,
                                drvTreeIdtType.ChnId);

                            if (linkeditem != null)
                            {
                                TcSmTreeItem nctreeItem = linkeditem.SmTreeItem;
                                if (nctreeItem != null)
                                {
                                    var ncTreeItem = nctreeItem.GetTreeItem();
                                    int nNcAxisId = ncTreeItem != null ? ncTreeItem.ItemId : -1;
                                    if (nNcAxisId >= 0)
                                    {
                                        uInt = await NcAds.GetNCSAFTaskCycleTime(NcCncMcConfig.NcTcAdsClient, nNcAxisId);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return uInt;
        }

        /// <summary>
        /// Builds an IsgAxisDefWrapper for the channel's axis item, or returns null when the
        /// channel has no axis item or that item carries no IsgAxisDef.
        /// </summary>
        public IsgAxisDefWrapper GetIsgAxisDefWrapper(IDriveTree drvTree, int nBlock = 0)
        {
            IsgAxisDefWrapper retVal = null;
            var drvTreeIdtType = drvTree as DMInverterChannelType;
            // A drive tree that is not a channel type looks up channel 0 in chnNcItemDic.
            int nChn = 0;
            if (drvTree is DMInverterChannelType)
            {
                nChn = drvTreeIdtType.ChnId;
            }
            TcSmTreeItem nctreeItem = null;
            if (chnNcItemDic.TryGetValue(nChn, out nctreeItem) && nctreeItem != null)
            {
                var ncTreeItem = nctreeItem.GetTreeItem();
                if (ncTreeItem != null && ncTreeItem.IsgAxisDef != null)
                {
                    // The hidden sub-items are collected first and passed to the wrapper with the
                    // axis item.
                    var hiddenitems = GetHiddenSmTreeItems(nctreeItem, ncTreeItem);
                    retVal = new IsgAxisDefWrapper(nctreeItem, hiddenitems);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Like the NC queries but for CNC: it requires the CNC client and linked axis and skips
        /// the wrapper check. It returns the GEO task cycle time, or null when any step is missing.
        /// </summary>
        public async Task<uint?> GetCNCGeoTaskCycleTime(IDriveTree drvTree)
        {
            uint? uInt = null;
            if (drvTree is DMInverterChannelType)
            {
                if (NcCncMcConfig?.HasCNC == true && NcCncMcConfig?.CncTcAdsClient != null)
                {
                    var drvTreeIdtType = drvTree as DMInverterChannelType;

                    if (drvTreeIdtType.TcLink?.IoItemPathName != null)
                    {
                        //TcLink may not exist even if the axis setting ist done by PTO
                        var linkeditem = NcCncMcConfig.
                            GetLinkedNcCncMcAxis(drvTreeIdtType.TcLink.IoItemPathName, drvTreeIdtType.ChnId);
                        if (linkeditem != null)
                        {
                            TcSmTreeItem nctreeItem = linkeditem.SmTreeItem;
                            if (nctreeItem != null)
                            {
                                var ncTreeItem = nctreeItem.GetTreeItem();
                                int nNcAxisId = ncTreeItem != null ? ncTreeItem.ItemId : -1;
                                if (nNcAxisId >= 0)
                                {
                                    uInt = await CncAds.GetGEOTaskCycleTime(NcCncMcConfig.CncTcAdsClient, nNcAxisId);
                                }
                            }
                        }
                    }
                }
            }
            return uInt;
        }
        #endregion

        #region Safety
        public bool IsSafetyInfoAvailable(TcDMDrive drvData, List<ParaData> _parameters)
        {
            // Without a drive helper no safety information can be checked, so the answer is false
            // rather than an exception.
            if (TcDriveHelper is null)
                return false;
            return TcDriveHelper.IsSafetyInfoAvailable(drvData, _parameters);
        }

        public SafetySettings GetSafetySettings(IDriveTree drvTree)
        {
            return null;
        }

        public void AddSafetyFunction(IDriveTree drvTree, TcDMDrive drvData, DriveLogic drvLogic)
        {
        }

        public void RemoveSafetyFunction(IDriveTree drvTree, int idx)
        {
        }

        public bool InitSafetySettings(IDriveTree drvTree, DriveLogic drvLogic, TcDMDrive drvData)
        {
            return false;
        }

        public bool UpdateSafetySettings(IDriveTree drvTree)
        {
            bool bRet = false;

            return bRet;
        }

        public SafetySettings LoadSafetySettings(IDriveTree drvTree, DriveLogic drvLogic)
        {
            return null;
        }

        #endregion  Safety

        #region public

        /// <summary>
        /// Activates the current configuration on the target and, when runTwinCAT is true, starts
        /// TwinCAT afterwards. Errors are reported, not thrown.
        /// </summary>
        public void ActiveConfiguration(
            bool runTwinCAT)
        {
            try
            {
                // Both calls are skipped unless the target is started and the system service
                // client is connected.
                if (this.IsTargetTwinCATStarted() && adsSysServiceClient != null && adsSysServiceClient.IsConnected)
                {
                    sysMan.ActivateConfiguration();
                    // Start is only issued after activation succeeded, because an exception in
                    // ActivateConfiguration jumps straight to the report.
                    if (runTwinCAT)
                    {
                        sysMan.Start();
                    }
                }
            }
            catch (Exception exp)
            {
                WriteReport(exp);
            }
        }

        /// <summary>
        /// Returns the EtherCAT protocol type of the IO item, determining it on first use and
        /// caching it in protocalType.
        /// </summary>
        public EcProtocolType ProtocalType
        {
            get
            {
                try
                {
                    // Unknown serves as "not yet determined", so a lookup that again yields
                    // Unknown is retried on the next read.
                    if (ioItem != null && protocalType == EcProtocolType.Unknown)
                    {
                        var ioTreeItem = ioItem.GetTreeItem();
                        protocalType = TryGetProtocolType(ioTreeItem, Reporter);
                    }
                }
                catch (Exception exp)
                {
                    WriteReport(exp);
                }
                // If the lookup threw, the error is reported and the cached value, possibly still
                // Unknown, is returned.
                return protocalType;
            }
        }

        #endregion

    }

    #endregion //public class TwinCATLogic : DMReportable, IDisposable
}
