using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Helper.Exchange;
using Privalix.TcMbxGateway;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
	public partial class DriveLogic : DMReportable, IDisposable
	{
		/// <summary>
		/// Checks the TreeItem variant-settings for similar variants, because a moved, renamed or deleted 
		/// TreeItem variant is not reported via XML-Comamnd reveice event.
		/// </summary>
		/// <param name="treeItem">current TreeItem</param>
		/// <param name="variant">Array of stored variant names</param>
		/// <returns>List of similar variants</returns>
		private List<TreeItemVariantType> GetSimilarVariants(TreeItem treeItem, string[] variant)
		{
			var similarVariants = new List<TreeItemVariantType>();
			// Only the variant whose names match the given list is compared against; if it has no
			// mailbox init commands, no similar variants are returned.
			var previousVariant = treeItem?.ProjectVariant?.Variants?.FirstOrDefault(v => v.Names.IsSameStringList(variant));
			if (previousVariant?.Parameters?.InitCmds?.MBoxUserCmdDatas != null)
			{
				foreach (var varinfo in treeItem.ProjectVariant.Variants)
				{
					if (varinfo != previousVariant)
					{
						if(varinfo.Parameters?.InitCmds?.MBoxUserCmdDatas != null)
						{
							int previousCount = previousVariant?.Parameters?.InitCmds?.MBoxUserCmdDatas?.Count() ?? 0;
							int infoCount = varinfo.Parameters?.InitCmds?.MBoxUserCmdDatas?.Count()??0;
							// Two variants are similar when they have the same number of mailbox
							// init commands and every command of the other variant has a
							// byte-equal match in the previous one. Duplicates are not counted, so
							// {A,A} and {A,B} match when B equals A.
							if (previousCount == infoCount)
							{
								bool isFound = true;
								foreach (var data in varinfo.Parameters?.InitCmds?.MBoxUserCmdDatas)
								{
									if (previousVariant.Parameters.InitCmds.MBoxUserCmdDatas
										.FirstOrDefault(p => p.MBoxUserCmdData.SequenceEqual(data.MBoxUserCmdData)) == null)
									{
										isFound = false;
										break;
									}
								}
								if (isFound)
								{
									similarVariants.Add(varinfo);
								}
							}
						}
					}
				}
			}
			return similarVariants;
		}

		/// <summary>
		/// Find the TcDMDrive with the same variant description or one variant with similar settings as the given strVariant from TreeItem
		/// </summary>
		/// <param name="tcSmTree"></param>
		/// <param name="variant">Actual variant names.</param>
		/// <returns>TcDMDrive object cloned from the xml</returns>
		private TcDMDrive ResumeTcDMDrive(TcSmTreeItem tcSmTree, string[] variant)
		{
			try
			{
				if (tcSmTree != null)
				{
					// The tree item's own XML is the storage: saved drives live as children of the
					// tree container element, one per variant set.
					XDocument xDoc = XDocument.Parse(tcSmTree.ProduceXml());
					if (xDoc.Root.Element(Const.XmlElementTreeContainerTag) == null)
					{ // no TwinCAt stored data -> TcLink not exist 
						return null;
					}
					var xEleTcDMDrives = xDoc.Root.Element(Const.XmlElementTreeContainerTag)
						.Elements(Const.XmlTreeItemDMDriveTag);
					if (xEleTcDMDrives != null && xEleTcDMDrives.Count() > 0)
					{
						XElement xEleTcDMDrive = null;

						if (variant != null)
						{
							// try tp find the tcdmdrive with variant description
							xEleTcDMDrive = xEleTcDMDrives.FirstOrDefault(x => x.Elements(Const.XmlVariantTag)?.Select(v => v.Value).IsSameStringList(variant) == true);

							// no variant found, then uses it without a variant description
							// in case of legacy loading, e.g. an xml saved by TcDM2 V3.2
							if (xEleTcDMDrive == null)
							{
								xEleTcDMDrive = xEleTcDMDrives.FirstOrDefault(x => x.Elements(Const.XmlVariantTag)?.Count() == 0);
								if (xEleTcDMDrive == null)
								{
									// found variants stored previously in xml -> drive devices ond or over the bus coupler can not be copied in the same variant
									// try to find a variant with identical settings
									// otherwise when settings for aktive variant channels are changed -> there should be a new check
									// when new device saved, changes for affected stations should be checked

									var treeItem = tcSmTree.GetTreeItem();
									// The similar-variant fallback is only tried when the project
									// uses variant parameters and has at least one variant.
									if ((treeItem.ProjectVariant?.Variants?.Count() ?? 0) > 0 && treeItem.ProjectVariant.PvUseParameter)
									{
										var similarVariants = GetSimilarVariants(treeItem, variant);
										if (similarVariants?.Count > 0)
										{
											foreach (var similarVariant in similarVariants)
											{
												// try to get a new TcDMDrive with a similar variant
												xEleTcDMDrive = xEleTcDMDrives?.FirstOrDefault(x => x.Elements(Const.XmlVariantTag)?.Select(v => v.Value).IsSameStringList(similarVariant.Names) == true);
												if (xEleTcDMDrive != null)
												{
													break;
												}
											}
										}
									}
								}
							}
						}
						if (xEleTcDMDrive != null)
						{
							// A drive counts as parameterizable only if the tree item XML has an
							// EtherCAT slave with a mailbox element; otherwise only the base data
							// is read and copied into a full TcDMDrive.
							bool isParameterizable = xDoc.Root.Element(Const.XmlEtherCATTag)?.Element(Const.XmlSlaveTag)?.Element(Const.XmlMailboxTag) != null;
							TcDMDrive tcDMDrive = new TcDMDrive();
							tcDMDrive.IsParameterizable = isParameterizable;
							if (isParameterizable)
							{
								tcDMDrive.ReadXml(xEleTcDMDrive);
							}
							else
							{
								TcDMDriveBase tcDMDriveBase = new TcDMDriveBase();
								tcDMDriveBase.ReadXml(xEleTcDMDrive);
								tcDMDriveBase.IsParameterizable = isParameterizable;
								tcDMDriveBase.CopyTo(tcDMDrive);
							}
							// The result is tagged with the requested variant even when it was
							// loaded from a similar variant or from an entry without variant tags,
							// so a later save stores it under the current variant.
							tcDMDrive.Variants = variant;

							// if EtherCAT drive, compare the PreviousPort Info of EtherCAT.Slave -> may be background stored drive settings are not valid anymore
							if (tcDMDrive.TcLink != null)
							{
								// Link info missing from stored data is filled from the live
								// EtherCAT slave; failures here are ignored so the drive is still
								// returned.
								if (tcDMDrive.TcLink.Info == null || tcDMDrive.TcLink.SelectedPreviousPort == null)
								{
									try
									{
										var treeItem = tcSmTree.GetTreeItem();
										if (treeItem.EtherCAT.Slave != null)
										{
											tcDMDrive.TcLink.Info = treeItem.EtherCAT.Slave.Info.Clone();
											tcDMDrive.TcLink.SelectedPreviousPort = treeItem.EtherCAT.Slave.SelectedPreviousPort;
										}
									}
									catch { }
								}
							}

							return tcDMDrive;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are swallowed here and the caller only sees null, the same as when no
				// stored drive exists.
				ex.Source = this.GetType().Name;
			}
			return null;
		}

		/// <summary> 
		/// Restore an TcDMDriveBase or TcDMDrive for the given TcDMDriveBase in TwinCAT
		/// 
		/// The TwinCAT path of the drive is used to search for the existing TcDMDrive/TcDMDriveBase data.
		/// </summary>
		/// <param name="dmdrv">TcDMDrive instance.</param>
		public void TryRestoreByTcDMDriveInTwinCAT(TcDMDrive dmdrv)
		{
			try
			{
				if (this.currentSysman == null || !this.currentSysman.IsReady)
				{
					return;
				}
				if (dmdrv != null && dmdrv.TcLink != null && !string.IsNullOrEmpty(dmdrv.TcLink.IoItemPathName))
				{
					TcSmTreeItem tcSmTree = this.currentSysman.LookupTreeItem(dmdrv.TcLink.IoItemPathName);
					if (tcSmTree != null)
					{
						// The variant is taken from the live tree item, not from dmdrv, so the
						// restore follows the project's current variant.
						TcDMDrive tcDMInstance = ResumeTcDMDrive(tcSmTree, GetTcDMDriveVariant(tcSmTree.GetTreeItem()));
						if (tcDMInstance != null)
						{                            
							tcDMInstance.CopyTo(dmdrv);
							if(dmdrv.DataBaseModel != null)
							{
								// After the copy, the module type is derived again from the
								// database model, if one is set.
								dmdrv.DriveModuleType = (int)dmdrv.DataBaseModel.Type.Value;
							}							
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public event EventHandler DataContentChanged;

		/// <summary>
		/// When TclinkData in TcDMDrive is changed, it should be called in the TComDMDriveBase
		/// </summary>
		/// <param name="sender"></param>
		public void NotifyDataContentChanged(object sender)
		{
			if (this.DataContentChanged != null)
			{
				this.DataContentChanged(sender, EventArgs.Empty);
			}
		}

		public bool Export(TcDMDrive dmdrv, string fileName)
		{            
			return SaveAndStore(dmdrv, fileName, true, true);
		}

		/// <summary>
		/// Stores TcDMDrive in the TwinCAT Treeitem, save and export as file, if filename is given
		/// </summary>
		/// <param name="dmdrv"></param>
		/// <param name="fileName"></param>
		/// <param name="bStoreInTc"></param>
		/// <param name="bSaveAsFile"></param>
		/// <returns></returns>
		private bool SaveAndStore(TcDMDrive dmdrv, string fileName = null, bool bStoreInTc = true, bool bSaveAsFile = false)
		{
			try
			{
				if (!bStoreInTc && !bSaveAsFile)
				{//do nothing
					return false;
				}
				if (this.currentSysman == null || !this.currentSysman.IsReady)
				{
					return false;
				}
				if (dmdrv != null && dmdrv.TcLink != null && !string.IsNullOrEmpty(dmdrv.TcLink.IoItemPathName))
				{
					TcSmTreeItem tcSmTreeItem = this.currentSysman.LookupTreeItem(dmdrv.TcLink.IoItemPathName);
					if (tcSmTreeItem != null)
					{
						TreeItem mdTreeItem = tcSmTreeItem.GetTreeItem();
						// The variant is set before the old entries are checked so that
						// CheckIfShouldRemove compares against the variant being saved.
						dmdrv.Variants = GetTcDMDriveVariant(mdTreeItem);

						XDocument xDoc = XDocument.Parse(tcSmTreeItem.ProduceXml());
						if (xDoc != null)
						{
							XElement xEleXml = xDoc.Root.Element(Const.XmlElementTreeContainerTag);
							if (xEleXml == null)
							{
								xEleXml = new XElement(Const.XmlElementTreeContainerTag);
								xDoc.Root.Add(xEleXml);
							}

							var xEleOldTcDMDrives = xEleXml.Elements(Const.XmlTreeItemDMDriveTag);
							if (xEleOldTcDMDrives != null)
							{
								int previousDMDriveCount = xEleOldTcDMDrives.Count();
								var prjVariant = mdTreeItem?.ProjectVariant;								

								// Removal is collected first and done afterwards because removing
								// an XElement while enumerating Elements() would change the
								// sequence being walked.
								List<XElement> xRemovedDMDriveList = new List<XElement>();
								foreach (var xEleTcDMDrive in xEleOldTcDMDrives)
								{                                    
									if (CheckIfShouldRemove(xEleTcDMDrive, prjVariant, dmdrv.Variants))
									{                                        
										xRemovedDMDriveList.Add(xEleTcDMDrive);
									}
								}
								if (xRemovedDMDriveList != null)
								{
									foreach (var xele in xRemovedDMDriveList)
									{                                        
										xele.Remove();										
									}
								}								
							}

							var xmlSettings = new XmlWriterSettings()
							{
								OmitXmlDeclaration = true,
								Indent = true,
								IndentChars = "\t"
							};
							using (var stringWriter = new System.IO.StringWriter())
							{								
								using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter, xmlSettings))
								{
									// The new drive element is appended after the old ones are
									// removed, so at most one entry per variant set remains.
									dmdrv.WriteXml(xmlWriter, true);
									xmlWriter.Flush();
								}
								string strNewXml = stringWriter.ToString();
								if (!string.IsNullOrEmpty(strNewXml))
								{
									xEleXml.Add(XElement.Parse(strNewXml));
								}
							}

							if (bSaveAsFile)
							{
								// The file gets the whole tree item document, including the
								// container with the drive entries.
								using (System.IO.FileStream fs = System.IO.File.Open(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
								{
									xDoc.Save(fs);
								}
							}
							if (bStoreInTc)
							{
								// Only the container element is sent back, wrapped in a TreeItem
								// root, so the rest of the tree item is left unchanged.
								string strXml1 = xEleXml.ToString(SaveOptions.DisableFormatting);
								string strXml = string.Format("<TreeItem>{0}</TreeItem>", strXml1);
								this.currentSysman.EnsureConsumeXml(tcSmTreeItem, strXml);
							}
							// The configuration is saved even when only a file export was
							// requested.
							this.currentSysman.SaveConfigruation();
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				WriteReport(ex, GetReportSrc(dmdrv), false);				
			}

			return false;
		}
		/// <summary>
		/// old drive's Variants should not empty and exist in the TreeItem's ProjectVariant
		/// old drive should not have the variant names with the same names as the new dmdrv of variant
		/// </summary>
		/// <param name="xEleTcDMDrive"></param>
		/// <param name="treeItemPrjVariant"></param>
		/// <param name="targetVNames"></param>
		/// <returns></returns>
		private bool CheckIfShouldRemove(XElement xEleTcDMDrive, TreeItemProjectVariantType treeItemPrjVariant, string[] targetVNames)
		{
			if (xEleTcDMDrive != null)
			{
				// Without project variants, without variant parameters, or without target variant
				// names, every old entry is replaced.
				if (treeItemPrjVariant?.Variants == null || targetVNames == null)
				{
					return true;
				}
				if (treeItemPrjVariant?.PvUseParameter == false)
				{ // variants are not used
					return true;
				}

				var vNamelist = xEleTcDMDrive.Elements(Const.XmlVariantTag)
					?.Select(a => a.Value)
					?.Where(s => !string.IsNullOrEmpty(s));
				// Entries without variant names are kept when variants are in use, so legacy data
				// survives as a fallback for loading.
				if (vNamelist == null || vNamelist?.Count() == 0)
				{
					return false;
				}
				// Entries whose variant no longer exists in the project are dropped.
				if (treeItemPrjVariant.Variants.FirstOrDefault(t => t.Names.IsSameStringList(vNamelist)) == null)
				{// old drive's VariantName is not exist in new project variant
					return true;
				}

				// The same names in any order mean the entry is replaced by the new one; for
				// example, {X,Y} matches the target {Y,X}.
				if (vNamelist.Count() == targetVNames.Count() && targetVNames.Where(n => vNamelist.Contains(n)).Count() == vNamelist.Count())
				{
					return true;
				}
			}
			return false;
		}


		#region Import TwinCAT Node Xml

		public TwinCATLogic ImportTwinCATLogic(string filename)
		{
			try
			{
				if (this.currentSysman != null && this.currentSysman.IsReady)
				{
					TreeItem mdTreeItem;
					TcDMDrive tcDMInstance;
					GetTreeItemTcDMDriveFromFile(filename, out mdTreeItem, out tcDMInstance);					
					return TwinCATLogic.CreateInstanceWithoutAds(mdTreeItem, tcDMInstance, currentSysman.TcVersion, Reporter);                    
				}
			}
			catch (Exception ex)
			{
				WriteReport(ex, filename, false);
			}
			return null;
		}

		/// <summary>
		/// try lookup by filename, only first found one will be returned
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public DriveRefType LookupDriveRef(string filename)
		{
			if (this.DMProj != null)
			{
				return this.LookupDriveRef(DMProj.DriveRefs, filename);
			}
			return null;
		}

		private DriveRefType LookupDriveRef(List<DriveRefType> drvRefs, string filename)
		{
			if (drvRefs != null)
			{
				foreach (var dr in drvRefs)
				{
					// File names are compared ignoring case; the search is depth-first and returns
					// the first match, parents before their children.
					if (string.Compare(dr.FileName, filename, true) == 0)
					{
						return dr;
					}
					var refDrv = LookupDriveRef(dr.Items, filename);
					if (refDrv != null)
					{
						return refDrv;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// lookup existing DriveRef for the given IDriveTree
		/// </summary>
		/// <param name="idrvTree"></param>
		/// <returns></returns>
		public DriveRefType LookupDriveRef(IDriveTree idrvTree)
		{
			IDriveTree rootdrvTree = IDriveTreeHelper.GetRootDMDrive(idrvTree);
			if (this.DMProj != null)
			{
				return LookupDriveRef(this.DMProj.DriveRefs, rootdrvTree);
			}
			return null;
		}

		/// <summary>
		/// try to find the exist DriveRef with the given IDriveTree in the topologies
		/// </summary>
		/// <param name="drvRefs">DriveRef list</param>
		/// <param name="rootdrvTree">Root drive</param>
		/// <returns></returns>
		private DriveRefType LookupDriveRef(List<DriveRefType> drvRefs, IDriveTree rootdrvTree)
		{
			if (drvRefs != null)
			{
				foreach (var dr in drvRefs)
				{
					// The match is by reference, so only the exact root drive instance is found.
					if (dr.Data == rootdrvTree)
					{
						return dr;
					}
					var refdrv = LookupDriveRef(dr.Items, rootdrvTree);
					if (refdrv != null)
					{
						return refdrv;
					}
				}
			}
			return null;
		}

		private DriveRefType LookupDriveRef(List<DriveRefType> drvRefs, int physAddr, bool disabled)
		{
			if (drvRefs != null)
			{
				foreach (var dr in drvRefs)
				{
					if (dr.Data != null)
					{
						if (dr.Data?.TcLink != null)
						{
							if (dr.Data?.TcLink?.Info != null)
							{								
								// A reference matches only when both the physical address and the
								// disabled state agree.
								if (dr.Data?.TcLink?.Info?.PhysAddr == physAddr && dr.Data?.Disabled == disabled)
								{
									return dr;
								}
							}
						}
					}
					var refdrv = LookupDriveRef(dr.Items, physAddr, disabled);
					if (refdrv != null)
					{
						return refdrv;
					}
				}
			}
			return null;
		}


		public bool RemoveDriveRef(DriveRefType drvRef)
		{
			try
			{
				if (drvRef != null && this.DMProj != null && this.DMProj.DriveRefs != null)
				{
					// The reference is looked up again by file name so that the instance actually
					// held in the project tree is removed, detaching it from its parent or from
					// the top-level list.
					DriveRefType thisDrvRef = this.LookupDriveRef(drvRef.FileName);
					if (thisDrvRef != null)
					{
						if (thisDrvRef.Parent != null)
						{
							return thisDrvRef.Parent.Items.Remove(thisDrvRef);
						}
						else
						{
							return DMProj.DriveRefs.Remove(thisDrvRef);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		#endregion

		#region TwinCAT Import Physical Drives

		public TcSysManager GetTcSysManager(string tcfullpath)
		{
			if (string.IsNullOrEmpty(tcfullpath))
			{
				return null;
			}
			try
			{
				TcSysManager sysmanager = this.sysmanList.FirstOrDefault(s => string.Compare(s.TcPrjPath, tcfullpath, true) == 0);
				// A cached manager that is no longer ready is disposed and replaced by a new one
				// opened for the same path.
				if (sysmanager != null && !sysmanager.IsReady)
				{
					this.sysmanList.Remove(sysmanager);
					sysmanager.Dispose();
					sysmanager = null;
				}
				if (sysmanager == null)
				{
					sysmanager = new TcSysManager(this.dm2Solution, tcfullpath, this.Reporter, this.mbxGatewaySettings);
					sysmanager.OpenConfiguration();
					// Only managers that opened successfully are cached; otherwise null is
					// returned.
					if (sysmanager.IsReady)
					{
						this.sysmanList.Add(sysmanager);
					}
					else
					{
						sysmanager.Dispose();
						sysmanager = null;
					}
				}
				return sysmanager;
			}
			catch (Exception ex)
			{
				WriteReport(ex);				
			}
			return null;
		}

		public VerifyResult TryImportMD2DMAxis(DMInverterChannelType drvChn, TcMD2TcDM md2DM, DriveModule selMD2DMDrive, Axis selMD2DMAxis, DMInverterChannelTypeBlock sourceInvBlock)
		{
			VerifyResult verifyResult = new VerifyResult{ IsValid = false };
			try
			{
				if (drvChn != null && md2DM != null && selMD2DMDrive != null && selMD2DMAxis != null)
				{
					TcDMDrive rootNode = IDriveTreeHelper.GetRootDMDrive(drvChn);						
					if (rootNode.IsAxisModule && selMD2DMDrive.Channels != null)
					{
						TwinCATLogic twinCATLogic = this.GetTwinCATLogic(rootNode);
						// The DC link is the one whose drive list holds the selected drive;
						// without it nothing is imported and the result stays invalid.
						DcLink dcLink = md2DM.DcLinks
							.FirstOrDefault(d => (d.Drives.IndexOf(selMD2DMDrive) != -1));
						if (dcLink != null)
						{
							// The DC-link voltage limit is written first and the axis is imported
							// only if that succeeds; drives that need no DC-link settings go
							// straight to the axis import.
							if (rootNode.NeedDCLinkSettings && drvChn.Parent != null && drvChn.Parent is DMInverterTypeDevice deviceNode)
							{
								// read everything in an raw list from DCPowerSupply
								var paraDatas = twinCATLogic.GetOfflineParameterlist();
								// the corresponding DC device settings
								verifyResult = twinCATLogic.TrySetDriveManagerParameter(
									drvChn, paraDatas, deviceNode, "MaxAllowedMainVoltage", dcLink.UMain.ValueInSI);
							}
							else
							{
								verifyResult.IsValid = true;
							}

							if (verifyResult != null && verifyResult.IsValid)
							{
								verifyResult = this.TryImportMD2Axis(twinCATLogic, drvChn, sourceInvBlock);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				WriteReport(ex, GetReportSrc(drvChn));
			}
			return verifyResult;
		}

		#endregion
	}
}
