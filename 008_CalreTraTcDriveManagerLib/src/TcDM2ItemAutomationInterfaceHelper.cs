/*
 * Wraps one drive-tree node together with its drive logic and drive reference, and exposes
 * configuration operations that return numeric status codes instead of throwing. Most methods
 * first check that the logic and node exist, leaving the code at 1 if they do not. They then call
 * DriveLogic or the TwinCATLogic it returns for the node, and turn any exception into 2.
 * Successful changes are persisted through SaveDriveData on the stored reference and usually
 * followed by a notify call. The motor, feedback and NC operations require the node to be an
 * inverter channel, and the brake-resistor load and reset paths finish by calling
 * SetExternalBrakeResistorInUse.
 */
namespace CalreTra.TcDriveManagerLib
{
	using System;
	using TwinCAT.Ads;
	using CalreTra.TcDriveManagerLib;
	using CalreTra.TcBaseData;
	using System.Collections.Generic;
	public class TcDM2ItemAutomationInterfaceHelper
	{
		/// <summary>
		/// Shared by every operation; a null value makes most of them return 1 without doing
		/// anything.
		/// </summary>
		private DriveLogic DrvLogic;
		/// <summary>
		/// Reference passed to SaveDriveData after changes; the load path also reads its Data for
		/// range checks and the database model.
		/// </summary>
		private DriveRefType DrvRef;
		/// <summary>
		/// Node that the operations act on; its runtime type decides which path name is built and
		/// whether the channel-only operations run.
		/// </summary>
		private IDriveTree IDrvTree;

		public TcDM2ItemAutomationInterfaceHelper(DriveLogic drvLogic, DriveRefType drvRef, IDriveTree drvTree)
		{
			DrvLogic = drvLogic;
			DrvRef = drvRef;
			IDrvTree = drvTree;
		}

		/// <summary>
		/// Returns 1 when logic or node is missing, 2 on an exception, otherwise whatever
		/// DriveLogic reports; nothing is saved here.
		/// </summary>
		public long AdjustStartuplist(string startupXml)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					nErr = DrvLogic.AdjustStartuplist(IDrvTree, startupXml);
				}
			}

			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		/// <summary>
		/// Returns null when the node is missing, has no link, or any step throws.
		/// </summary>
		public string? GetPathName()
		{
			try
			{
				if (IDrvTree != null)
				{
					if ((IDrvTree is DMInverterChannelType))
					{
						DMInverterChannelType drvChannel = (DMInverterChannelType)IDrvTree;
						if (drvChannel.TcLink != null)
						{
							// For example, an I/O path P on channel 2 yields "P#2".
							return drvChannel.TcLink.IoItemPathName + String.Format("#{0}", drvChannel.ChnId);
						}
					}
					else
					{
						// Nodes that are not channels use the path of the drive at the root of
						// their tree.
						TcDMDrive drvRoot = IDriveTreeHelper.GetRootDMDrive(IDrvTree);
						if (drvRoot.TcLink != null)
						{
							return drvRoot.TcLink.IoItemPathName;
						}
					}
				}
			}
			catch
			{
			}

			return null;
		}

		public string? GetErrorMessage(long nErr)
		{
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					// The message comes from a static lookup, but it is only returned while both
					// fields are set; otherwise the result is null.
					return DriveLogic.GetErrorMessage(nErr);
				}
			}
			catch { }

			return null;
		}

		public long SetPowerSettings(double mainsvoltageInV, int mainstype, Object? utolerancePostiveInPercent = null, Object? utoleranceNegtiveInPercent = null)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					// Tolerances are optional and passed on as objects.
					nErr = DrvLogic.SetPowerSupplySettings(IDrvTree, mainsvoltageInV, mainstype, utolerancePostiveInPercent, utoleranceNegtiveInPercent);
					// Saving happens after the call whatever code it returned.
					DrvLogic.SaveDriveData(DrvRef);
				}
			}
			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		public long AddPdoEntries(string pdoEntriesXml)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					nErr = DrvLogic.AddPdoEntries(IDrvTree, pdoEntriesXml);
				}
			}

			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		public long EnableInternalBrakeResistor(bool enable)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					// If the TwinCAT logic, its helper or the offline parameter list is null, the
					// method falls through and returns 1.
					TwinCATLogic? driveLogic = DrvLogic.GetTwinCATLogic(IDrvTree);
					if (driveLogic?.TcDriveHelper != null)
					{
						List<ParaData>? parameterList = driveLogic.GetOfflineParameterlist();
						if (parameterList != null)
						{
							// The parameter is found by its property name in the offline list;
							// 0x750 reports that it is absent.
							ParaData? parameterInternalBrakeResistorOnOff = driveLogic.TcDriveHelper.GetParamterPerDMPropName(IDrvTree, parameterList, "InternalBrakeResistorMode");
							if (parameterInternalBrakeResistorOnOff != null)
							{
								if (driveLogic.SetInternalBrakeResistorOnOff(IDrvTree, parameterInternalBrakeResistorOnOff, enable))
								{
									nErr = 0;
									DrvLogic.SaveDriveData(DrvRef);
									DrvLogic.NotifyDataContentChanged(IDrvTree);
								}
								else
								{
									// 0x751 means the parameter was found but the setter returned
									// false.
									nErr = 0x751;
								}
							}
							else
							{
								nErr = 0x750;
							}
						}
					}
				}
			}

			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		public long SetExternalBrakeResistorInUse(bool enable, int usagemode)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					TwinCATLogic? driveLogic = DrvLogic.GetTwinCATLogic(IDrvTree);
					if (driveLogic?.TcDriveHelper != null)
					{
						List<ParaData>? parameterList = driveLogic.GetOfflineParameterlist();
						if (parameterList != null)
						{
							ParaData? parameterExternalBrakeResistorMode = driveLogic.TcDriveHelper.GetParamterPerDMPropName(IDrvTree, parameterList, "ExternalBrakeResistorMode");
							if (parameterExternalBrakeResistorMode != null)
							{
								// Defaults to Unknown and is replaced by the integer cast from
								// usagemode.
								ExternalBleederUsageMode ebUsageMode = ExternalBleederUsageMode.Unknown;
                                try
								{
									ebUsageMode = (ExternalBleederUsageMode)usagemode;
								}
								catch { }
								// The setter's own code becomes the result, so success is NoError
								// rather than a fixed 0.
								nErr = driveLogic.SetExternalBrakeResistorSettings(IDrvTree, parameterExternalBrakeResistorMode, enable, ebUsageMode);
								if (nErr == (long)AdsErrorCode.NoError)
								{
									// The maximum DC-link voltage for the power supply and its
									// followers is recomputed before saving, since the
									// brake-resistor setting changed.
									DrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(IDrvTree);
									DrvLogic.SaveDriveData(DrvRef);
									DrvLogic.NotifyDataContentChanged(IDrvTree);
								}
							}
							else
							{
								// 0x752 means the ExternalBrakeResistorMode parameter is absent.
								nErr = 0x752;
							}
						}
					}
				}
			}

			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		public long LoadAndEnableExternalBrakeResistor(string type, int usagemode)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					// An unknown type name gives 0x756; a null TwinCAT logic leaves the code at 1.
					var external = DrvLogic.TryLookupExternalBrakeResistorType(type);
					if (external != null)
					{
						var twincatLogic = DrvLogic.GetTwinCATLogic(IDrvTree);
						if (twincatLogic != null)
						{
							// The allowed limits come from the drive data; the resistor must fall
							// within them, otherwise the result is 0x757.
							twincatLogic.GetAllowedExternalBrakeResistorRange(DrvRef.Data, out var lowerLimit, out var upperLimit);
							var driveModule = new TcDriveBase.Models.DriveModule(DrvRef.Data.DataBaseModel);
							if (DriveLogic.IsExternalBrakeResistorPossibleForDrive(external.DatabaseType, driveModule, lowerLimit, upperLimit))
							{
								nErr = DrvLogic.SelectExternalBrakeResistor(twincatLogic, IDrvTree, external);
								if (nErr == (long)AdsErrorCode.NoError)
								{
									// The usage step saves and notifies, so this path has no
									// separate save.
									nErr = SetExternalBrakeResistorInUse(true, usagemode);
								}
							}
							else
							{
								nErr = 0x757;
							}
						}
					}
					else
					{
						nErr = 0x756;
					}
				}
			}

			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		public long ResetExternalBrakeResistor()
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null))
				{
					var twincatLogic = DrvLogic.GetTwinCATLogic(IDrvTree);
					if (twincatLogic!=null)
					{
						// Resetting is followed by clearing usage with mode 0, and the final code
						// comes from that second step.
						nErr = DrvLogic.ResetExternalBrakeResistor(twincatLogic, IDrvTree, true);
						if (nErr == (long)AdsErrorCode.NoError)
						{
							nErr = SetExternalBrakeResistorInUse(false, 0);
						}
					}
				}
			}
			catch
			{
				nErr = 2;
			}

			return nErr;
		}

        public long ScanMotor(double feedconstant, string ncunit, double accelTimeIns, int parameterSet)
        {
            long nErr = 1;
            try
            {
                // Only inverter channels can be scanned; other nodes return 1.
                if ((DrvLogic != null) && (IDrvTree is DMInverterChannelType))
                {
                    var drvChannel = (DMInverterChannelType)IDrvTree;
                    var task = DrvLogic.TryScanAndSetMotorDefault(drvChannel, false, true);
                    // The wait is given 5000 ms, then Result is read for the scan's status code.
                    task.Wait(5000);
                    nErr = task.Result;
                    // NC parameters are set only after a successful scan, a feed constant above
                    // Double.Epsilon and a non-empty unit.
                    if ((nErr == (long)AdsErrorCode.NoError) && (feedconstant > Double.Epsilon) && (!String.IsNullOrEmpty(ncunit)))
                    {
                        // A zero or negative acceleration time becomes 1 second.
                        if (accelTimeIns <= Double.Epsilon)
                            accelTimeIns = 1;
                        // The scan path always writes NC parameters for parameter set 0.
                        nErr = DrvLogic.TrySetNcParameters(drvChannel, 0, feedconstant, ncunit, accelTimeIns);
                        // Code 1287 from the NC step is reported as 523 here; LoadMotor maps the
                        // same code to 521.
                        if (nErr == 1287) nErr = 523;
                        // The save and notifications run after the NC step whatever code it
                        // returned, but not when the NC step was skipped.
                        DrvLogic.SaveDriveData(DrvRef);
                        DrvLogic.NotifyDataContentChanged(drvChannel);
                        DrvLogic.NotifyFieldbusConnectivityChanged(drvChannel);
                    }
                }
            }
            catch
            {
                nErr = 2;
            }

            return nErr;
        }

		public long LoadMotor(TwinCATLogic TcLogic, string motorOrderCode, double feedconstant, string ncunit, double accelTimeIns, int parameterSet)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree is DMInverterChannelType))
				{
					var drvChannel = (DMInverterChannelType)IDrvTree;
					// The lookup uses the channel, the parameter set and the order code; a failed
					// lookup or a null TcLogic gives 518.
					var motorLibrary = DrvLogic.TryLookupDMMotorType(drvChannel, parameterSet, motorOrderCode);
					if ((motorLibrary != null) && (TcLogic!=null))    
					{
						// On success with a feed constant and unit, the NC parameters for the same
						// parameter set are applied, defaulting acceleration to 1 second as in
						// ScanMotor.
						nErr = DrvLogic.SelectMotor(TcLogic, drvChannel, parameterSet, motorLibrary, null, null, true, true);
						if ((nErr == (long)AdsErrorCode.NoError) && (feedconstant > Double.Epsilon) && (!String.IsNullOrEmpty(ncunit)))
						{
							if (accelTimeIns <= Double.Epsilon)
								accelTimeIns = 1;
							nErr = DrvLogic.TrySetNcParameters(drvChannel, parameterSet, feedconstant, ncunit, accelTimeIns);
							if (nErr == 1287) nErr = 521;
							DrvLogic.SaveDriveData(DrvRef);
							// Unlike ScanMotor, only the fieldbus notification is sent, not the
							// data-content one.
							DrvLogic.NotifyFieldbusConnectivityChanged(drvChannel);
						}
					}
					else
						nErr = 518;
				}
			}
			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		/// <summary>
		/// Saving and the fieldbus notification happen only when the reset returns NoError; a null
		/// TcLogic returns 1.
		/// </summary>
		public long ResetMotor(TwinCATLogic? TcLogic, int parameterSet, bool shouldResetSlot)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null) && (IDrvTree is DMInverterChannelType))
				{
					var drvChannel = (DMInverterChannelType)IDrvTree;
					if (TcLogic != null)
					{
						nErr = DrvLogic.ResetMotor(TcLogic, drvChannel, parameterSet, true, shouldResetSlot);
						if (nErr == (long)AdsErrorCode.NoError)
						{
							DrvLogic.SaveDriveData(DrvRef);
							DrvLogic.NotifyFieldbusConnectivityChanged(drvChannel);
						}
					}
				}
			}

			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		public long LoadMotorFeedback(TwinCATLogic TcLogic, string feedbackOrderCode)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree is DMInverterChannelType))
				{
					var drvChannel = (DMInverterChannelType)IDrvTree;
					// Feedback is always loaded for commutation use on parameter set 0.
					var fbUse = FeedbackTypeFeedbackUse.Commutation;
					var feedbackLibrary = DrvLogic.TryLookupDMFeedbackType(feedbackOrderCode, fbUse);
					if ((feedbackLibrary != null) && (TcLogic != null))
					{
						nErr = DrvLogic.SelectFeedback(TcLogic, drvChannel, 0, fbUse, feedbackLibrary);
						if (nErr == (long)AdsErrorCode.NoError)
						{
							DrvLogic.SaveDriveData(DrvRef);
							DrvLogic.NotifyFieldbusConnectivityChanged(drvChannel);
						}
					}
					else
					{
						// 257 means the feedback lookup failed or TcLogic was null.
						nErr = 257;
					}
				}
			}
			catch
			{
				nErr = 2;
			}
			return nErr;
		}

		public long ResetMotorFeedback(TwinCATLogic? TcLogic, int parameterSet, bool shouldResetSlot)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null) && (IDrvTree is DMInverterChannelType))
				{
					var drvChannel = (DMInverterChannelType)IDrvTree;
					if (TcLogic != null)
					{
						// Resets commutation feedback for the given parameter set, saving only on
						// NoError.
						nErr = DrvLogic.ResetFeedbeck(TcLogic, drvChannel, parameterSet, FeedbackTypeFeedbackUse.Commutation, true, shouldResetSlot);
						if (nErr == (long)AdsErrorCode.NoError)
						{
							DrvLogic.SaveDriveData(DrvRef);
							DrvLogic.NotifyFieldbusConnectivityChanged(drvChannel);
						}
					}
				}
			}
			catch
			{
				nErr = 2;
			}

			return nErr;
		}

		/// <summary>
		/// Values are passed straight through with parameter set 0, without the Epsilon checks, the
		/// acceleration default or the 1287 remapping used by the motor paths.
		/// </summary>
		public long SetNcParameters(double feedconstant, string ncunit, double accelTimeIns)
		{
			long nErr = 1;
			try
			{
				if ((DrvLogic != null) && (IDrvTree != null) && (IDrvTree is DMInverterChannelType))
				{
					var drvChannel = (DMInverterChannelType)IDrvTree;
					nErr = DrvLogic.TrySetNcParameters(drvChannel, 0, feedconstant, ncunit, accelTimeIns);
					if (nErr == (long)AdsErrorCode.NoError)
					{
						DrvLogic.SaveDriveData(DrvRef);
						DrvLogic.NotifyDataContentChanged(drvChannel);
					}
				}
			}
			catch
			{
				nErr = 2;
			}

			return nErr;
		}

	
	}
}
