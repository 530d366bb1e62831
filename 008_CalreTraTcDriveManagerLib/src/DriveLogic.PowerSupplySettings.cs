/*
 * Works out the DC link voltage limits and mains settings of a power supply and the drives fed
 * from it, then hands them out. A lookup first finds the power supply drive and the container that
 * holds its followers. It uses the EtherCAT cross communication tree or, failing that, the plain
 * drive tree, and the other methods walk that container's items recursively. The maximum DC link
 * voltage is the smallest limit found on the supply, choppers, axis modules and motor channels,
 * and it is written back through each drive's TwinCATLogic. Static helpers snap a measured mains
 * voltage to a listed value for display, and a refresh pass clears TwinCAT links whose I/O item no
 * longer resolves.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using System;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using TwinCAT.Ads;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
    {

        /// <summary>
        /// Returns a failing VerifyResult naming every AMP8005-1000 follower when the drive's
        /// product revision matches AMP8xxx and its power supply is set to 1-phase AC. In every
        /// other case it returns null rather than a valid result, including a container that is not
        /// an XCOMMItem, a missing supply, or no matching follower.
        /// </summary>
        public VerifyResult CheckAMPPowerSupplyFollowerHardwareCompatible(TcDMDrive driveData)
        {


            //check AMP8805-1000 doesn't work with 1phase AC
           
                if (Regex.IsMatch(driveData.ProductRevision, AMP8xxx))
                {
                
                // Either output can come back null, for example when no supply with mains data is
                // found, and the test below is then skipped.
                LookupPowerSupplyAndDriveDefTypeContainer(driveData, out TcDMDrive powerSupply, out IDriveRefTypeContainer drvRefCont);

                if (drvRefCont != null && powerSupply != null)
                    {
                        if (powerSupply.Infeed?.PowerSupplyMains?.PowerSupplyType == MainSupplyType.PHASE_1_AC)
                        {
                             // Only the cross communication path of the lookup yields an
                             // XCOMMItem; a container taken from the plain drive tree falls
                             // through to the null result.
                             if(drvRefCont is XCOMMItem topXCOMMItem)
                             {
                                 List<XCOMMItem> list = new List<XCOMMItem>();
                                 // The search covers followers of followers but not the top item
                                 // itself, and it treats the product string as a regex, so any
                                 // revision containing it matches.
                                 LookupProducts(topXCOMMItem, list, "AMP8805-1000");
                                 if (list?.Count > 0)
                                 {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine($"The following AMP8805-1000 does not work with 1Phase AC, please use AMP8805-1010 instead:");
                                    foreach (XCOMMItem xcomm in list)
                                    {
                                        // One line per matching follower, using the drive name of
                                        // its data object.
                                        sb.AppendLine(xcomm.DrvRef.Data.Name);
                                    }
                                    return new VerifyResult()
                                    {
                                        IsValid = false,
                                        ErrMessage = sb.ToString()
                                    };
                                 }
                             }
                        }
                    }
                }

            return null;
        }


        /// <summary>
        /// Depth-first walk: a follower that matches is added before its own followers are
        /// searched, so the list ends in pre-order. Every follower needs DrvRef and Data set,
        /// because both are dereferenced without a check. Results reach the caller only through the
        /// list object it passed in.
        /// </summary>
        private static void LookupProducts(XCOMMItem topXCOMMItem, List<XCOMMItem> list, string matchProductPattern)
        {
            var followers = topXCOMMItem?.GetFollowers();
            if (followers != null)
            {
                foreach (XCOMMItem item in followers)
                {
                    if (Regex.IsMatch(item.DrvRef.Data.ProductRevision, matchProductPattern))
                    {
                        if (list == null)
                        {
                            list = new List<XCOMMItem>();
                        }
                        list.Add(item);
                    }
                    LookupProducts(item, list, matchProductPattern);
                }
            }
        }

        /// <summary>
        /// Resolves the power supply for a drive tree and the container whose items are its
        /// followers. The container is set only when the supply has PowerSupplyMains, so a non-null
        /// container implies usable mains data, while the supply itself may be non-null with a null
        /// container.
        /// </summary>
        private void LookupPowerSupplyAndDriveDefTypeContainer(IDriveTree drvTree, out TcDMDrive drvPowerSupply, out IDriveRefTypeContainer topDriveRefContainer)
        {
            DriveRefType drvRef = LookupDriveRef(drvTree);
            drvPowerSupply = null;
            topDriveRefContainer = null;

            // drvRef is used without a null check, so LookupDriveRef must find a reference for
            // drvTree.
            if (MayHasCrossCommunication(drvRef.Data)) //EtherCAT cross communication powersupply might located anywhere
            {
                List<XCOMMItem> xcommItems = BuildEtherCATCrossCommunicationTree(false);
                // The top cross communication item containing drvRef is taken as the supply, since
                // a supply on that bus need not sit above the drive in the plain tree.
                XCOMMItem xcommItem = LookupTopXCOMItemMwithSelectedDrvRef(xcommItems, drvRef);
                if (xcommItem?.DrvRef?.Data != null)
                {
                    drvPowerSupply = xcommItem.DrvRef.Data;
                    if (drvPowerSupply?.Infeed?.PowerSupplyMains != null)
                    {
                        topDriveRefContainer = (xcommItem);
                    }
                    // Returning here skips the drive tree fallback, even when the item found has
                    // no mains data and the container stays null.
                    return;
                }
            }

            // Fallback path: the supply comes from the drive tree and its own drive reference
            // serves as the follower container.
            drvPowerSupply = GetPowerSupplyDrive(drvTree);

            if (drvPowerSupply?.Infeed?.PowerSupplyMains != null) //only support powersupply one for between two follower/axis modules
            {
                topDriveRefContainer = LookupDriveRef(drvPowerSupply);
            }
        }

        /// <summary>
        /// Computes the combined maximum DC link voltage for the supply of drvTree and writes it to
        /// the supply and, recursively, to every follower in its container. Nothing is written when
        /// the lookup finds no container or no drive contributes a limit. Both flags pass unchanged
        /// to the per-drive writer, where they decide whether inverter channel currents are
        /// recalculated and how.
        /// </summary>
        public void SetPowerSupplyAndAllFollowersMaxDclinkVoltage(IDriveTree drvTree, bool setInvertChnCurrentsAsWell = false, bool compareOldCurrent = false)
        {
            //only the AxisModule - with AxisModule communicate to powersupply via XCOM, 
            //or PowerSupply - might calculate max DClink voltage with AxisModule talk via XCOM
            //need this feature
            LookupPowerSupplyAndDriveDefTypeContainer(drvTree, out TcDMDrive drvPowerSupply, out IDriveRefTypeContainer topDriveRefContainer);

            if (topDriveRefContainer != null && drvPowerSupply != null)
            {
               // This is the minimum over the supply and all followers, so one low-rated axis or
               // motor caps the whole group.
               double? dMaxDcLinkVoltage = GetMaxDcLinkVoltageFromTopDriveRefTypeContainer(topDriveRefContainer, drvPowerSupply);

                if (dMaxDcLinkVoltage.HasValue) 
                {
                    MainSupplyType mainSupplyType = drvPowerSupply.Infeed.PowerSupplyMains.PowerSupplyType;
                    // Upper mains voltage, rounded to two decimals, for example 400 V with
                    // UTolerancePositive 10 gives 400 * 1.1 = 440.00 V. It is used only for the
                    // channel current calculation.
                    MDDouble umains = new MDDouble(Math.Round(drvPowerSupply.Infeed.PowerSupplyMains.MainVoltage * (1 + drvPowerSupply.Infeed.PowerSupplyMains.UTolerancePositive / 100), 2), new VoltageUnit());

                    //write root power supply StatusMaxDcLinkVoltage
                    SetDMDriveMaxDcLinkVoltageMayWithChannelCurrent(drvPowerSupply, dMaxDcLinkVoltage, mainSupplyType, umains, setInvertChnCurrentsAsWell, compareOldCurrent);

                    //also set all followers
                    SetFollowersMaxDclinkVoltageMayWithChannelCurrent(topDriveRefContainer, dMaxDcLinkVoltage, mainSupplyType, umains, setInvertChnCurrentsAsWell, compareOldCurrent);
                }
            }
        }

        /// <summary>
        /// Pre-order recursion over the container tree. A container without drive data passes a
        /// null drive, which the writer ignores, but its children are still visited.
        /// </summary>
        private void SetFollowersMaxDclinkVoltageMayWithChannelCurrent(IDriveRefTypeContainer driveRefTypeContainer, double? dMaxDcLinkVoltage, MainSupplyType mainSupplyType, MDDouble umains, bool setInvertChnCurrentsAsWell, bool compareOldCurrent)
        {
            var list = driveRefTypeContainer?.ContainerItems;
            if (list != null)
            {
                foreach (IDriveRefTypeContainer followerDrvContainer in list)
                {
                    TcDMDrive followerDrive = DMUtil.GetDriveRef(followerDrvContainer)?.Data;
                    SetDMDriveMaxDcLinkVoltageMayWithChannelCurrent(followerDrive, dMaxDcLinkVoltage, mainSupplyType, umains, setInvertChnCurrentsAsWell, compareOldCurrent);
                    SetFollowersMaxDclinkVoltageMayWithChannelCurrent(followerDrvContainer, dMaxDcLinkVoltage, mainSupplyType, umains, setInvertChnCurrentsAsWell, compareOldCurrent);
                }
            }
        }

        /// <summary>
        /// Writes one drive's share of the limit. A supply or chopper gets the value on the drive
        /// itself, and a supply also gets it in its mains data. An axis module gets it on its
        /// inverter device, optionally followed by the current limits of each channel. A drive that
        /// is both supply and axis module gets both writes, and a null drive or a missing limit
        /// does nothing.
        /// </summary>
        private void SetDMDriveMaxDcLinkVoltageMayWithChannelCurrent(TcDMDrive tcDMDrive, double? dMaxDcLinkVoltage, MainSupplyType mainSupplyType, MDDouble umains, bool setInvertChnCurrentsAsWell, bool compareOldCurrent)
        {
            if (tcDMDrive != null && dMaxDcLinkVoltage.HasValue)
            {
                if (tcDMDrive.IsChopper || tcDMDrive.IsPowerSupply)
                {
                    if (tcDMDrive.IsPowerSupply)
                    {
                        if (tcDMDrive.Infeed?.PowerSupplyMains != null)
                        {
                            // The mains data is updated before the TwinCAT write, so it holds the
                            // new value even when that write reports no change.
                            tcDMDrive.Infeed.PowerSupplyMains.MaxDcLinkVoltage = dMaxDcLinkVoltage.Value;
                        }
                    }

                    //write Chopper StatusMaxDcLinkVoltage
                    TwinCATLogic tcLogic = GetTwinCATLogic(tcDMDrive);
                    // Marking dirty, notifying and, for supplies, saving all happen only when
                    // SetMaxDcLinkVoltage returns true.
                    if (tcLogic.SetMaxDcLinkVoltage(tcDMDrive, dMaxDcLinkVoltage.Value))
                    {
                        tcDMDrive.SetDirty();
                        NotifyFieldbusConnectivityChanged(tcDMDrive);
                        
                        // If powersupply both come here
                        if (tcDMDrive.IsPowerSupply)
                        {
                            //this is just for SM3
                            //since we've noticed that "external brake resistor settings" changed
                            SaveAndStore(tcDMDrive);
                        }
                        //for axis/follower module this is tcDMDrive.IsAxisModule || tcDMDrive.Inverter is spawed off the parent drive

                    }
                }

                if ((tcDMDrive.IsAxisModule) && tcDMDrive.Inverter != null && tcDMDrive.Inverter.Device != null)
                {
                    // The device model takes the value whether or not the TwinCAT write below
                    // reports a change.
                    tcDMDrive.Inverter.Device.MaxDcLinkVoltage = dMaxDcLinkVoltage.Value;

                    // write Inverter Device MaxDcLinkVoltage = MaxAllowedMainVoltage
                    TwinCATLogic tcLogic = GetTwinCATLogic(tcDMDrive);
                    // The notification here names the inverter device rather than the drive.
                    if (tcLogic.SetMaxDcLinkVoltage(tcDMDrive.Inverter.Device, dMaxDcLinkVoltage.Value))
                    {
                        tcDMDrive.SetDirty();
                        // Each channel is notified only when its current write returns true.
                        // Channel writes do not mark the drive dirty; only a device write that
                        // reported a change has done that.
                        NotifyFieldbusConnectivityChanged(tcDMDrive.Inverter.Device);
                    }

                    if (setInvertChnCurrentsAsWell)
                    {
                        foreach (var chn in tcDMDrive.Inverter.Channels)
                        {
                            //write MaxPeakCurrent and MaxContinousCurrent
                            if (tcLogic.SetChannelContinousAndPeakCurrent(chn, mainSupplyType, umains, compareOldCurrent))
                            {
                                NotifyFieldbusConnectivityChanged(chn);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the supply's minimum and maximum DC link voltage and writes the maximum into
        /// its mains data and drive parameters, then saves the supply. It then pushes the limit to
        /// the choppers and axis module inverter devices among the followers and raises
        /// PowerSettingsChanged. If no limit is found, only the minimum voltage step runs and no
        /// event is raised.
        /// </summary>
        public void SetPowerSupplySettings(IDriveTree drvTree, bool raiseNotification=false)
        {
            LookupPowerSupplyAndDriveDefTypeContainer(drvTree, out TcDMDrive drvPowerSupply, out IDriveRefTypeContainer drvRefCont);

            if (drvRefCont != null && drvPowerSupply != null)
            {
                // Cannot be null here, because the lookup sets the container only when the supply
                // has PowerSupplyMains.
                InfeedTypePowerSupplyMains drvPowerSupplyMain = drvPowerSupply.Infeed.PowerSupplyMains;
                TwinCATLogic tcLogic = GetTwinCATLogic(drvPowerSupply);

                // This must come first, because the follower pass below copies MinDcLinkVoltage
                // from this object into each axis module.
                TrySetInfeedTypePowerSupplyMainsMinDcLinkVoltage(drvPowerSupplyMain);

                // The mains type stored on the supply selects the infeed model limit used in this
                // calculation.
                double? dMaxDcLinkVoltage = GetMaxDcLinkVoltageFromTopDriveRefTypeContainer(drvRefCont, drvPowerSupply);

                if (dMaxDcLinkVoltage.HasValue)
                {
                    drvPowerSupplyMain.MaxDcLinkVoltage = dMaxDcLinkVoltage.Value;
                    // Called after the assignment so that the parameter write carries the new
                    // maximum.
                    tcLogic.SetDriveParaWithDMPara(drvPowerSupply, drvPowerSupplyMain);

                    //this is just for SM3
                    SaveAndStore(drvPowerSupply);

                    if (raiseNotification)
                    {
                        // The ADS overload below always passes true, so calls from there notify.
                        NotifyDataContentChanged(drvPowerSupply);
                    }

                    //set the followers to the same
                    SetPowerSupplySettingsForFollowers(drvPowerSupplyMain, drvRefCont.ContainerItems, dMaxDcLinkVoltage);

                    // Raised last, once the supply and every follower have their values.
                    PowerSettingsChanged?.Invoke(drvPowerSupply, EventArgs.Empty);
                }
            }
        }





        /// <summary>
        /// ADS entry point that returns 0 on success. It returns 1792 when no power supply drive is
        /// found, 1794 when the voltage check or the parameter write rejects the values, and 1795
        /// when an axis module gets a mains type other than 1-phase DC. It returns 1 when drvTree
        /// is null or the drive has neither mains data nor axis module DC link settings. It also
        /// returns 1 on any exception, because every other code is assigned only after the last
        /// call that could throw.
        /// </summary>
        internal long SetPowerSupplySettings(IDriveTree drvTree, double mainsvoltageInV, int mainstype, object utolerancePostiveInPercent=null, object utoleranceNegtiveInPercent =null)
        {
            long AdsErrorCode = 1;
            try
            {
                if (drvTree != null)
                {
                    TcDMDrive drvPowerSupply = GetPowerSupplyDrive(drvTree);
                    if (drvPowerSupply != null) //new DM 
                    {

                        if (drvPowerSupply.Infeed != null && drvPowerSupply.Infeed.PowerSupplyMains != null)
                        {
                            InfeedTypePowerSupplyMains drvPowerSupplyMain = drvPowerSupply.Infeed.PowerSupplyMains;

                            //try to set MainsVoltage
                            double drvmainsvoltageInV = mainsvoltageInV;
                            MainSupplyType mainSupplyType = drvPowerSupplyMain.PowerSupplyType;
                            // mainstype is used only when it is a defined enum value; otherwise
                            // the stored type is kept.
                            if (Enum.IsDefined(typeof(MainSupplyType), mainstype))
                            {
                                mainSupplyType = (MainSupplyType)mainstype;
                            }
                            // A null tolerance keeps the stored value. Any other value is
                            // converted with the invariant culture, so a string such as "10.5"
                            // parses with a dot whatever the locale.
                            double utoleranceP = (utolerancePostiveInPercent == null) ? drvPowerSupplyMain.UTolerancePositive : Convert.ToDouble(utolerancePostiveInPercent, CultureInfo.InvariantCulture);
                            double utoleranceN = (utoleranceNegtiveInPercent == null) ? drvPowerSupplyMain.UToleranceNegative : Convert.ToDouble(utoleranceNegtiveInPercent, CultureInfo.InvariantCulture);

                            List<DriveLogic.DMMessage> DMMessageList = new List<DriveLogic.DMMessage>();
                            // The check runs on the new values before anything is stored, so a
                            // rejected call leaves the mains data untouched.
                            if (CheckPowerSupplyMaxDclinkVoltageSuitable( drvPowerSupply, drvmainsvoltageInV, mainSupplyType, utoleranceP, ref DMMessageList))
                            {
                                // this "mainvoltageInV.Value" is being filled at when type of "drvPowerSupplyMain" is "InfeedTypePowerSupplyMains".
                                drvPowerSupplyMain.MainVoltage = drvmainsvoltageInV;
                                // Type and tolerances are stored before the overload below runs,
                                // because its limit lookup reads PowerSupplyType and the follower
                                // pass reads MainVoltage and UTolerancePositive.
                                drvPowerSupplyMain.PowerSupplyType = mainSupplyType;
                                drvPowerSupplyMain.UTolerancePositive = utoleranceP;
                                drvPowerSupplyMain.UToleranceNegative = utoleranceN;

                                //also add the UmainsPhaseErrDetection setting as SetPowerSupplySettings(...) is hard to pass more than 4 parameters via ADS
                                drvPowerSupplyMain.UmainsPhaseErrDetection = (drvPowerSupplyMain.PowerSupplyType == MainSupplyType.PHASE_3_AC) ? 1 : 0;

                                //this is to SET pre calculate max DC link voltage and to SAVE and STORE
                                SetPowerSupplySettings(drvPowerSupply, true);

                                AdsErrorCode = 0;
                            }
                            else
                            {
                                //no suitable MaxDclinkVoltage found, so the MainVoltage is not set into DM, we let the UI know with this error code
                                AdsErrorCode = 1794;
                            }
                        }
                        else if (drvPowerSupply.IsAxisModule && drvPowerSupply.NeedDCLinkSettings)
                        {
                            //if this is a AxisModule, then we let the twincatlogic to set the MaxAllowedMainVoltage since a synthetic DriveManager Parameter
                            double drvmainsvoltageInV = mainsvoltageInV;

                            // Defaults to NONE, so an undefined mainstype ends in code 1795 below.
                            MainSupplyType mainSupplyType = MainSupplyType.NONE;
                            if (Enum.IsDefined(typeof(MainSupplyType), mainstype))
                            {
                                mainSupplyType = (MainSupplyType)mainstype;
                            }
                            if(mainSupplyType != MainSupplyType.PHASE_1_DC)
                            {
                                AdsErrorCode = 1795;
                            }
                            else
                            {
                                TwinCATLogic tcLogic = GetTwinCATLogic(drvPowerSupply);

                                // The voltage goes onto the inverter device under the parameter
                                // name MaxAllowedMainVoltage, not into mains data, since an axis
                                // module has none.
                                VerifyResult retVal = tcLogic.TrySetDriveManagerParameter(drvPowerSupply, drvPowerSupply.Inverter.Device, "MaxAllowedMainVoltage", drvmainsvoltageInV);

                                //here we do not know which power stageis avaiable, if "MaxAllowedMainVoltage" dismatch to "AmplifierLimits->MaxDcLinkVoltage", then we should issued warning
                                if (retVal != null && retVal.IsValid)
                                {
                                    // Saving, notifying and raising the event happen only after a
                                    // valid result.
                                    SaveAndStore(drvPowerSupply);
                                    NotifyDataContentChanged(drvPowerSupply);
                                    PowerSettingsChanged?.Invoke(drvPowerSupply, EventArgs.Empty);
                                    AdsErrorCode = 0;
                                }
                                else
                                {
                                    //no suitable MaxDclinkVoltage found, so the MainVoltage is not set into DM, we let the UI know with this error code
                                    AdsErrorCode = 1794;
                                }
                            }
                        }
                    }
                    else if (drvPowerSupply == null) //legacy DM 
                    {
                        // Reached only when GetPowerSupplyDrive returned null for the tree.
                        AdsErrorCode = 1792;
                    }
                }
            }
            catch (Exception)
            {

            }

            return AdsErrorCode;
        }

        /// <summary>
        /// Walks the follower containers recursively. Choppers get the maximum DC link voltage, and
        /// axis module inverter devices get MaxDcLinkVoltage, MaxAllowedMainVoltage and
        /// MinDcLinkVoltage. dMaxDcLinkVoltage.Value is read without a check, so callers pass a
        /// limit that has a value. Results of the writes are not checked, and nothing is marked
        /// dirty or notified here.
        /// </summary>
        private void SetPowerSupplySettingsForFollowers(InfeedTypePowerSupplyMains drvPowerSupplyMain , List<IDriveRefTypeContainer> containers, double? dMaxDcLinkVoltage)
        {
            if (containers != null)
            {
                foreach (IDriveRefTypeContainer drvRefCont in containers)
                {
                    DriveRefType drvRef = DMUtil.GetDriveRef(drvRefCont);
                    if (drvRef?.Data != null)
                    {
                        if (drvRef.Data.IsChopper)
                        {
                            TwinCATLogic tcLogic = GetTwinCATLogic(drvRef.Data);
                            tcLogic.SetMaxDcLinkVoltage(drvRef.Data, dMaxDcLinkVoltage.Value);
                        }
                        if ((drvRef.Data.IsAxisModule) && drvRef.Data.Inverter != null && drvRef.Data.Inverter.Device != null)
                        {
                            TwinCATLogic tcLogic = GetTwinCATLogic(drvRef.Data);
                            // Upper mains voltage without rounding, for example 400 V with +10 %
                            // gives 440 V, unlike the rounded value in
                            // SetPowerSupplyAndAllFollowersMaxDclinkVoltage.
                            double DriveManagerMaxAllowedMainVoltage = drvPowerSupplyMain.MainVoltage * (1 + drvPowerSupplyMain.UTolerancePositive / 100);
                            double DriveManagerMinDcLinkVoltage = drvPowerSupplyMain.MinDcLinkVoltage;
                            // The offline parameter list is fetched once per follower and shared
                            // by its three writes.
                            List<ParaData> currList = tcLogic.GetOfflineParameterlist();
                            tcLogic.TrySetDriveManagerParameter(drvRef.Data.Inverter.Device, currList, drvRef.Data.Inverter.Device, "MaxDcLinkVoltage", dMaxDcLinkVoltage.Value);
                            tcLogic.TrySetDriveManagerParameter(drvRef.Data.Inverter.Device, currList, drvRef.Data.Inverter.Device, "MaxAllowedMainVoltage", DriveManagerMaxAllowedMainVoltage);
                            tcLogic.TrySetDriveManagerParameter(drvRef.Data.Inverter.Device, currList, drvRef.Data.Inverter.Device, "MinDcLinkVoltage", DriveManagerMinDcLinkVoltage);
                        }
                    }
                    // Recursion also runs for containers without drive data, so deeper followers
                    // are still reached.
                    if (drvRefCont.ContainerItems?.Count>0)
                    {
                        SetPowerSupplySettingsForFollowers(drvPowerSupplyMain, drvRefCont.ContainerItems, dMaxDcLinkVoltage);
                    }
                }
            }
        }





        /// <summary>
        /// Returns the smallest limit from the supply and every follower below the container. It
        /// returns null when none contributes or the supply lacks mains data. excludeIDrvTree
        /// leaves one inverter channel out of the minimum, and that channel is matched by
        /// reference.
        /// </summary>
        private double? GetMaxDcLinkVoltageFromTopDriveRefTypeContainer(IDriveRefTypeContainer topXCOMMItem, TcDMDrive drvPowerSupply, IDriveTree excludeIDrvTree=null)
        {
            double? dMaxDcLinkVoltage = null;

            if (drvPowerSupply != null && drvPowerSupply.Infeed != null && drvPowerSupply.Infeed.PowerSupplyMains != null)
            {
                // The supply is passed both as the drive being checked and as the reference
                // supply, so its own supply limits are taken first.
                GetDMDriveMaxDcLinkVoltage(drvPowerSupply, drvPowerSupply, excludeIDrvTree , ref dMaxDcLinkVoltage);
                GetMaxDcLinkVoltageFromAllFollowers(topXCOMMItem, drvPowerSupply, excludeIDrvTree, ref dMaxDcLinkVoltage);
            }

            return dMaxDcLinkVoltage;
        }

        /// <summary>
        /// Pre-order recursion that adds to the running minimum. Unlike the write passes, a
        /// container without drive data is skipped along with its whole subtree.
        /// </summary>
        private void GetMaxDcLinkVoltageFromAllFollowers(IDriveRefTypeContainer topXCOMMItem, TcDMDrive drvPowerSupply, IDriveTree excludeIDrvTree, ref double? dMaxDcLinkVoltage)
        {
            var list = topXCOMMItem?.ContainerItems;
            if (list != null)
            {
                foreach (IDriveRefTypeContainer drvRefCont in list)
                {
                    TcDMDrive drvFollower = DMUtil.GetDriveRef(drvRefCont)?.Data;
                    if (drvFollower != null)
                    { 
                        GetDMDriveMaxDcLinkVoltage(drvFollower, drvPowerSupply, excludeIDrvTree, ref dMaxDcLinkVoltage);
                        GetMaxDcLinkVoltageFromAllFollowers(drvRefCont, drvPowerSupply, excludeIDrvTree, ref dMaxDcLinkVoltage);
                    }
                }
            }
        }

        /// <summary>
        /// Lowers the running minimum with each limit this drive contributes. Null contributions
        /// are ignored, and a null running value simply takes the first limit. For example, a
        /// running 800 V with a supply limit of 750 V and an infeed model limit of 720 V ends at
        /// 720 V. Supply limits are read from drvPowerSupply, not from tcDMDrive.
        /// </summary>
        private void GetDMDriveMaxDcLinkVoltage(TcDMDrive tcDMDrive, TcDMDrive drvPowerSupply, IDriveTree excludeIDrvTree,  ref double? dMaxDcLinkVoltage)
        {
            //the first drive
            if (tcDMDrive.IsPowerSupply)
            {
                TwinCATLogic tcLogicPower = GetTwinCATLogic(drvPowerSupply);
                if (tcLogicPower != null)
                {
                    // The async limit query is run on the thread pool and waited on with .Result,
                    // so this method blocks. A failure surfaces as an AggregateException.
                    double? tmpMAX = Task.Run(async () =>
                    {
                        return await tcLogicPower.GetMaxDcLinkVoltageLimit(drvPowerSupply, WhichValue.MaxValue);
                    }).Result;

                    if (tmpMAX.HasValue)
                    {
                        // Math.Min keeps the tighter limit; the first non-null limit is taken as
                        // is.
                        dMaxDcLinkVoltage = dMaxDcLinkVoltage.HasValue ? Math.Min(dMaxDcLinkVoltage.Value, tmpMAX.Value) : tmpMAX;
                    }

                    //if there is no MaxInvDCLinkVoltage in device description, that means there is no external limitations
                    MDDouble MAX = drvPowerSupply.DataBaseModel?.InfeedModule?.getMaxDcLinkVoltage(drvPowerSupply.Infeed.PowerSupplyMains.PowerSupplyType);
                    // The infeed model limit depends on the stored mains type and is compared in
                    // SI units.
                    if (MAX != null)
                    {
                        dMaxDcLinkVoltage = dMaxDcLinkVoltage.HasValue ? Math.Min(dMaxDcLinkVoltage.Value, MAX.ValueInSI) : MAX.ValueInSI;
                    }
                }
            }

            // A chopper contributes only when ShouldConsiderExtrernBRMaxDClinkVoltage is set and
            // the brake resistor status check reports true in Item2.
            if (tcDMDrive.IsChopper && ShouldConsiderExtrernBRMaxDClinkVoltage)
            {
                TwinCATLogic tcLogic = GetTwinCATLogic(tcDMDrive);
                List<ParaData> dataList = tcLogic.GetOfflineParameterlist();
                ParaData extBRpara = tcLogic.GetParamterPerDMPropName(tcDMDrive, dataList, "ExternalBrakeResistorMode");
                // Item1 of the result is not used here; only the Item2 flag decides whether the
                // resistor limit applies.
                var resultofTask = Task.Run(async () =>
                {
                    return await tcLogic.CheckExternalBrakeResistorStatus(tcDMDrive, extBRpara);
                }).Result;

                if (resultofTask.Item2)
                {
                    //we only need the parameter here, CheckExtBrStatus or StatusImpossible are both fine
                    MDDouble drvDepMAX = GetDriveDependBrakeResistorMaxDCLinkVoltage(drvPowerSupply, tcDMDrive, tcDMDrive.ExternalBrakeResistor?.BrakeResistanceModel);
                    // The resistor limit depends on the supply and on the chopper's brake
                    // resistance model, which may be null.
                    if (drvDepMAX != null)
                    {
                        dMaxDcLinkVoltage = dMaxDcLinkVoltage.HasValue ? Math.Min(drvDepMAX.ValueInSI, dMaxDcLinkVoltage.Value) : drvDepMAX.ValueInSI;
                    }
                }
            }

            //then the inverter
            if ((tcDMDrive.IsAxisModule) && tcDMDrive.Inverter != null)
            {
                // The device limit is taken first, then each channel can lower it further.
                TwinCATLogic tcLogicInverter = GetTwinCATLogic(tcDMDrive);
                if (tcLogicInverter != null)
                {
                    //AX2k, MX etc has Dcbus default definition in device description, as a static overall limiation
                    double? tmpMAX = Task.Run(async () =>
                    {
                        // Device-level limit of the inverter, queried with the same blocking
                        // pattern as above.
                        return await tcLogicInverter.GetMaxDcLinkVoltageLimit(tcDMDrive.Inverter.Device, WhichValue.MaxValue);
                    }).Result;
                    if (tmpMAX.HasValue)
                    {
                        dMaxDcLinkVoltage = dMaxDcLinkVoltage.HasValue ? Math.Min(dMaxDcLinkVoltage.Value, tmpMAX.Value) : tmpMAX;
                    }

                    //check each channel status, motor AX5 might be synchron, induction and others
                    foreach (DMInverterChannelType chn in tcDMDrive.Inverter.Channels)
                    {
                        //we just exclude the exatly one !!!
                        if (chn != excludeIDrvTree)
                        {
                            // Stays null when a motor database is present but its construct type
                            // is not listed or SynchronAcMotorDatabase is null, so such a channel
                            // contributes nothing.
                            double? nDrvDepMAX = null;
                            /******************************************************************************************************************************
                           Notes: also the ConstructType.Induction can do "GetMaxDcLinkVoltageLimit" that's because the typical use scenario with AX8805-01xx
                           ***************************************************************************************************************************** */
                            if (chn.Block[0] != null && chn.Block[0].Motor != null && chn.Block[0].Motor.DatabaseType != null)
                            {
                                // Only the first block's motor is examined, and Block[0] needs at
                                // least one block to exist.
                                DMMotorType motor = chn.Block[0].Motor;

                                // These construct types take their limit from the motor database
                                // against the supply. The channel query in the else branch runs
                                // only when the first block has no motor or no database type.
                                if ((motor.DatabaseType.ConstructType == ConstrTypeType.SyncLin || motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot || motor.DatabaseType.ConstructType == ConstrTypeType.AsyncRot) && motor.SynchronAcMotorDatabase != null)
                                {
                                    MDDouble drvDepMAX = GetDriveDependMotorMaxDCLinkVoltage(drvPowerSupply, motor.SynchronAcMotorDatabase);
                                    if (drvDepMAX != null)
                                    {
                                        nDrvDepMAX = drvDepMAX.ValueInSI;
                                    }
                                }
                            }
                            else
                            {
                                // Fallback for channels without motor database data: the channel
                                // itself is asked for its limit.
                                nDrvDepMAX = Task.Run(async () =>
                                {
                                    return await tcLogicInverter.GetMaxDcLinkVoltageLimit(chn, WhichValue.MaxValue);
                                }).Result;
                            }
                            if (nDrvDepMAX.HasValue)
                            {
                                // Each channel can only lower the result, for example a 600 V
                                // motor limit under a 750 V device limit gives 600 V.
                                dMaxDcLinkVoltage = dMaxDcLinkVoltage.HasValue ? Math.Min(dMaxDcLinkVoltage.Value, nDrvDepMAX.Value) : nDrvDepMAX;
                            }
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Raised with either a drive tree or the power supply drive as sender, always with
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler PowerSettingsChanged;
        /// <summary>
        /// Raises the event for drvTree without recalculating or writing anything.
        /// </summary>
        public void RaisePowerSettingsChanged(IDriveTree drvTree)
        {
            PowerSettingsChanged?.Invoke(drvTree, EventArgs.Empty); //this is from devicemoodel editor, which didn't get changed yet, and it would be changed if it's from drivemanagerlib - basic adress coupling
        }

        /// <summary>
        /// Handles a change to one mains property named by propName. It refreshes the root's
        /// minimum DC link voltage, pushes the dependent MinDcLinkVoltage and MaxDcLinkVoltage
        /// parameters and then the changed property, updates the axis modules and issues an init
        /// reset. The event is raised whenever drvTree is not null, even when the root is not
        /// parameterizable.
        /// </summary>
        public void NotifyPowerSettingsChanged(TwinCATLogic tcLogic, IDriveTree drvTree, string propName)
        {
            if (drvTree != null)
            {
                TcDMDrive root = IDriveTreeHelper.GetRootDMDrive(drvTree);
                if (root != null && root.IsParameterizable && tcLogic != null)
                {
                    if (root.Infeed != null && root.Infeed.PowerSupplyMains != null)
                    {
                        TrySetInfeedTypePowerSupplyMainsMinDcLinkVoltage(root.Infeed.PowerSupplyMains);

                        List<ParaData> dataList = tcLogic.GetOfflineParameterlist();
                        
                        // A dependent parameter is skipped when it is itself the changed property,
                        // because the final write covers it, and that avoids writing it twice.
                        if(propName != "MinDcLinkVoltage")
                            tcLogic.SetDriveParaWithDMPara(drvTree, dataList, root.Infeed.PowerSupplyMains, "MinDcLinkVoltage");
                        if (propName != "MaxDcLinkVoltage")
                            tcLogic.SetDriveParaWithDMPara(drvTree, dataList, root.Infeed.PowerSupplyMains, "MaxDcLinkVoltage");
                        // Only a change of mains type also pushes the phase error detection
                        // setting.
                        if (propName == "PowerSupplyType")
                            tcLogic.SetDriveParaWithDMPara(drvTree, dataList, root.Infeed.PowerSupplyMains, "UmainsPhaseErrDetection");

                        // The changed property is written last, after the values that depend on
                        // it.
                        tcLogic.SetDriveParaWithDMPara(drvTree, dataList, root.Infeed.PowerSupplyMains, propName);

                         //also change values in axismodule and init reset
                        this.SetAxisModulesDeviceParametersBasedOnPowersupply(root);

                        // The init reset comes after all parameter and axis module writes so the
                        // drive restarts with the new values.
                        tcLogic.InitReset(drvTree, false);

                    }
                    else if (root.NeedDCLinkSettings) //FoE AxisModule
                    {
                        // No parameters are written on this path, only the reset.
                        tcLogic.InitReset(drvTree, false);
                    }
                }

                //anyway
                PowerSettingsChanged?.Invoke(drvTree, EventArgs.Empty);
            }
        }



        /// <summary>
        /// Snaps a measured mains voltage to the first entry of voltageOptions whose tolerance band
        /// contains it. Bands are exclusive at both ends and tried in array order. It returns null
        /// for type NONE, a null voltage or a reading below 5 V. It returns the raw reading when no
        /// band matches, which includes an empty option array.
        /// </summary>
        public static double? GetPrettyVoltage(MainSupplyType onlineMainType, double? onlineMainsVoltage, double[] voltageOptions)
        {
            //init to a pretty value that means that the mains-type isn't found or displaying of propoer values isn't supported
            double? retvalue = null;

            // Readings below 5 V are treated as nothing connected.
            if (onlineMainType != MainSupplyType.NONE && onlineMainsVoltage != null && onlineMainsVoltage.Value >= 5)
            //some drives return very strange values (like 3.4E-43)! 
            //Because of the end-scopes onlineMainsVoltage always returns something like 0.005 or so, if nothing is connected
            {
                retvalue = null;
                foreach (double voltage in voltageOptions)
                {
                    //our tolerance range for non-listed voltage values (Positive and negative independently from each other)
                    double tolerancePos = 10.0;
                    double toleranceNeg = 10.0;

                    if (onlineMainType == MainSupplyType.PHASE_1_DC)
                    {
                        //some devices 24V and 48V devices work fine with 30% overvoltage & undervoltage
                        if (Math.Abs(voltage - 24) < double.Epsilon || Math.Abs(voltage - 48) < double.Epsilon)
                        {
                            // For example, 24 V then accepts 16.8 V to 31.2 V, instead of 21.6 V
                            // to 26.4 V.
                            tolerancePos = toleranceNeg = 30.0;
                        }
                    }
                    else if (onlineMainType == MainSupplyType.PHASE_1_AC)
                    {
                        //some devices 230V devices work fine with 20% overvoltage & undervoltage
                        if (Math.Abs(voltage - 230) < double.Epsilon)
                        {
                            // 230 V then accepts 184 V to 276 V.
                            tolerancePos = toleranceNeg = 20.0;
                        }
                    }
                    else if (onlineMainType == MainSupplyType.PHASE_3_AC)
                    {
                        //some devices 480V devices work fine with 20% overvoltage
                        if (Math.Abs(voltage - 480) < double.Epsilon)
                        {
                            // Only the upper band widens: 480 V accepts 432 V to 576 V, so a
                            // reading of 455 V snaps to 480 V if no earlier option matched.
                            tolerancePos = 20.0;
                        }
                    }

                    //now do the check
                    double voltagePosLevel = voltage * (1 + tolerancePos / 100.0);
                    double voltageNegLevel = voltage * (1 - toleranceNeg / 100.0);

                    // A reading exactly on a band edge does not match that option.
                    if (onlineMainsVoltage > voltageNegLevel && onlineMainsVoltage < voltagePosLevel)
                    {
                        retvalue = voltage;
                        break;
                    }
                }

                //special case - special setting for i.e. 500V?
                if (retvalue == null)
                {
                    // The unrounded reading is returned when no listed voltage matched.
                    retvalue = onlineMainsVoltage; //then display the TRUE (unrounded) value
                }
            }

            return retvalue;
        }


        /// <summary>
        /// Builds the display combination of mains type and voltage from online readings, or null
        /// under the same conditions as GetPrettyVoltage. AMP8xxx revisions are matched against
        /// AMPPowersupplyUmainCombis using each entry's own tolerances. Other revisions use
        /// MainsVoltageOptions with the fixed tolerance rules. productRev is passed to
        /// Regex.IsMatch, which throws on null.
        /// </summary>
        public static UmainSettingCombination GetPrettyUmainSettingCombination(string productRev, MainSupplyType onlineMainType, double? onlineMainsVoltage)
        {
            if (onlineMainType != MainSupplyType.NONE && onlineMainsVoltage != null && onlineMainsVoltage.Value >= 5)
            {
                UmainSettingCombination umainSettingCombination = null;
                if (Regex.IsMatch(productRev, AMP8xxx))
                {
                    foreach (UmainSettingCombination item in AMPPowersupplyUmainCombis)
                    {
                        if(item.MainSupplyType == onlineMainType)
                        {
                            // For example, an entry of 400 V with +10 % and -15 % accepts readings
                            // between 340 V and 440 V, exclusive.
                            double voltagePosLevel = item.MainVoltage * (1 + item.UTolerancePositive / 100.0);
                            double voltageNegLevel = item.MainVoltage * (1 - item.UToleranceNegative / 100.0);

                            if (onlineMainsVoltage > voltageNegLevel && onlineMainsVoltage < voltagePosLevel)
                            {
                                // A clone is returned, not the table entry itself.
                                umainSettingCombination = item.Clone();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // These are the same tolerance rules as in GetPrettyVoltage, so a change to
                    // one rule should be made in both places.
                    foreach (double mainvoltage in MainsVoltageOptions)
                    {
                        //our tolerance range for non-listed voltage values (Positive and negative independently from each other)
                        double tolerancePos = 10.0;
                        double toleranceNeg = 10.0;

                        if (onlineMainType == MainSupplyType.PHASE_1_DC)
                        {
                            //some devices 24V and 48V devices work fine with 30% overvoltage & undervoltage
                            if (Math.Abs(mainvoltage - 24) < double.Epsilon || Math.Abs(mainvoltage - 48) < double.Epsilon)
                            {
                                tolerancePos = toleranceNeg = 30.0;
                            }
                        }
                        else if (onlineMainType == MainSupplyType.PHASE_1_AC)
                        {
                            //some devices 230V devices work fine with 20% overvoltage & undervoltage
                            if (Math.Abs(mainvoltage - 230) < double.Epsilon)
                            {
                                tolerancePos = toleranceNeg = 20.0;
                            }
                        }
                        else if (onlineMainType == MainSupplyType.PHASE_3_AC)
                        {
                            //some devices 480V devices work fine with 20% overvoltage
                            if (Math.Abs(mainvoltage - 480) < double.Epsilon)
                            {
                                tolerancePos = 20.0;
                            }
                        }

                        //now do the check
                        double voltagePosLevel = mainvoltage * (1 + tolerancePos / 100.0);
                        double voltageNegLevel = mainvoltage * (1 - toleranceNeg / 100.0);

                        if (onlineMainsVoltage > voltageNegLevel && onlineMainsVoltage < voltagePosLevel)
                        {
                            // Only voltage and type are filled; the tolerances keep their
                            // defaults.
                            umainSettingCombination = new UmainSettingCombination()
                            {
                                MainVoltage = mainvoltage,
                                MainSupplyType = onlineMainType
                            };
                            break;
                        }
                    }
                }
                //special case - special setting for i.e. 500V?
                if (umainSettingCombination == null)
                {
                    // An unmatched reading is returned as is, with the online type.
                    umainSettingCombination = new UmainSettingCombination()
                    {
                        MainVoltage = onlineMainsVoltage.Value,
                        MainSupplyType = onlineMainType
                    };
                }
                return umainSettingCombination;
            }
            return null;
        }


        /// <summary>
        /// Starts from the project's top-level drive references; sub-references are reached by
        /// recursion.
        /// </summary>
        public void RefreshTcLink()
        {
            foreach (DriveRefType drvRef in DMProj.DriveRefs)
            {
                RefreshTcLink(drvRef);
            }
        }

        /// <summary>
        /// Clears a drive's TwinCAT link when its I/O item path no longer resolves in the system
        /// manager, then recurses into sub-drives. A reference without data or link is skipped
        /// together with its sub-drives.
        /// </summary>
        private void RefreshTcLink(DriveRefType drvRef)
        {
            if (drvRef.Data!=null && drvRef.Data.TcLink!=null)
            {
                if (!string.IsNullOrEmpty(drvRef.Data.TcLink.IoItemPathName))
                {
                    // The system manager is initialised on demand from the first drive that has a
                    // path. If it is still not ready afterwards, links are left as they are.
                    if(currentSysman==null || !currentSysman.IsReady)
                    {
                        InitSysMan(drvRef.Data);
                    }
                    if(currentSysman!=null && currentSysman.IsReady && currentSysman.LookupTreeItem(drvRef.Data.TcLink.IoItemPathName) == null)
                    {
                        // The path, info and previous port are cleared together so no part of the
                        // stale link remains.
                        drvRef.Data.TcLink.IoItemPathName = string.Empty;
                        drvRef.Data.TcLink.Info = null; 
                        drvRef.Data.TcLink.SelectedPreviousPort = null; 
                    }
                }

                foreach (var subDrvRef in drvRef.Items)
                {
                    RefreshTcLink(subDrvRef);
                }
            }
        }

        /// <summary>
        /// Resolves the supply for powerData, possibly through cross communication, and passes its
        /// follower container items to the two-argument overload. Nothing happens when the lookup
        /// yields no container.
        /// </summary>
        public void SetAxisModulesDeviceParametersBasedOnPowersupply(TcDMDrive powerData)
        {
            LookupPowerSupplyAndDriveDefTypeContainer(powerData, out TcDMDrive powerSupply, out IDriveRefTypeContainer drvRefCont);
            if (drvRefCont?.ContainerItems!= null && powerSupply!=null)
            {
                SetAxisModulesDeviceParametersBasedOnPowersupply(powerSupply, drvRefCont.ContainerItems);
            }
        }
    }
}
