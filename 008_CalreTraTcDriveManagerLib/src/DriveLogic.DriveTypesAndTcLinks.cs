/*
 * Builds the project's drive reference tree from TwinCAT system manager tree items and keeps the
 * links between drives, NC axes, power supplies and regenerators up to date. GetDriveRef and the
 * recursive FillDriveRefItems create each node through NewTcDM, which resolves the product
 * revision to a database drive type (LookupDriveTypeFromProductRevision, then LookupDriveType and
 * IsSameDriveType) and then builds type-specific sub-objects. Resumed drive data, when requested,
 * overrides the fresh model, and UpdateTcLink then rebuilds its links. The shared currentSysman is
 * fetched again whenever it is null or not ready, NcCncMcConfig objects are cached per system
 * manager, and one TwinCATLogic is cached per root drive, with its ContentChanged events forwarded
 * as FieldbusConnectivityChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Helper;

using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
	{
		private DriveRefType GetDriveRef(string tcpath, int nSortId, TcSmTreeItem box, bool resumeDMDriveData)
		{
			DriveRefType driveRef = null;
			try
			{
				var treeItem = LookupTcSmTreeItemTreeItemKeyValuePair(box).Value;
				if(treeItem == null) {
					return driveRef;
				}

				var tcDM = NewTcDM(treeItem, tcpath);
				if(tcDM == null) {
					return driveRef;
				}

				// Resumed data is copied over the freshly built model, so its values replace the
				// defaults. DriveModuleType is then taken again from the model and the TcLink is
				// rebuilt so it points into the current project.
				TcDMDrive data = resumeDMDriveData ? ResumeTcDMDrive(box, tcDM.Variants) : null;
				if(data != null)
				{

					data.CopyTo(tcDM);

					if(tcDM.DataBaseModel != null)
						tcDM.DriveModuleType = (int)tcDM.DataBaseModel.Type.Value;
					
					//Update TcLink after resume Data

					UpdateTcLink(tcpath, tcDM, box, treeItem);
				}
                // SortId and Name are set after CopyTo, so they always come from this call and the
                // box, never from resumed data.
                tcDM.SortId = nSortId;
				driveRef = new DriveRefType();
				driveRef.Data = tcDM;
				driveRef.Id = nSortId;
				tcDM.Name = box.Name;
                // The revision is read from the tree item only when neither NewTcDM nor the
                // resumed data supplied one.
                if(string.IsNullOrEmpty(tcDM.ProductRevision))
                {
                    tcDM.ProductRevision = this.EnsureToGetProductRevision(treeItem);
                }
                // Every character that is invalid in a file name becomes '_', e.g. box "Drive 1/A"
                // gives "Drive 1_A" plus drvFileExt, placed directly under ProjectDirectory.
                string drvName = box.Name;
                foreach (var invalidDrvdName in System.IO.Path.GetInvalidFileNameChars())
                {
                    drvName = drvName.Replace(invalidDrvdName, '_');
                }
                driveRef.FileName = ProjectDirectory + "\\" + drvName + drvFileExt;
                
                // Axis modules are leaves; only other boxes have their children scanned for nested
                // drives.
                if(tcDM.IsAxisModule == false)
				{
					this.FillDriveRefItems(driveRef, tcpath, box, resumeDMDriveData);
				}
			}
			catch (Exception ex)
			{
				WriteReport(ex, tcpath, false);
			}
			return driveRef;
		}

		/// <summary>
		/// Finds the NC/CNC/MC axis linked to channel nChn of this EtherCAT item. Returns null when
		/// the item has no EtherCAT data, no ready system manager can be obtained, no axis is
		/// linked, or an exception is reported.
		/// </summary>
		private TcLinkTypeNcItem GetLinkedNcItemPathName(TreeItem treeItem, string tcprjPath, int nChn)
		{
			try
			{
				if(treeItem != null && treeItem.EtherCAT != null)
				{
					if(currentSysman == null || currentSysman.IsReady == false)
						currentSysman = GetTcSysManager(tcprjPath);

					if(currentSysman != null && currentSysman.IsReady)
					{
						// One NcCncMcConfig is built per system manager and kept in
						// dicSysManNcCnc, so repeated channel lookups reuse the same
						// configuration.
						NcCncMcConfig cfg = dicSysManNcCnc.ContainsKey(currentSysman) ? dicSysManNcCnc[currentSysman] : null;
						if(cfg == null)
						{
							cfg = new NcCncMcConfig(currentSysman,this.Reporter);
							dicSysManNcCnc.Add(currentSysman, cfg);
						}
							
                        LinkedNcCncMcItem ncItem = cfg.GetLinkedNcCncMcAxis(treeItem.PathName, nChn);

						if(ncItem != null)
                            return new TcLinkTypeNcItem { Value = ncItem.SmTreeItem?.PathName, AxisType = ncItem.NcCncMcAxisType, MCProject = ncItem.MCProject };
                    }
				}
			}
			catch (Exception ex)
            {
                WriteReport(ex, tcprjPath, false);
			}

			return null;
		}

		/// <summary>
		/// Supported children become child references numbered 0, 1, 2… in visiting order, counting
		/// only supported children. An unsupported child is searched recursively with the same
		/// parent, so its supported descendants are attached to parentDrvRef, numbered from 0 again
		/// inside that nested call.
		/// </summary>
		private void FillDriveRefItems(DriveRefType parentDrvRef, string tcpath, TcSmTreeItem box, bool resumeDMDriveData)
		{
			int nSortId = 0;

			foreach (TcSmTreeItem child in box.GetChilds())
			{
				if (IsDM2SupportedDriveType(child))
				{
					DriveRefType childDrvRef = null;

					var treeItem = LookupTcSmTreeItemTreeItemKeyValuePair(child).Value;
					// Unlike GetDriveRef, a child also needs EtherCAT data, otherwise it is
					// skipped without a report.
					if(treeItem == null || treeItem.EtherCAT == null)
						continue;

					TcDMDrive tcDM = NewTcDM(treeItem, tcpath);
					if(tcDM == null)
						continue;

					// Same resume rule as in GetDriveRef: the resumed data overrides the model,
					// then the module type and TcLink are refreshed.
					TcDMDrive data = resumeDMDriveData ? ResumeTcDMDrive(child, tcDM.Variants) : null;
					if(data != null)
					{
						data.CopyTo(tcDM);

						if(tcDM.DataBaseModel != null)
							tcDM.DriveModuleType = (int)tcDM.DataBaseModel.Type.Value;

						//Update TcLink after resume Data
						UpdateTcLink(tcpath, tcDM, child, treeItem);
					}

					tcDM.SortId = nSortId;
					childDrvRef = new DriveRefType();
					childDrvRef.Data = tcDM;
					childDrvRef.Id = nSortId;
					tcDM.Name = child.Name;
                    if (string.IsNullOrEmpty(tcDM.ProductRevision))
                    {
                        tcDM.ProductRevision = this.EnsureToGetProductRevision(treeItem);
                    }
                    string drvName = child.Name;
                    foreach (var invalidDrvdName in System.IO.Path.GetInvalidFileNameChars())
                    {
                        drvName = drvName.Replace(invalidDrvdName, '_');
                    }

					// A child's file sits in a folder named after its parent's file without
					// extension, e.g. parent "P\Box1"+ext and child "Axis/1" give
					// "P\Box1\Axis_1"+ext.
					string parentPathName = System.IO.Path.GetFileNameWithoutExtension(parentDrvRef.FileName);
					foreach (var invalidDrvdName in System.IO.Path.GetInvalidPathChars())
                    {
						parentPathName = parentPathName.Replace(invalidDrvdName, '_');
                    }

					string currentPath = System.IO.Path.GetDirectoryName(parentDrvRef.FileName)
										+ "\\" + parentPathName + "\\"
										+ drvName + drvFileExt;


                    childDrvRef.FileName = currentPath;  

					if(tcDM.IsAxisModule == false)
					{
						FillDriveRefItems(childDrvRef, tcpath, child, resumeDMDriveData);
					}

					// The child is added only after its own subtree has been filled.
					parentDrvRef.AddItem(childDrvRef);
					
					nSortId++;
				}
				else
				{
					// Non-drive nodes are transparent: their drive descendants are attached
					// directly to the current parent.
					FillDriveRefItems(parentDrvRef, tcpath, child, resumeDMDriveData);
				}
			}
		}

        /// <summary>
        /// Does nothing when any argument is null or the path is empty. Otherwise it replaces the
        /// drive's TcLink with a path relative to ProjectDirectory, and it expects
        /// treeItem.EtherCAT.Slave to be present.
        /// </summary>
        private void UpdateTcLink(string tcFullPath, TcDMDrive tcDMdrv, TcSmTreeItem tcSmTreeItem, TreeItem treeItem)
        {
            if(string.IsNullOrEmpty(tcFullPath) || tcSmTreeItem == null || treeItem == null || tcDMdrv == null)
                return;

            tcDMdrv.TcLink = new TcLinkType()
            {
                TcPrjPath = DMUtil.GetRelativePath(tcFullPath, ProjectDirectory),
                IoItemPathName = tcSmTreeItem.PathName,
                ItemId = treeItem.ItemId,
                ObjectId = treeItem.ObjectId,
                Info = treeItem.EtherCAT.Slave.Info,
                SelectedPreviousPort = treeItem.EtherCAT.Slave.SelectedPreviousPort
            };

			// Each inverter channel gets a new link that shares the drive's relative project path
			// and resolves its NC axis by the channel's ChnId.
			if (tcDMdrv.IsAxisModule)
			{
				foreach (var inverterChn in tcDMdrv.Inverter.Channels)
				{
					inverterChn.TcLink = new TcLinkType()
					{
                        TcPrjPath = tcDMdrv.TcLink.TcPrjPath,
						IoItemPathName = tcSmTreeItem.PathName,
						NcItemPathName = GetLinkedNcItemPathName(treeItem, tcFullPath, inverterChn.ChnId)
					};
				}
			}

		}

        #region PowerSupply & Regen

        /// <summary>
        /// Rebuilds DCLinks from scratch: power supplies first, then regenerators. On the way, each
        /// stored ConnectedPath is resolved to a live drive reference, or dropped when no
        /// regenerator matches.
        /// </summary>
        public void UpdateDCLinks()
		{
			// When DMProj or DriveRefs is null, the lifted comparison is false and DCLinks is left
			// untouched.
			if (this.DMProj?.DriveRefs?.Count > 0)
			{
                this.DMProj.DCLinks.Clear();
                // Both queries are deferred and are evaluated again at each Count and foreach,
                // against the current DriveRefs.
                var psRefs = from drvRef in this.DMProj.DriveRefs where drvRef.Data != null && drvRef.Data.IsPowerSupply && drvRef.Data.Infeed != null  select drvRef;
                var regenRefs = from drvRef in this.DMProj.DriveRefs where drvRef.Data != null && drvRef.Data.IsRegenerator && drvRef.Data.Regenerator != null select drvRef;

                if (psRefs != null && psRefs.Count() > 0)
				{
					var axisRefs = this.BuildEtherCATCrossCommunicationTree(false);
					foreach (DriveRefType psDrvRef in psRefs)
						{
							// A power supply found in the cross-communication tree (matched by
							// FileName) is added as that tree entry; otherwise the bare
							// DriveRefType is added, so DCLinks holds both kinds.
							var drvRef = axisRefs?.FirstOrDefault(c => c.DrvRef.FileName == psDrvRef.FileName);
						if(drvRef != null)
						{
							this.DMProj.DCLinks.Add(drvRef);
						}
						else
						{
							this.DMProj.DCLinks.Add(psDrvRef);
						}

						// ConnectedPath is compared with each regenerator's file path made
						// relative to ProjectDirectory. A path that matches no regenerator clears
						// ConnectedRegen, so stale links do not survive the rebuild.
						if (string.IsNullOrEmpty(psDrvRef.Data.Infeed.ConnectedRegen?.ConnectedPath) == false)
                        {
							var regenRef = regenRefs?.FirstOrDefault(r => DMUtil.GetRelativePath(r.FileName, ProjectDirectory) == psDrvRef.Data.Infeed.ConnectedRegen?.ConnectedPath);
							if(regenRef == null)
							{
								psDrvRef.Data.Infeed.ConnectedRegen = null;
							}
							else
							{
								psDrvRef.Data.Infeed.ConnectedRegen.RegenDriveRef = regenRef;
							}
                        }
					}
				}

                if(regenRefs != null && regenRefs.Count() > 0)
                {
                    // Every regenerator is added after all power supplies. Its own connection is
                    // searched among the other regenerators only, excluding itself by FileName.
                    foreach (var regenDrvRef in regenRefs)
                    {
                        this.DMProj.DCLinks.Add(regenDrvRef);

                        if(string.IsNullOrEmpty(regenDrvRef.Data.Regenerator?.ConnectedRegen?.ConnectedPath) == false)
                        {
                            var regenRef = regenRefs?.FirstOrDefault(r => r.FileName != regenDrvRef.FileName && DMUtil.GetRelativePath(r.FileName, ProjectDirectory) == regenDrvRef.Data.Regenerator.ConnectedRegen.ConnectedPath);
                            if(regenRef == null)
                            {
                                regenDrvRef.Data.Regenerator.ConnectedRegen = null;
                            }
                            else
                            {
                                regenDrvRef.Data.Regenerator.ConnectedRegen.RegenDriveRef = regenRef;
                            }
                        }

                    }
                }


            }
		}
        #endregion

        public bool EnableChangeTypeUI { get; set; }

		/// <summary>
		/// Returns null for an empty revision. Otherwise it first looks up the first two
		/// dash-separated parts, e.g. "AB1234-0010-0020" gives "AB1234-0010". Only when that fails
		/// does it try family-specific keys chosen by the pattern constants, and it reports an
		/// unresolved revision as information.
		/// </summary>
		private DriveType LookupDriveTypeFromProductRevision(string strProdRev)
		{
            if (string.IsNullOrEmpty(strProdRev))
                return null;

            string drvModule = strProdRev;
            string[] arrProd = null;
            if (strProdRev.Contains('-'))
            {
                arrProd = strProdRev.Split(new Char[] { '-' });
                if (arrProd == null && arrProd.Length < 2)
                    return null;
                drvModule = $"{arrProd[0]}-{arrProd[1]}";
            }
            else
            {
                // Without a dash the whole revision is both the first part and the lookup key.
                arrProd = new string[] { drvModule };
            }
            
            var drvType = LookupDriveType(drvModule);
            if(arrProd != null && drvType == null)
            {
                // handling ELJP7212_Number_Letter-0010_Number = ELJP7212_Number-0010
                // handling ELJP7212_Number_Letter-0011_Number = ELJP7214
                // handling ELJP7212_Number_Letter-Number = ELJP7212-0010
                if (Regex.IsMatch(strProdRev, ELJP72xx))
                {
                    // Traced for a matching revision: if character 7 is '9', the key is the first
                    // ten characters plus "4"; else if character 9 is '1', it is the first six
                    // characters plus "-0010"; otherwise it is the text before the first dash. A
                    // revision shorter than these indexes throws, and NewTcDM reports it.
                    drvModule = arrProd[0];
                    if (strProdRev.Substring(7, 1) == "9")        // start with 9.Number
                    {
                        drvModule = strProdRev.Substring(0, 10) + "4";
                    }
                    else if (strProdRev.Substring(9, 1) == "1")
                    {
                        drvModule = strProdRev.Substring(0, 6) + "-0010";
                    }
                }
                else if (Regex.IsMatch(strProdRev, ELJP74xx))
                {
                    drvModule = arrProd[0];
                    // The part before the dash is tried first; if that is unknown, a fixed default
                    // order code is used.
                    drvType = LookupDriveType(drvModule);
                    if (drvType == null)
                        drvModule = "EL7211";
                }
                else if (Regex.IsMatch(strProdRev, ELJP70xx))
                {
                    drvModule = arrProd[0];
                    drvType = LookupDriveType(drvModule);
                    if (drvType == null)
                        drvModule = Regex.IsMatch(strProdRev, "^E[LJ]7037") ? "EL7201" : "EL7211";
                }
                else if (Regex.IsMatch(strProdRev, AMI8xxx))
                {
                    drvModule = arrProd[0];
                    drvType = LookupDriveType(drvModule);
                    if (drvType == null)
                        drvModule = "EL7221";
                }
                else if (Regex.IsMatch(strProdRev, ELM72xx))
                {
                    drvModule = arrProd[0];
                }
                else if(Regex.IsMatch(strProdRev, AX8820))
                {
                    drvModule = arrProd[0];
                }
                else if (!Regex.IsMatch(strProdRev, MD8xxx) && !Regex.IsMatch(strProdRev, MD6xxx))
                {
                    if(Regex.IsMatch(strProdRev, ASI8xxx))
                    {
                        drvModule = arrProd[0];
                        drvType = LookupDriveType(drvModule);
                    }
                    else if (Regex.IsMatch(strProdRev, EL7062))
                    {
                        drvModule = arrProd[0];
                    }
                    else if(Regex.IsMatch(strProdRev, MO72xx))
                    {
                        drvModule = arrProd[0];
                    }
                }

                // Branches that did not look up their key themselves, or whose lookup failed, look
                // it up once more here.
                if (drvType == null)
                    drvType = LookupDriveType(drvModule);
            }
			

            if (drvType == null)
            {
                // drvModule is the last key tried, so the report shows which key failed.
                WriteReport($"{strProdRev} can not be found in database.", ReportType.Information, drvModule, false);
            }
            return drvType;
		}

		/// <summary>
		/// Scans every data sheet in order and returns the first match. Because IsSameDriveType
		/// accepts substring and wildcard matches, list order decides among overlapping entries.
		/// </summary>
		private DriveType LookupDriveType(string driveType)
		{
			foreach (DrivesDataSheet current in DrivePool.Instance.DataSheetList)
			{
				foreach (DriveType current2 in current.Drives)
				{
					if (this.IsSameDriveType(driveType, current2))
					{
						return current2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Checks three rules in order: the key appears inside OrderCode; AMP8 keys compare against
		/// AMP8 codes only; any other key needs a matching six-character prefix, ignoring case,
		/// plus a per-character match where 'x' or 'X' in OrderCode accepts anything. Example: key
		/// "AB1234-0010" and code "AB1234-00xx" fail the substring test, but the prefix and
		/// wildcards match, so the result is true. Keys shorter than six characters (seven for
		/// AMP8) throw.
		/// </summary>
		private bool IsSameDriveType(string driveType, DriveType drv)
        {
            if (drv.OrderCode.Contains(driveType))
            {
                return true;
            }
            if(Regex.IsMatch(driveType, @"^AMP8") && Regex.IsMatch(drv.OrderCode, @"^AMP8"))
            {
                if(driveType.Substring(0,7) == drv.OrderCode.Substring(0,7))
                {
                    return true;
                }
                else if(Regex.IsMatch(driveType, AMP8xxx) && Regex.IsMatch(driveType, @"^AMP8[^68]\d\d") && Regex.IsMatch(drv.OrderCode, @"^AMP8\w\d\w"))
                {
                    return true;
                }
                return false;
            }
			if (drv.OrderCode.Length >= driveType.Length)
			{
				if (drv.OrderCode.StartsWith(driveType.Substring(0, 6), true, System.Globalization.CultureInfo.InvariantCulture))
				{
					for (int i = 0; i < driveType.Length; i++)
					{
						// This per-character comparison is case-sensitive, unlike the prefix check
						// above.
						if (drv.OrderCode[i] != 'x' && drv.OrderCode[i] != 'X' && drv.OrderCode[i] != driveType[i])
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns the Names of the first item variant containing, case-insensitively, one of the
		/// current project variants, checking current variants in their own order. Returns null
		/// when the item has no variants, PvUseParameter is off, no current variant is available,
		/// or nothing matches.
		/// </summary>
		private string[] GetTcDMDriveVariant(TreeItem treeItem)
		{
			if (treeItem != null)
			{
				int? numVariants = treeItem.ProjectVariant?.Variants?.Length;
				if ((numVariants ?? 0) > 0 && treeItem.ProjectVariant.PvUseParameter)
				{
					var curPrjVariants = currentSysman?.GetCurrentProjectVariant();
					if (curPrjVariants != null && curPrjVariants.Length > 0)
					{
						foreach (string curPrjVar in curPrjVariants)
						{
							foreach (var prjVar in treeItem.ProjectVariant.Variants)
							{
								if (prjVar.Names?.FirstOrDefault(n => String.Compare(n, curPrjVar, true) == 0) != null)
									return prjVar.Names;
							}
						}
					}
				}
            }

			return null;
		}

		/// <summary>
		/// Returns null for a null item, an unknown revision, an order code without a module model,
		/// or any exception, which is reported with the revision. Sub-objects such as the infeed,
		/// regenerator, brake resistor, coupler and inverter are built only for parameterizable
		/// items.
		/// </summary>
		public TcDMDrive NewTcDM(TreeItem treeItem, string tcfullpath)
		{
			string productRevision = string.Empty;
			try
			{
					
				if(treeItem == null)
					return null;

				// The system manager is refreshed first, because the variant and NC axis lookups
				// below read currentSysman.
				if(currentSysman == null || currentSysman.IsReady == false)
					currentSysman = GetTcSysManager(tcfullpath);

				productRevision = EnsureToGetProductRevision(treeItem);

				var drivType = LookupDriveTypeFromProductRevision(productRevision);
				if(drivType != null)
				{
					DriveModuleModel drvModule = DrivePoolExtra.Instance.LookupFromOrderCode(drivType.OrderCode);
					if(drvModule != null)
					{
						TcDMDrive tcDM = new TcDMDrive();
						tcDM.Variants = GetTcDMDriveVariant(treeItem);
						tcDM.ProductRevision = productRevision;
						tcDM.DataBaseType = drivType;
						tcDM.OrderCode = drivType.OrderCode;
						tcDM.DataBaseModel = drvModule;
						tcDM.DriveModuleType = (int)drvModule.Type.Value;
						tcDM.ImageData = treeItem.TreeImageData16x14;	
						tcDM.Disabled = treeItem.Disabled;
						// An item counts as parameterizable exactly when its EtherCAT slave has a
						// mailbox.
						tcDM.IsParameterizable = treeItem.EtherCAT?.Slave?.Mailbox != null;
						// treeItem.EtherCAT.Slave is read without null checks here; when it is
						// missing, the exception is caught below and null is returned.
						tcDM.TcLink = new TcLinkType()
						{
							TcPrjPath = DMUtil.GetRelativePath(tcfullpath, this.ProjectDirectory),
							IoItemPathName = treeItem.PathName,
							ItemId = treeItem.ItemId,
							ObjectId = treeItem.ObjectId,
                            Info = treeItem.EtherCAT.Slave.Info,
                            SelectedPreviousPort = treeItem.EtherCAT.Slave.SelectedPreviousPort
						};

						if(tcDM.IsParameterizable)
						{

                            EcProtocolType protocalType = TwinCATLogic.TryGetProtocolType(treeItem, this.Reporter);
                            XElement xmlBlockConfig = null;
                            // canInit needs item XML that the converter accepts. The ref call
                            // fills xmlBlockConfig, which is reused for the chopper and for every
                            // channel.
                            bool canInit = (treeItem.Xml != null) ? DMConfig1To2Converter.CanInitDM2BlockConfigWitDM1(treeItem.Xml.ToString(), ref xmlBlockConfig) : false;
                            
                            tcDM.WatchLog = this.NewWatchLog(tcDM, protocalType);

							if (tcDM.IsPowerSupply)
							{
								tcDM.Infeed = new InfeedType(tcDM);
							}
							if(tcDM.IsRegenerator)
							{
								tcDM.Regenerator = new RegenType(tcDM);
							}
							if(tcDM.IsBrakingModule)
                            {
                                tcDM.InternalBrakeResistor = new BrakeResistorType();
                            }
							// Chopper data is initialised only from converted block configuration;
							// otherwise the chopper keeps the defaults.
							if (tcDM.IsChopper)
							{
                                if (canInit)
                                {
                                    DMConfig1To2Converter.TryInitDM2InfeedWitDM1(0, tcDM, xmlBlockConfig, protocalType);
                                }
                            }

							if (tcDM.IsCouplingModule)
							{
								// A coupler is created only when the module model carries coupling
								// data; its channel count comes from that data.
								if(drvModule.CouplingModule != null)
								{
									tcDM.Coupler = new CouplingType(tcDM);
									tcDM.Coupler.NrOfChannels = (int)drvModule.CouplingModule.NrOfChannels;
								}

							}
							if (tcDM.IsAxisModule)
							{
                                // The channel count comes from the module model. Channel i gets
                                // ChnId i, and its NC link is resolved for that index.
                                int nInvNo = (int)drvModule.AxisModule.NrOfChannels;
                                tcDM.Inverter = new DMInverterType(tcDM);
                                for (int i = 0; i < nInvNo; i++)
								{
									DMInverterChannelType tcInverter = new DMInverterChannelType(tcDM.Inverter);
									tcInverter.ChnId = i;
									tcInverter.TcLink = new TcLinkType()
									{
										TcPrjPath = tcDM.TcLink?.TcPrjPath,
										IoItemPathName = treeItem.PathName,
										NcItemPathName = GetLinkedNcItemPathName(treeItem, tcfullpath, i)
									};

                                    EnsureInitBlocks(tcInverter, tcDM);

                                    if (string.IsNullOrEmpty(tcDM.ProductRevision) == false)
                                    {
                                        // The channel's linked NC axis item is looked up, if it
                                        // can be, and passed to the converter. The channel then
                                        // gets a fixed I/O set: hardware enable, positive and
                                        // negative limit switches, one probe unit and a diagnostic
                                        // output.
                                        if (Regex.IsMatch(tcDM.ProductRevision, AX5xxx))
                                        {
                                            if (canInit)
                                            {
                                                TreeItem refTcTreeItem = null;
                                                // Lookup failures are swallowed so that
                                                // initialisation still runs with a null reference
                                                // item.
                                                try
                                                {
                                                    var link = tcInverter.TcLink?.NcItemPathName;
                                                    if(string.IsNullOrEmpty(link?.Value) == false)
                                                    {
                                                        if (currentSysman == null || currentSysman.IsReady == false)
                                                            currentSysman = GetTcSysManager(tcfullpath);
                                                        if(currentSysman != null && currentSysman.IsReady)
                                                        {
                                                            var tcItem = currentSysman.LookupTreeItem(link.Value);
                                                            refTcTreeItem = tcItem?.GetTreeItem();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                }

                                                DMConfig1To2Converter.TryInitDM2BlockConfigWitDM1(this, tcInverter, 0, xmlBlockConfig, protocalType, refTcTreeItem);
                                            }

                                            tcInverter.HardwareEnable = NewHardwareEnableType(tcDM);
                                            tcInverter.PositionLimitSwitch = new List<PositionLimitSwitchType>() { NewLimitSwitchType(tcDM, PositionLimitSwitchTypeDirection.Positive), NewLimitSwitchType(tcDM, PositionLimitSwitchTypeDirection.Negative) };
                                            tcInverter.ProbeUnit = new List<ProbeUnitType>() { NewProbeUnit(tcDM, 0) };
                                            tcInverter.DiagnosticOutput = new DiagnosticOutputType();
                                        }
                                        else
                                        {
                                            if (Regex.IsMatch(tcDM.ProductRevision, AX8xxx))
                                            {
                                                // AX8xxx channels get two probe units and no
                                                // diagnostic output.
                                                tcInverter.HardwareEnable = NewHardwareEnableType(tcDM);
                                                tcInverter.PositionLimitSwitch = new List<PositionLimitSwitchType>() { NewLimitSwitchType(tcDM, PositionLimitSwitchTypeDirection.Positive), NewLimitSwitchType(tcDM, PositionLimitSwitchTypeDirection.Negative) };
                                                tcInverter.ProbeUnit = new List<ProbeUnitType>() { NewProbeUnit(tcDM, 0), NewProbeUnit(tcDM, 1) };
                                            }
                                            // These families use the same optional converter
                                            // initialisation with the NC reference item, then get
                                            // two probe units.
                                            if (Regex.IsMatch(tcDM.ProductRevision, ELJP72xx) || Regex.IsMatch(tcDM.ProductRevision, ELJP74xx) || Regex.IsMatch(tcDM.ProductRevision, AMI8xxx))
                                            {
                                                if (canInit)
                                                {
                                                    TreeItem refTcTreeItem = null;
                                                    try
                                                    {
                                                        var link = tcInverter.TcLink?.NcItemPathName;
                                                        if (string.IsNullOrEmpty(link?.Value) == false)
                                                        {
                                                            if (currentSysman == null || currentSysman.IsReady == false)
                                                                currentSysman = GetTcSysManager(tcfullpath);
                                                            if (currentSysman != null && currentSysman.IsReady)
                                                            {
                                                                var tcItem = currentSysman.LookupTreeItem(link.Value);
                                                                refTcTreeItem = tcItem?.GetTreeItem();
                                                            }
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    DMConfig1To2Converter.TryInitDM2BlockConfigWitDM1(this, tcInverter, 0, xmlBlockConfig, protocalType, refTcTreeItem);
                                                }

                                                tcInverter.ProbeUnit = new List<ProbeUnitType>() { NewProbeUnit(tcDM, 0), NewProbeUnit(tcDM, 1) };
                                            }
                                        }
                                    }
                                    // The channel watch log is created last and from the channel
                                    // itself, so the generic fallback in NewWatchLog can carry its
                                    // ChnId.
                                    tcInverter.WatchLog = this.NewWatchLog(tcInverter, protocalType);
									tcDM.Inverter.Channels.Add(tcInverter);
								}

							}

						}

                        return tcDM;
					}
				}

			}
			catch (Exception ex)
			{
				string strExcept = string.Format("NewTcDM for {0}: {1}", productRevision, ex.ToString());
				this.WriteReport(strExcept, ReportType.Error, tcfullpath, false);
			}
			return null;
		}

		/// <summary>
		/// Chooses the watch log by the root drive's product revision, even for a channel, and the
		/// first matching pattern wins. Supported revisions that match no family get a generic log;
		/// unsupported ones return null.
		/// </summary>
		public TcDMDriveWatchLog NewWatchLog(IDriveTree drvTree, EcProtocolType protocalType)
		{
            TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);
            if (IsDM2SupportedDriveTypePerProductRevision(rootDrv.ProductRevision))
            {
				if(Regex.IsMatch(rootDrv.ProductRevision, AX8xxx) || Regex.IsMatch(rootDrv.ProductRevision, AMP8xxx) || Regex.IsMatch(rootDrv.ProductRevision, MD8xxx) || Regex.IsMatch(rootDrv.ProductRevision, MD6xxx)
					|| Regex.IsMatch(rootDrv.ProductRevision, AX8820))
                {
					return AX8000TcHelper.NewWatchLog(drvTree, protocalType);
				}
				else if(Regex.IsMatch(rootDrv.ProductRevision, AX5xxx))
				{
					return AX5000TcHelper.NewWatchlog(drvTree);
				}
				else if (Regex.IsMatch(rootDrv.ProductRevision, ELJP72xx))
				{
                    return EL72xxTcHelper.NewWatchLog(drvTree, protocalType);
				}
				else if (Regex.IsMatch(rootDrv.ProductRevision, ELJP74xx))
                {
                    return EL74xxTcHelper.NewWatchLog(drvTree, protocalType);
				}
				else if (Regex.IsMatch(rootDrv.ProductRevision, AMI8xxx))
				{
                    return AMI8000TcHelper.NewWatchLog(drvTree, protocalType);
				}
				else if(Regex.IsMatch(rootDrv.ProductRevision, ELM72xx))
				{
                    return ELM72xxTcHelper.NewWatchLog(drvTree, protocalType);
				}
				else if(Regex.IsMatch(rootDrv.ProductRevision, ELJP70xx))
				{
                    return EL70xxTcHelper.NewWatchLog(drvTree, protocalType);
				}

				// A channel with ChnId 1 yields TcDMDriveWatchLog(1); a drive or inverter device
				// yields one with a null channel id.
				int? chnId = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).ChnId : new int?();
				return new TcDMDriveWatchLog(chnId);
			}
			return null;
		}

		#region Actions
		public void ChangeDriveType(string driveType)
		{

		}
		#endregion


		/// <summary>
		/// Resolves the absolute project path from the drive's link, from the root drive's link for
		/// an inverter device, or from the channel's own link. For other node types or missing
		/// links the path stays null, and currentSysman is still replaced with the result for that
		/// path.
		/// </summary>
		private void InitSysMan(IDriveTree drvTree)
		{
            string tcPath = null;
            if(drvTree is TcDMDrive)
            {
                var drv = (TcDMDrive)drvTree;
                if(drv.TcLink != null)
                    tcPath = DMUtil.GetAbsolutePath(drv.TcLink.TcPrjPath, ProjectDirectory);
            }
            else if(drvTree is DMInverterTypeDevice)
            {
                var rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);
                if (rootDrv.TcLink != null)
                    tcPath = DMUtil.GetAbsolutePath(rootDrv.TcLink.TcPrjPath, ProjectDirectory);
            }
            else if(drvTree is DMInverterChannelType)
            {
                var drv = (DMInverterChannelType)drvTree;
                if (drv.TcLink != null)
                    tcPath = DMUtil.GetAbsolutePath(drv.TcLink.TcPrjPath, ProjectDirectory);
            }

            currentSysman = GetTcSysManager(tcPath);
        }

		/// <summary>
		/// One TwinCATLogic is cached per root drive, so all channels of a drive share it. The
		/// system manager is set again from the root before a new instance is created with it and
		/// subscribed to ContentChanged. Each call resets the instance to the requested node.
		/// </summary>
		public TwinCATLogic GetTwinCATLogic(IDriveTree drvTree)
		{
			TwinCATLogic tcLogic = null;

			TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);

			DM2PerfermanceTracer tracer = new DM2PerfermanceTracer("TcDriveManagerLib.DriveLogic.GetTwinCATLogic @" + rootDrv.Name);

			InitSysMan(rootDrv);

			if (dicDMDriveTcLogic.TryGetValue(rootDrv, out tcLogic) == false)
			{
				tcLogic = new TwinCATLogic(this.currentSysman, this.Reporter);
				dicDMDriveTcLogic.Add(rootDrv, tcLogic);
				tcLogic.ContentChanged += tcLogic_ContentChanged;
			}

			tcLogic.InitReset(drvTree, false);
			return tcLogic;
		}

		/// <summary>
		/// Unsubscribes before disposing, so a disposed instance no longer reaches
		/// tcLogic_ContentChanged. The next GetTwinCATLogic call then builds a fresh one. Does
		/// nothing when no instance is cached.
		/// </summary>
		public void ResetTwinCATLogic(IDriveTree drvTree)
		{
			TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);
			TwinCATLogic tcLogic = null;
			if(dicDMDriveTcLogic.TryGetValue(rootDrv, out tcLogic))
			{
				tcLogic.ContentChanged -= tcLogic_ContentChanged;
				dicDMDriveTcLogic.Remove(rootDrv);
				tcLogic.Dispose();
				tcLogic = null;
			}
		}

		/// <summary>
		/// Maps the sending TwinCATLogic back to the root drive or drives it is cached under, by
		/// reference, and raises FieldbusConnectivityChanged with each such drive as sender.
		/// </summary>
		private void tcLogic_ContentChanged(object sender, EventArgs e)
		{
			if(this.FieldbusConnectivityChanged != null && sender is TwinCATLogic)
			{
				foreach (TcDMDrive drv in dicDMDriveTcLogic.Keys)
				{
					if (dicDMDriveTcLogic[drv] == sender)
					{
						this.FieldbusConnectivityChanged(drv, EventArgs.Empty);
					}
				}
			}
		}

		public event EventHandler FieldbusConnectivityChanged;
		/// <summary>
		/// Raises FieldbusConnectivityChanged with the given node itself as sender, without mapping
		/// it to a root drive.
		/// </summary>
		public void NotifyFieldbusConnectivityChanged(IDriveTree idrvtree)
		{
			if (this.FieldbusConnectivityChanged != null)
			{
				this.FieldbusConnectivityChanged(idrvtree, EventArgs.Empty);
			}
		}
	}
}
