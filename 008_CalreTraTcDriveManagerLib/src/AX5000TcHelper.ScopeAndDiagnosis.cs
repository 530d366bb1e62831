/*
 * Builds the oscilloscope chart model and the diagnostics content for one channel or all channels
 * of an AX5000 drive, from drive parameters that are uploaded on demand. GetDriveScopeChartWrapper
 * keeps one chart per channel in dmDriveScopeChartWrapperList and makes sure it has four named
 * axes. It derives each axis's scales from the axis main builder result and uploaded rated values,
 * then binds SoE IDNs to entries of two process data PDOs through AddDMScopeChannelWrapper.
 * UpdateDiagManager clears the shared DiagManager and, for each channel it covers, runs
 * UpdateDiagMessageColBase, which fills power stage time, error counters, ongoing diagnostics and
 * the logbook in that order. GetAxisState uploads the status word, keeping its parameter object in
 * the soeDataStatus field between calls. Every method reads the offline parameter list of TcLogic
 * and uploads values into those parameter objects before reading them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;
using NameType = CalreTra.TcBaseData.NameType;
using System.Globalization;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// The implemetation of ITcDriveHelper for AX5000 diagnostics.
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Update for the dmDriveScopeChartWrapper and save process data.
        /// </summary>
        /// <param name="drvTree">The DMTree which is selected in Drive diagnostics tree view.</param>
        /// <returns>
        /// The scope chart wrapper of the channel, or null if it could not be created.
        /// </returns>
        public async Task<DMScopeChartWrapper> GetDriveScopeChartWrapper(IDriveTree drvTree)
        {
            // Any exception thrown while building the chart is written to the report as an error,
            // and the method then returns null.
            try
            {
                // Only an inverter channel node gets a chart, and only when TcLogic and its
                // process data manager exist. Every other node type falls through and returns
                // null.
                if (drvTree is DMInverterChannelType && TcLogic != null && TcLogic.ProcessData != null)
                {
                    DMInverterChannelType inverterChnType = (DMInverterChannelType)drvTree;
                    if (inverterChnType != null)
                    {
                        // Only the first block of the channel is used, both for load and motor
                        // data and for the axis main input.
                        int nBlockId = 0;
                        DMInverterChannelTypeBlock workBlock = inverterChnType.Block[nBlockId];
                        int nChannel = inverterChnType.ChnId;
                        bool flag_isModulo = (inverterChnType.Modulo != null) && (inverterChnType.Modulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled);
                        // The offline parameter list is the single source for every parameter
                        // lookup below. Each object from it is uploaded for this channel before
                        // its value is read.
                        var parameters = TcLogic.GetOfflineParameterlist();
                        // Charts are cached per channel number, so repeated calls for the same
                        // channel return and update the same wrapper instead of adding a new one
                        // to the list.
                        DMScopeChartWrapper dmDriveScopeChartWrapper = dmDriveScopeChartWrapperList.FirstOrDefault(p => p.ChannelNr == nChannel);
                        if (dmDriveScopeChartWrapper == null)
                        {
                            dmDriveScopeChartWrapper = new DMScopeChartWrapper(nChannel);
                            dmDriveScopeChartWrapper.Name = "Drive process data";
                            dmDriveScopeChartWrapperList.Add(dmDriveScopeChartWrapper);
                        }

                        // Each axis is found by its fixed name and created with its colour on the
                        // first call. On later calls the existing axis goes through
                        // ResetAvailableScales before this call adds its scales again.
                        DMScopeAxisWrapper posAxis = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Position");
                        if (posAxis == null)
                        {
                            posAxis = new DMScopeAxisWrapper { Name = "Position", Caption = "Position", ColorValue = System.Drawing.Color.Blue.ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(posAxis);
                        }
                        else
                        {
                            posAxis.ResetAvailableScales();
                        }

                        DMScopeAxisWrapper veloAxis = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Velocity");
                        if (veloAxis == null)
                        {
                            veloAxis = new DMScopeAxisWrapper { Name = "Velocity", Caption = "Velocity", ColorValue = System.Drawing.Color.FromArgb(0, 128, 64).ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(veloAxis);
                        }
                        else
                        {
                            veloAxis.ResetAvailableScales();
                        }

                        DMScopeAxisWrapper lagAxis = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Lag");
                        if (lagAxis == null)
                        {
                            lagAxis = new DMScopeAxisWrapper { Name = "Lag", Caption = "Lag", ColorValue = System.Drawing.Color.Magenta.ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(lagAxis);
                        }
                        else
                        {
                            lagAxis.ResetAvailableScales();
                        }

                        DMScopeAxisWrapper torqAxis = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Torque");
                        if (torqAxis == null)
                        {
                            torqAxis = new DMScopeAxisWrapper { Name = "Torque", Caption = "Torque", ColorValue = System.Drawing.Color.Olive.ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(torqAxis);                            
                        }
                        else
                        {
                            torqAxis.ResetAvailableScales();
                        }

                        // UpdateAxisMainInput must run before GetAxisMainInput so the input it
                        // returns reflects the current parameters. The cast assumes the AX5000
                        // implementation returns an AX5000AxisMainInput.
                        UpdateAxisMainInput(inverterChnType, nBlockId, parameters);
                        AX5000AxisMainInput axisMainInput = (AX5000AxisMainInput)GetAxisMainInput(inverterChnType, nBlockId, parameters);
                        // Scales are only built when the input verifies and a result exists. If
                        // not, the axes keep no scales from this call, but the PDO channels below
                        // are still bound.
                        if (AX5000AxisMainBuilder.Verify(axisMainInput).IsValid)
                        {
                            AX5000AxisMainResult axisMainRet = AX5000AxisMainBuilder.GetResult(axisMainInput);
                            if (axisMainRet != null)
                            {
                                // Without load data the feed constant unit is empty, so the load
                                // scales below get units such as "/s" with no length part.
                                string strFeedConstantUnit = workBlock.Load != null ? inverterChnType.Block[nBlockId].Load.FeedConstantUnit : String.Empty;

                                // Get the rated current from P-0-0094.
                                double? ratedCurrentOrTorqueInNOrNm = null;
                                // P-0-0094 is looked up by IDN and uploaded for this channel. Its
                                // actual value, converted to a unit in the current culture,
                                // becomes the rated value behind the torque scale.
                                SoEData soeDataP94 = (SoEData)(parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0094")));
                                if (soeDataP94 != null)
                                {
                                    await TcLogic.UploadParameter(soeDataP94, nChannel);
                                    ratedCurrentOrTorqueInNOrNm = soeDataP94.TryGetDoubleValueInUnit(nChannel, WhichValue.ActValue, TcLogic.CurrentCulture);
                                }

                                // Without a synchronous motor database entry the scale is labelled
                                // as torque in Nm. With one, only the SyncRot and SyncLin
                                // construction types keep it true, and any other type switches the
                                // unit to N.
                                bool isForTorque = true;
                                if (workBlock.Motor != null && workBlock.Motor.SynchronAcMotorDatabase != null)
                                {
                                    isForTorque = workBlock.Motor.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncRot || workBlock.Motor.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncLin;
                                    // When P-0-0094 gave nothing or a value at or below
                                    // double.Epsilon, the rated Iq from the set value of P-0-0092
                                    // is converted through the motor database. Its SI value
                                    // replaces the rated value.
                                    if (!ratedCurrentOrTorqueInNOrNm.HasValue || ratedCurrentOrTorqueInNOrNm.Value <= double.Epsilon)
                                    {
                                        SoEData soeDataP92 = (SoEData)(parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0092")));
                                        double? ratedIqInA = soeDataP92 == null ? null: soeDataP92.TryGetDoubleValueInUnit(nChannel, WhichValue.SetValue, TcLogic.CurrentCulture);
                                        if (ratedIqInA.HasValue)
                                        {
                                            MDDouble md = workBlock.Motor.SynchronAcMotorDatabase.GetTorqueForceFromIq(new MDDouble(ratedIqInA.Value, new CurrentUnit()));
                                            if (md != null)
                                            {
                                                ratedCurrentOrTorqueInNOrNm = md.ValueInSI;
                                            }
                                        }
                                    }
                                }

                                // Position should only be available for absolute feedback
                                if (axisMainRet.NcPosScaling != null)
                                {
                                   
                                    // ScalingFactor      NcPosScaling.Numerator/NcPosScaling.Denominator
                                    double posScaleFactor = axisMainRet.NcPosScaling.Numerator / axisMainRet.NcPosScaling.Denominator;
                                    // Position increments are scaled by the NcPosScaling ratio and
                                    // shown in the feed constant unit per increment. No position
                                    // scale is added when the builder returned no NcPosScaling.
                                    DMScopeScale posScale = new DMScopeScale()
                                    {
                                        Caption = "Pos. load scale",
                                        ScaleFactor = posScaleFactor,
                                        UnitNumerator = strFeedConstantUnit,
                                        UnitDenominator = "Inc",
                                    };
                                    // The same scale object serves the position axis and the lag
                                    // axis, and becomes the selected scale of both.
                                    posAxis.AvailableScales.Add(posScale);
                                    posAxis.SelectedDMScopeScale = posScale;

                                    lagAxis.AvailableScales.Add(posScale);
                                    lagAxis.SelectedDMScopeScale = posScale;
                                }

                                // The scale factor for the velocity on rot. motor.
                                // ScalingFactor     60000/(2^30)
                                double veloScaleFacRotMotor = 60000.0 / Math.Pow(2, 30);
                                // The rotary motor velocity factor is 60000 / 2^30 = 60000 /
                                // 1073741824, about 5.588e-5 rpm per increment. It is offered as a
                                // choice but never selected here.
                                DMScopeScale veloScaleRotMotor = new DMScopeScale()
                                {
                                    ScaleFactor = veloScaleFacRotMotor,
                                    Caption = "Velo. rot. motor scale",
                                    UnitNumerator = "rpm",
                                    UnitDenominator = "Inc",
                                };
                                veloAxis.AvailableScales.Add(veloScaleRotMotor);

                                // The load velocity scale needs the position scaling as well. When
                                // it exists, it becomes the selected velocity scale in place of
                                // the rotary motor scale.
                                if (axisMainRet.NcPosScaling != null)
                                {
                                    // ScalingFactor             1000/(2^30)*C0380_Gear(Numerator)*NcPosScaling(Numerator)/NcPosScaling(Denominator)
                                    double veloScaleFacLoad = 1000.0 / Math.Pow(2, 30) * (axisMainInput.CurPosResoFb1.Numerator *
                                        axisMainRet.NcPosScaling.Numerator / axisMainRet.NcPosScaling.Denominator);
                                    // Worked value: with CurPosResoFb1.Numerator = 1 and a
                                    // NcPosScaling ratio of 1, the factor is 1000 / 1073741824,
                                    // about 9.313e-7 feed units per second per increment.
                                    DMScopeScale veloScaleLoad = new DMScopeScale()
                                    {
                                        Caption = "Velo. load scale",
                                        ScaleFactor = veloScaleFacLoad,
                                        UnitNumerator = strFeedConstantUnit + "/s",
                                        UnitDenominator = "Inc",
                                    };
                                    veloAxis.AvailableScales.Add(veloScaleLoad);
                                    veloAxis.SelectedDMScopeScale = veloScaleLoad;
                                }

                                // The scale "per mille" to  interprete the P-0-0095 which shows the motor load diagnostics in per mille
                                double scaleFacPerMille = 1 / 1000.0;
                                // The per mille scale multiplies by 0.001, so a raw value of 1000
                                // reads as 1.0. It has no denominator unit.
                                DMScopeScale torqueScalePerMille = new DMScopeScale()
                                {
                                    Caption = "Torque/force. scale per mille",
                                    ScaleFactor = scaleFacPerMille,
                                    UnitNumerator = "0.1%",
                                };
                                torqAxis.AvailableScales.Add(torqueScalePerMille);

                                // The scale "per mille" to interpret the S-0-0084 which shows the actual value of torque/force in Nm/N
                                if (ratedCurrentOrTorqueInNOrNm != null)
                                {
                                    // The torque factor is the rated value divided by 1000. For
                                    // example, a rated value of 10 gives 0.01 Nm (or N) per
                                    // increment.
                                    double torqueScaleFactor = ratedCurrentOrTorqueInNOrNm.Value / 1000.0;
                                    DMScopeScale torqueScale = new DMScopeScale()
                                    {
                                        Caption = "Torque/force. scale",
                                        ScaleFactor = torqueScaleFactor,
                                        UnitNumerator = isForTorque ? "Nm" : "N",
                                        UnitDenominator = "Inc"
                                    };
                                    torqAxis.AvailableScales.Add(torqueScale);
                                    torqAxis.SelectedDMScopeScale = torqueScale;
                                }
                                else
                                {
                                    // Without any rated value the per mille scale is selected, so
                                    // the torque axis always ends with a selected scale on this
                                    // path.
                                    torqAxis.SelectedDMScopeScale = torqueScalePerMille;
                                }
                            }
                        }

                        ProcessDataManager procDataMan = TcLogic.ProcessData;
                        // The process data groups are refreshed from the parameters before the
                        // PDOs are searched, so the lookup below sees the current PDO layout.
                        TcLogic.UpdateProcessDataWithParameters(parameters, (int)ProcessDataGroupEnum.Inputs, (int)ProcessDataGroupEnum.Outputs);
                        // Since the New ATCPI is 2.12.090 , Index offset should be used.
                        int nPdoIndex = 16 + PdoIndexOffsetForSoEChannel * nChannel;
                        // The input PDO index is 16 plus PdoIndexOffsetForSoEChannel times the
                        // channel number. For channel 0 that is 16. Each PDO index string is
                        // parsed as hex or decimal before it is compared.
                        DMPdoType soePdo1 = procDataMan.PdoGroups[(int)ProcessDataGroupEnum.Inputs].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                        // Since the New ATCPI is 2.12.090 , Index offset should be used.
                        nPdoIndex = 24 + PdoIndexOffsetForSoEChannel * nChannel;
                        // The output PDO index follows the same rule with base 24, for example 24
                        // + PdoIndexOffsetForSoEChannel for channel 1.
                        DMPdoType soePdo2 = procDataMan.PdoGroups[(int)ProcessDataGroupEnum.Outputs].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                        // Both PDOs must exist. Otherwise the chart stays cached in the list with
                        // its axes and scales, but this call returns null.
                        if( soePdo1 != null && soePdo2 != null)
                        {
                            DMPdoType[] dmPdos = { soePdo1, soePdo2 };
                            // nPdoChanged counts entries that AddDMScopeChannelWrapper newly
                            // included in a PDO. It decides below whether the process data has to
                            // be saved.
                            int nPdoChanged = 0;
                            int nIndex;                            

                            //The Position feedback value
                            nIndex = SoE.GetIDNfromStr("S-0-0051");
                            // Each signal is bound to the axis whose selected scale was set above.
                            // Because the channel reads that scale's factor at binding time,
                            // scales must be chosen before these calls.
                            AddDMScopeChannelWrapper(posAxis, "ACTPOS", System.Drawing.Color.DodgerBlue.ToArgb(), procDataMan, nIndex, dmPdos, ref nPdoChanged);
                            //The Position command value 
                            nIndex = SoE.GetIDNfromStr("S-0-0047");
                            AddDMScopeChannelWrapper(posAxis, "SETPOS", System.Drawing.Color.Blue.ToArgb(), procDataMan, nIndex, dmPdos, ref nPdoChanged);

                            //The Velocity feedback value
                            nIndex = SoE.GetIDNfromStr("S-0-0040");
                            AddDMScopeChannelWrapper(veloAxis, "ACTVELO", System.Drawing.Color.Lime.ToArgb(), procDataMan, nIndex, dmPdos, ref nPdoChanged);
                            //The Velocity command value 
                            nIndex = SoE.GetIDNfromStr("P-0-0504");
                            AddDMScopeChannelWrapper(veloAxis, "SETVELO", System.Drawing.Color.Green.ToArgb(), procDataMan, nIndex, dmPdos, ref nPdoChanged);

                            //Position difference value (lag value) 
                            nIndex = SoE.GetIDNfromStr("S-0-0189");
                            AddDMScopeChannelWrapper(lagAxis, "POSDIFF", System.Drawing.Color.Magenta.ToArgb(), procDataMan, nIndex, dmPdos, ref nPdoChanged);

                            //The effective torque/force feedback value
                            nIndex = SoE.GetIDNfromStr("S-0-0084");
                            AddDMScopeChannelWrapper(torqAxis, "ACTTORQ", System.Drawing.Color.Olive.ToArgb(), procDataMan, nIndex, dmPdos, ref nPdoChanged);
                            //The command value of the torque/force 
                            nIndex = SoE.GetIDNfromStr("P-0-0454");
                            // The colour for this channel is passed as a plain integer literal
                            // rather than through Color.ToArgb.
                            AddDMScopeChannelWrapper(torqAxis, "SETTORQ", 0xB8860B, procDataMan, nIndex, dmPdos, ref nPdoChanged);

                            // Process data is saved only when at least one entry was newly
                            // included, so an unchanged layout causes no save.
                            if (nPdoChanged > 0)
                            {
                                TcLogic.SaveProcessData(false);
                            }
                            // The EtherCAT ADS server is enabled on every successful call, whether
                            // or not anything was saved.
                            TcLogic.EnableEtherCATAdsServer(true);

                            return dmDriveScopeChartWrapper;
                        }                    
                    }
                }
            }
            catch(Exception e)
            {
                WriteReport(e.ToString(), ReportType.Error);
            }
            return (null);
        }

      
        /// <summary>
        /// Searches the PDOs in array order for the entry whose parsed index equals nIndex, and
        /// stops at the first PDO that holds it. The counter grows only when IncludeEntry returns
        /// true. A channel of the given name is then reused or created on the axis, and all its
        /// display fields are overwritten. Returns null when no PDO contains the IDN, and in that
        /// case the axis gets no channel.
        /// </summary>
        internal DMScopeChannelWrapper AddDMScopeChannelWrapper(DMScopeAxisWrapper dmScopeAxisWrapper, string name, int colorValue, ProcessDataManager processData, int nIndex, DMPdoType[] dmPdos, ref int nPdoChanged)
        {
            // Because entry is reassigned on every pass and the loop breaks once it is found,
            // entry is non-null after the loop only when some PDO holds the IDN.
            EtherCATSlavePdoEntryType entry = null;
            foreach (var pdo in dmPdos)
            {
                entry = pdo.AllEntries.FirstOrDefault(e => Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex);
                if (entry != null)
                {
                    // A false result from IncludeEntry still leaves entry set, so the channel is
                    // bound, but nPdoChanged is not incremented.
                    if (!pdo.IncludeEntry(entry))
                    {
                        break;
                    }
                    nPdoChanged++;
                    break;
                }
            }

            if (entry != null)
            {
                DMScopeChannelWrapper dmScopeChannelWrapper = dmScopeAxisWrapper.Channels.FirstOrDefault(c => c.Name == name);
                if (dmScopeChannelWrapper == null)
                {
                    // A new channel wrapper is built from the PDO entry. An existing one with the
                    // same name keeps its original construction and only has the fields below
                    // refreshed.
                    dmScopeChannelWrapper = new DMScopeChannelWrapper(entry);
                    dmScopeAxisWrapper.Channels.Add(dmScopeChannelWrapper);
                }
                dmScopeChannelWrapper.ColorValue = colorValue;
                dmScopeChannelWrapper.Name = name;
                dmScopeChannelWrapper.DataType = GetDMScopeWrapperDataType(entry.DataType);
                dmScopeChannelWrapper.SymbolName = Extra.GetCultureName(entry.Name, TcLogic.CurrentCulture.LCID);
                // The size in bytes is the bit length divided by 8 with integer division. For
                // example, 32 bits gives 4 and a 1-bit entry gives 0.
                dmScopeChannelWrapper.VariableSize = (uint)(entry.BitLen) / 8;
                // Copies the factor of the axis's selected scale at this moment. A later change of
                // the selection does not update this channel.
                dmScopeChannelWrapper.ScaleFactor = dmScopeAxisWrapper.SelectedDMScopeScale.ScaleFactor;
                return (dmScopeChannelWrapper);
            }

            return (null);
        }

        /// <see cref="ITcDriveHelper.GetAxisState(IDriveTree)"/>
        public async Task<int> GetAxisState(IDriveTree drvTree)
        {
            // Every failure path returns 0: a node that is not an inverter channel, a missing
            // status parameter, a failed upload, or any exception, which is caught and ignored.
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;
                    int nChannel = dmInverterChannelType.ChnId;
                    // change status word to drive state
                    if (soeDataStatus == null)
                    {
                        var parameters = TcLogic.GetOfflineParameterlist();
                        // The status word parameter, IDN 135, is looked up once and kept in
                        // soeDataStatus for later calls. Its value is still uploaded fresh on each
                        // call.
                        soeDataStatus = (SoEData)LookupSoEDataItem(parameters, 135);
                    }
                    if (soeDataStatus != null)
                    {
                        long hr = await TcLogic.UploadParameter(soeDataStatus, nChannel);
                        if (hr == (int)DMErrorCode.NoError)
                        {
                            // The unboxing cast needs the stored value to be a boxed ushort. Only
                            // the bits of NcStateMask are returned.
                            return (((ushort)soeDataStatus.GetValueObject(nChannel, WhichValue.ActValue)) & (ushort)IDriveHelper.StatusBitsStepCode.NcStateMask);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            return (0);
        }
        
        /// <see cref="ITcDriveHelper.UpdateDiagManager(IDriveTree)"/>
        public async Task UpdateDiagManager(IDriveTree drvTree)
        {
            // Diagnostics should work embedded if this method in a designer architecture
            if (TcLogic != null)
            {
                try
                {
                    // When no DiagManager or no channel message dictionary exists, the method
                    // returns without clearing anything.
                    DiagManager diagManager = TcLogic.DiagManager;
                    if (diagManager == null || diagManager.ChnDiagMessageColsDic == null)
                    {
                        // Seems the diag manager is not instantiated
                        return;
                    }

                    // Clearing first makes the following fill a full rebuild, and new messages are
                    // placed on top.
                    diagManager.Clear();
                    diagManager.IsLatestMessageOnTop = true;

                    var parameters = TcLogic.GetOfflineParameterlist();
                    // A channel node fills only that channel. Any other node fills every inverter
                    // channel of the root drive when it is an axis module, and otherwise only
                    // channel 0.
                    if (drvTree is DMInverterChannelType)
                    {
                        int nChannel = ((DMInverterChannelType)drvTree).ChnId;
                        await UpdateDiagMessageColBase(nChannel, diagManager, parameters);
                    }
                    else
                    {
                        int axisCount = 1;
                        if (IDriveTreeHelper.GetRootDMDrive(drvTree).IsAxisModule)
                        {
                            axisCount = IDriveTreeHelper.GetRootDMDrive(drvTree).Inverter.Channels.Count;
                        }
                        
                        for (int nChn = 0; nChn < axisCount; nChn++)
                        {
                            await UpdateDiagMessageColBase(nChn, diagManager, parameters);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are written through the reporter with the method name as prefix.
                    // Nothing is rethrown.
                    TcLogic.Reporter.OutputError("UpdateDiagManager:" + ex.ToString());
                }
            }
        }
        
        private async Task UpdateDiagMessageColBase(int nChn, DiagManager diagManager, List<ParaData> parameters)
        {
            // Nothing is filled for a channel that has no message collection.
            DMDiagMessageColBase dmDiagMessageCol = diagManager.GetChnDiagMessageCol(nChn, true);
            if (dmDiagMessageCol != null)
            {
                //Get S-0-0436 (Power Stage Operat Time)
                SoEData soeDataS436 = (SoEData)LookupSoEDataItem(parameters, 436);
                if (soeDataS436 != null)
                {
                    // S-0-0436 is uploaded per channel, and its value is stored as the power stage
                    // time in seconds. FillLogDiagItems later reads and stores the same value
                    // again for this channel.
                    long hr = await TcLogic.UploadParameter(soeDataS436, nChn);
                    if (hr == (int)DMErrorCode.NoError)
                    {
                        double? s436Value = soeDataS436.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                        if (s436Value.HasValue)
                        {
                            diagManager.ChannelPowerStageTime.Add(nChn, TimeSpan.FromSeconds((double)(s436Value.Value)));
                        }
                    }
                }

                //Get P-0-0327 (Error Counter)
                diagManager.ChannelErrorCounter.Add(nChn, await GetErrorCounter(nChn, parameters));

                //Ongoing diag
                await FillOngoingErr(dmDiagMessageCol, nChn, parameters);

                //logbook
                await FillLogDiagItems(dmDiagMessageCol, nChn, parameters);
            }
        }

        //Get P-0-0327 (Error Counter)
        private async Task<List<DMErrorCounter>> GetErrorCounter(int nChn, List<ParaData> parameters)
        {
            // Returns one counter per non-reserved item of P-0-0327. It returns null when the
            // parameter is missing, has no items, or fails to upload, and that null is what the
            // caller stores for the channel.
            int nIndex = SoE.GetIDNfromStr("P-0-0327");
            SoEData soeDataErrCounter = (SoEData)(parameters.FirstOrDefault(p => p.Index == nIndex));
            if (soeDataErrCounter != null && soeDataErrCounter.Items != null && soeDataErrCounter.Items.Count > 0)
            {
                long hr = await TcLogic.UploadParameter(soeDataErrCounter, nChn);
                if (hr == (int)DMErrorCode.NoError)
                {
                    List<DMErrorCounter> dmErrorCounters = new List<DMErrorCounter>();
                    foreach (SoEDataItem item in soeDataErrCounter.Items)
                    {
                        // Items whose name starts with "rsvd", compared without regard to case,
                        // are reserved slots and are left out of the list.
                        if (item.Name.StartsWith("rsvd", true, CultureInfo.InvariantCulture))
                        {
                            continue;
                        }

                        // The display name uses the current culture's LCID, and the actual value
                        // is converted to int.
                        DMErrorCounter error = new DMErrorCounter
                        {
                            ErrorName = item.GetCultureName(TcLogic.CurrentCulture.LCID),
                            ErrorCount = Convert.ToInt32(item.GetValueObject(nChn, WhichValue.ActValue))
                        };
                        dmErrorCounters.Add(error);
                    }
                    return dmErrorCounters; 
                }
            }
            return (null);
        }

        private async Task FillOngoingErr(DMDiagMessageColBase dmDiagMessageCol, int nChn, List<ParaData> parameters)
        {
            // Fills the ongoing message of one channel in three independent parts: the current
            // diagnostic, the S-0-0375 list and the invalid data lists. An exception ends the rest
            // of the fill and is reported.
            if (TcLogic != null)
            {
                try
                {
                    DMOnGoingMessage dmOnGoingMessage = dmDiagMessageCol.OnGoingMessage;
                    if (dmOnGoingMessage != null)
                    {
                        SoEData soeDataS390 = (SoEData)(LookupSoEDataItem(parameters, 390));
                        SoEData soeDataS95 = (SoEData)(LookupSoEDataItem(parameters, 95));

                        //Get S-0-0390 (Diagnostic Number)
                        if (soeDataS390 != null)
                        {
                            long hr = await TcLogic.UploadParameter(soeDataS390, nChn);
                            if (hr == (int)DMErrorCode.NoError)
                            {
                                double? s390Value = soeDataS390.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (s390Value.HasValue)
                                {
                                    // The diagnostic number is truncated to an unsigned integer
                                    // and used both as the message code and as its text id.
                                    uint nErrCode = (uint)s390Value.Value;
                                    DMDiagMessageType dmErrMessage = new DMDiagMessageType();
                                    dmErrMessage.DiagCode = (int)nErrCode;
                                    ////Get S-0-0095 (Diagnostic Message)
                                    if (soeDataS95 != null)
                                    {
                                        hr = await TcLogic.UploadParameter(soeDataS95, nChn);
                                        if (hr == (int)DMErrorCode.NoError)
                                        {
                                            // The message text is read with LCID 1033, so it is
                                            // the English (United States) display value regardless
                                            // of the current culture.
                                            String errMsg = soeDataS95.GetDisplayValue(nChn, WhichValue.ActValue, 1033, false);
                                            if (dmErrMessage.DiagMessage == null)
                                            {
                                                dmErrMessage.DiagMessage = new DiagnosticsTypeDiagMessage();
                                            }

                                            dmErrMessage.DiagMessage.TextId = nErrCode.ToString();
                                            // The message text is replaced with a single entry
                                            // holding the uploaded text. When S-0-0095 is missing
                                            // or fails to upload, the message keeps only its code.
                                            dmErrMessage.DiagMessage.MessageText = new NameType[]
                                            {
                                                new NameType() { Value = errMsg }
                                            };
                                        }
                                    }

                                    // The diag file update runs after the text has been set, and
                                    // only then does the message become the current item.
                                    UpdateDMDiagMessageWithDiagFile(nErrCode, dmErrMessage);
                                    dmOnGoingMessage.CurrentDiagItem = dmErrMessage;
                                }
                            }
                        }

                        //Get list of the error history (S-0-0375 diagnostic message of work procedure command)
                        SoEData soeDataS375 = (SoEData)(LookupSoEDataItem(parameters, 375));
                        if (soeDataS375 != null)
                        {
                            long hr = await TcLogic.UploadParameter(soeDataS375, nChn);
                            if (hr == (int)DMErrorCode.NoError)
                            {
                                // Each item of S-0-0375 is one slot. Non-zero codes become entries
                                // whose Id is the slot index, so gaps stay visible. For example,
                                // values [0, 5, 7] give two messages with Ids 1 and 2.
                                int count375 = soeDataS375.Items.Count;
                                for (int i = 0; i < count375; i++)
                                {
                                    double? diag375 = ((SoEDataItem)(soeDataS375.Items[i])).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                    if (diag375.HasValue)
                                    {
                                        uint nErrCode = (uint)diag375.Value;
                                        if (nErrCode != 0)
                                        {
                                            DMDiagMessageType dmErrMessage = new DMDiagMessageType()
                                            {
                                                Id = i,
                                                DiagCode = (int)nErrCode
                                            };

                                            dmOnGoingMessage.DiagItems.Add(dmErrMessage);
                                            UpdateDMDiagMessageWithDiagFile(nErrCode, dmErrMessage);
                                        }
                                    }
                                }
                            }
                        }

                        //Get list of invalid data (S-0-0021 Invalid operation data list class 1, S-0-0022 Invalid operation data list class 2)
                        SoEData soeDataS21 = (SoEData)(LookupSoEDataItem(parameters, 21));
                        SoEData soeDataS22 = (SoEData)(LookupSoEDataItem(parameters, 22));
                        // S-0-0021 and S-0-0022 are each optional. Only those found are uploaded
                        // and scanned, in that order.
                        List<SoEData> listSoEDataForInvalid = new List<SoEData>();
                        if (soeDataS21 != null)
                        {
                            listSoEDataForInvalid.Add(soeDataS21);
                        }
                        if (soeDataS22 != null)
                        {
                            listSoEDataForInvalid.Add(soeDataS22);
                        }

                        foreach (SoEData soeDataForInvalid in listSoEDataForInvalid)
                        {
                            long hr = await TcLogic.UploadParameter(soeDataForInvalid, nChn);
                            if (hr == (int)DMErrorCode.NoError)
                            {
                                // A model is created only on the first non-zero IDN, so a list
                                // that is empty or all zero adds nothing to the collection.
                                InvalidOperationDataListModel model = null;
                                int count = soeDataForInvalid.Items.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    double? value = ((SoEDataItem)(soeDataForInvalid.Items[i])).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                    if (value.HasValue)
                                    {
                                        int nIdn = (int)value.Value;
                                        if (nIdn != 0)
                                        {
                                            if (model == null)
                                            {
                                                model = new InvalidOperationDataListModel()
                                                {
                                                    ContainerParaData = soeDataForInvalid
                                                };
                                            }

                                            // Each listed IDN is resolved against the offline
                                            // parameter list and stored under its IDN, whatever
                                            // the lookup returns.
                                            SoEDataItem invalidParaDataItem = LookupSoEDataItem(parameters, nIdn);
                                            model.InvalidParaDic.Add(nIdn, invalidParaDataItem);
                                        }
                                    }
                                }
                                if (model != null)
                                {
                                    dmOnGoingMessage.InvalidOperationDataListModelCol.Add(model);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    TcLogic.Reporter.OutputError("FillOngoingErr:" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Fills the logbook from the parallel P-0-0300 code list and P-0-0301 time list. It then
        /// refreshes the channel's power stage time. The logbook part needs S-0-0435, P-0-0300 and
        /// P-0-0301 all present.
        /// </summary>
        private async Task FillLogDiagItems(DMDiagMessageColBase dmDiagMessageCol, int nChn, List<ParaData> parameters)
        {
            //Error Memory
            SoEData soeDataS435 = (SoEData)(LookupSoEDataItem(parameters, 435));
            SoEData soeDataErrCode = (SoEData)(LookupSoEDataItem(parameters, SoE.GetIDNfromStr("P-0-0300")));
            SoEData soeDataErrTime = (SoEData)(LookupSoEDataItem(parameters, SoE.GetIDNfromStr("P-0-0301")));
            if (soeDataS435 != null && soeDataErrCode != null && soeDataErrTime != null)
            {
                // A single "now" is captured so that every logbook entry is dated against the same
                // reference time.
                DateTime dateTimeNow = DateTime.Now;

                //Get S-0-0435 (Operat Time Since Product. Finish)
                long hr = await TcLogic.UploadParameter(soeDataS435, 0); //global attribute
                // S-0-0435 is read with channel 0 because it is a device-wide value, not a
                // per-axis one. It sets the operating time that entry dates are measured back
                // from.
                if (hr == (int)DMErrorCode.NoError)
                {
                    double? s435Value = soeDataS435.TryGetDoubleValueInUnit(0, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (s435Value.HasValue)
                    {
                        dmDiagMessageCol.DeviceOperatingTime = TimeSpan.FromSeconds(s435Value.Value);
                    }
                }

                //logbook
                //Get P-0-0300 (Error code logbook)
                hr = await TcLogic.UploadParameter(soeDataErrCode, nChn);
                // The time list is uploaded only after the code list succeeds. Both must succeed
                // before any entry is built.
                if (hr == (int)DMErrorCode.NoError)
                {
                    //Get P-0-0301 (Error time logbook)
                    hr = await TcLogic.UploadParameter(soeDataErrTime, nChn);
                    if (hr == (int)DMErrorCode.NoError)
                    {
                        // Codes and times are paired by index, so the logbook is skipped entirely
                        // when the two lists differ in length.
                        if (soeDataErrCode.Items.Count == soeDataErrTime.Items.Count)
                        {
                            int count = soeDataErrCode.Items.Count;
                            // MessageCount is increased, not replaced, by the number of slots.
                            // NewestMessageId is the last slot index: 5 slots give 4, and an empty
                            // list gives 0.
                            dmDiagMessageCol.MessageCount += count;
                            dmDiagMessageCol.NewestMessageId = count > 0 ? count - 1 : 0;
                            for (int i = 0; i < count; i++)
                            {
                                SoEDataItem errCodeItem = (SoEDataItem)(soeDataErrCode.Items[i]);
                                SoEDataItem errTimeItem = (SoEDataItem)(soeDataErrTime.Items[i]);
                                double? errCodeValue = errCodeItem.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                double? errTimeValue = errTimeItem.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (errCodeValue.HasValue && errTimeValue.HasValue)
                                {
                                    uint nErrCode = (uint)errCodeValue.Value;
                                    uint nErrTime = (uint)errTimeValue.Value;
                                    DMDiagMessageType dmErrMessage = new DMDiagMessageType()
                                    {
                                        Id = i,
                                        TimeStamp = TimeSpan.FromSeconds(nErrTime),
                                        DiagCode = (int)nErrCode
                                    };
                                    // The entry's date is now minus the difference between device
                                    // operating time and the entry's time stamp. For example, an
                                    // operating time of 10000 s and a stamp of 9400 s date the
                                    // entry 600 s before now.
                                    dmErrMessage.DateTime = dateTimeNow.AddMilliseconds(
                                        dmErrMessage.TimeStamp.TotalMilliseconds -
                                        dmDiagMessageCol.DeviceOperatingTime.TotalMilliseconds);

                                    dmDiagMessageCol.LogDiagItems.Add(dmErrMessage);
                                    UpdateDMDiagMessageWithDiagFile(nErrCode, dmErrMessage);
                                }
                            }
                        }
                    }
                }
            }

            //Get S-0-0436 (Power Stage Operat Time)
            SoEData soeDataS436 = (SoEData)(LookupSoEDataItem(parameters, 436));
            // S-0-0436 is uploaded again for the channel, and its value is stored as seconds of
            // power stage time.
            if (soeDataS436 != null)
            {
                long hr = await TcLogic.UploadParameter(soeDataS436, nChn);
                if (hr == (int)DMErrorCode.NoError)
                {
                    double? s436Value = soeDataS436.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (s436Value.HasValue)
                    {
                        // The ContainsKey check lets the value be set whether or not
                        // UpdateDiagMessageColBase already stored one for this channel.
                        if(TcLogic.DiagManager.ChannelPowerStageTime.ContainsKey(nChn))
                        {
                            TcLogic.DiagManager.ChannelPowerStageTime[nChn] = TimeSpan.FromSeconds((double)(s436Value.Value));
                        }
                        else
                        {
                            TcLogic.DiagManager.ChannelPowerStageTime.Add(nChn, TimeSpan.FromSeconds((double)(s436Value.Value)));
                        }
                    }
                }
            }
        }       
    }
}
