/*
 * Links drive data to the TwinCAT System Manager tree and builds the EtherCAT cross-communication
 * tree from it. It checks whether a drive's NC or IO link path still resolves and pushes DC link
 * voltage limits from a power supply onto axis modules. BuildEtherCATCrossCommunicationTree makes
 * sure currentSysman is ready, refreshes the dicTcSmTreeItemTreeItem cache, creates one XCOMMItem
 * per enabled qualifying slave, then hangs followers under roots by matching scheduled target
 * paths. The private lookups share that cache, fill it lazily from the IO device node of the first
 * drive, swallow exceptions and return a default pair whose Key is null when nothing is found.
 */
namespace CalreTra.TcDriveManagerLib
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Privalix.TcDriveCommon;
	using Privalix.TcDriveCommon.Systems;

	/// <summary>
	/// DriveLogic which decided NC and IO tree
	/// </summary>
	public partial class DriveLogic : DMReportable, IDisposable
	{
		/// <summary>
		/// Walks the container tree depth-first and, for each axis module of the same product group
		/// as powerData that has an inverter device, writes the DC link limits derived from the
		/// infeed into the drive's offline parameter list; nothing is written when powerData has no
		/// Infeed.
		/// </summary>
		private void SetAxisModulesDeviceParametersBasedOnPowersupply(TcDMDrive powerData, List<IDriveRefTypeContainer> containers)
		{
			foreach (var container in containers)
			{
				DriveRefType drive = DMUtil.GetDriveRef(container);
				if (drive.Data != null)
				{
					if (drive.Data.IsAxisModule && this.IsSameProductGroup(powerData, drive.Data) && drive.Data.Inverter?.Device != null && powerData.Infeed != null)
					{
						// Upper limit is the mains voltage raised by the positive tolerance
						// percentage, e.g. MainVoltage 400 with UTolerancePositive 10 gives 400 *
						// 1.1 = 440.
						double maxDCLinkVoltage = powerData.Infeed.PowerSupplyMains.MainVoltage * (1.0 + powerData.Infeed.PowerSupplyMains.UTolerancePositive / 100.0);
						double minDCLinkVoltage = powerData.Infeed.PowerSupplyMains.MinDcLinkVoltage;

						TwinCATLogic logic = GetTwinCATLogic(drive.Data);
						if (logic != null)
						{
							var offlinePara = logic.GetOfflineParameterlist();
							logic.TrySetDriveManagerParameter(drive.Data.Inverter.Device, offlinePara, drive.Data.Inverter.Device, "MaxAllowedMainVoltage", maxDCLinkVoltage);
							logic.TrySetDriveManagerParameter(drive.Data.Inverter.Device, offlinePara, drive.Data.Inverter.Device, "MinDcLinkVoltage", minDCLinkVoltage);
						}
					}
				}

				// Children are visited whether or not this container carried drive data, so
				// modules nested under non-drive containers are still reached.
				if (container.ContainerItems?.Count > 0)
				{
					SetAxisModulesDeviceParametersBasedOnPowersupply(powerData, container.ContainerItems);
				}
			}
		}

		/// <summary>
		/// check if link to NC Item
		/// </summary>
		/// <param name="drvTree">IDriveTree</param>
		/// <returns>result</returns>
		public bool IsLInkedNcItemExisted(IDriveTree drvTree)
		{
			bool isexisted = false;
			// Only inverter channels with a non-empty NC path are checked, and only against an
			// already ready manager; unlike the IO check, this method never initializes
			// currentSysman, and any exception yields false.
			try
			{
				if (drvTree is DMInverterChannelType)
				{
					DMInverterChannelType def = drvTree as DMInverterChannelType;
					if (def.TcLink != null)
					{
						if (!string.IsNullOrEmpty(def.TcLink.NcItemPathName?.Value))
						{
							if (currentSysman != null && currentSysman.IsReady)
							{
								TcSmTreeItem ncItem = currentSysman.LookupTreeItem(def.TcLink.NcItemPathName.Value);
								if (ncItem != null)
								{
									isexisted = true;
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return isexisted;
		}

		/// <summary>
		/// Check if link to Io
		/// </summary>
		/// <param name="drvTree">IDriveTree</param>
		/// <returns>result</returns>
		public bool IsLinkedIoItemExisted(IDriveTree drvTree)
		{
			bool isLinked = false;

			try
			{
				TcDMDrive drvData = IDriveTreeHelper.GetRootDMDrive(drvTree);
				// The manager is initialized from the root drive when not ready, so the lookup
				// below can succeed on a first call; any exception, including one from missing
				// drive data, results in false.
				if (currentSysman == null || !currentSysman.IsReady)
				{
					this.InitSysMan(drvData);
				}

				if (currentSysman != null && currentSysman.IsReady && drvData.TcLink != null)
				{
					if (!string.IsNullOrEmpty(drvData.TcLink.IoItemPathName))
					{
						TcSmTreeItem ioItem = currentSysman.LookupTreeItem(drvData.TcLink.IoItemPathName);
						if (ioItem != null)
						{
							isLinked = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return isLinked;
		}

		/// <summary>
		/// Check if has EtherCAT Slave/Box with AX8xxx, MD8xxx, MD6xxx or AMP8xxx product code
		/// </summary>
		/// <param name="drvData">TcDMDrive</param>
		/// <returns>result</returns>
		public static bool MayHasCrossCommunication(TcDMDrive drvData)
		{
			// A null drive or empty revision means no cross communication; otherwise the revision
			// only has to match one of the four order-code patterns.
			if (string.IsNullOrEmpty(drvData?.ProductRevision))
			{
				return false;
			}

			return (System.Text.RegularExpressions.Regex.IsMatch(drvData.ProductRevision, AX8xxx)
					|| System.Text.RegularExpressions.Regex.IsMatch(drvData.ProductRevision, MD8xxx)
					|| System.Text.RegularExpressions.Regex.IsMatch(drvData.ProductRevision, MD6xxx)
					|| System.Text.RegularExpressions.Regex.IsMatch(drvData.ProductRevision, AMP8xxx));
		}

		/// <summary>
		/// Build EtherCAT cross-communications tree
		/// </summary>
		/// <param name="reset">force reset</param>
		public List<XCOMMItem> BuildEtherCATCrossCommunicationTree(bool reset = false)
		{
			// A reset, or a manager that had to be initialized, forces the cache to be rebuilt
			// against the current manager before any lookup.
			bool needSort = reset;
			if (currentSysman == null || !currentSysman.IsReady)
			{
				this.InitSysMan(this.DMProj?.DriveRefs?.FirstOrDefault()?.Data);
				needSort = true;
			}

			if (needSort)
			{
				this.CheckAndFillDicTcSmTreeItemTreeItem(true);
			}

			List<XCOMMItem> retXCOMMItems = new List<XCOMMItem>();
			// Each root drive is visited recursively and contributes its items to one flat list,
			// which is then arranged into follower trees.
			var rootDrives = this.DMProj.DriveRefs;
			foreach (var prj in rootDrives)
			{
				this.AddEtherCATCrossCommunicationTree(prj, retXCOMMItems);
			}

			// Parameterizable items with no previous family item or no scheduled setting become
			// roots; items with a scheduled target are attached below the item whose path they
			// target.
			var orderedRootXCOMM = retXCOMMItems.Where(p => p.DrvRef.Data.IsParameterizable && (p.PreviousFamilyItem == null || p.ScheduledXCOMMSetting == null));
			// With no roots the method returns null, not an empty list.
			if (orderedRootXCOMM != null && orderedRootXCOMM.Count() > 0)
			{
				List<XCOMMItem> retItems = new List<XCOMMItem>();
				foreach (var root in orderedRootXCOMM)
				{
					retItems.Add(root);
					SortCrossCommunicationItem(root, retXCOMMItems, false);

					// Stays null unless a chopper or coupling module is found among the followers;
					// it is never set to false.
					bool? isMultiPowerSupply = null;
					if (root.DrvRef.Data.IsPowerSupply && root.HasFollowers)
					{
						CheckIfMultiPowerSupply(root, ref isMultiPowerSupply);
						root.IsMultiPowerSupply = isMultiPowerSupply;
					}

					// Runs for every root, whether or not it is a power supply.
					CheckAndSetXComItemAMPDcLinkOutConfig(root);
				}

				return retItems;
			}

			return null;
		}

		/// <summary>
		/// Depth-first over the follower tree: every chopper or coupling module follower is
		/// flagged, and the shared flag is set to true at the first such find.
		/// </summary>
		private static void CheckIfMultiPowerSupply(XCOMMItem top, ref bool? isMultiPowerSupply)
		{
			var followers = top.GetFollowers();
			foreach (XCOMMItem follower in followers)
			{
				if (follower.DrvRef.Data.IsChopper || follower.DrvRef.Data.IsCouplingModule)
				{
					if (!isMultiPowerSupply.HasValue)
					{
						isMultiPowerSupply = true;
					}
					follower.IsMultiPowerSupply = true;
				}

				if (follower.HasFollowers)
				{
					CheckIfMultiPowerSupply(follower, ref isMultiPowerSupply);
				}
			}
		}

		/// <summary>
		/// Attaches to top every other item whose scheduled target path equals top's path, then
		/// recurses from that item so followers of followers nest below it.
		/// </summary>
		private static void SortCrossCommunicationItem(XCOMMItem top, List<XCOMMItem> allCrossCommunicationList, bool showInNested = false)
		{

			foreach (var item in allCrossCommunicationList)
			{
				if (item == top)
				{
					continue;
				}

				if (item.ScheduledXCOMMSetting?.TagetSmTreeItem != null)
				{
					if (item.ScheduledXCOMMSetting.TagetSmTreeItem.PathName == top.SmTreeItem?.PathName)
					{
						top.AddFollower(item);
						SortCrossCommunicationItem(item, allCrossCommunicationList, false);
					}
				}
				else if (showInNested)
				{
					if (item.PreviousFamilyItem?.PathName == top.SmTreeItem?.PathName)
					{
						top.AddFollower(item);
						SortCrossCommunicationItem(item, allCrossCommunicationList, false);
					}
				}
			}
		}

		private void AddEtherCATCrossCommunicationTree(DriveRefType drvRef, List<XCOMMItem> crossCommunicationList)
		{
			// A drive that fails this check is skipped together with all its child drives, because
			// the child loop sits inside this block.
			if (drvRef != null && drvRef.Data != null && drvRef.Data.TcLink != null && DriveLogic.MayHasCrossCommunication(drvRef.Data))
			{
				if (this.currentSysman != null && this.currentSysman.IsReady)
				{
					// The cached pair gives both the System Manager item (Key) and its parsed
					// EtherCAT data (Value) for the drive's IO path.
					var currentIoItem = this.LookupTcSmTreeItemTreeItemKeyValuePair(drvRef.Data.TcLink.IoItemPathName);
					TcSmTreeItem treeItem = currentIoItem.Key;
					var item = currentIoItem.Value;
					if (item?.EtherCAT?.Slave != null)
					{
						int myPhysAddr = item.EtherCAT.Slave.Info.PhysAddr;
						// The slave's physical address is written back onto the drive link so
						// later lookups by address can match it.
						drvRef.Data.TcLink.Info.PhysAddr = myPhysAddr;

						// Only enabled slaves produce an XCOMMItem; disabled ones still let their
						// child drives be walked.
						if (treeItem.Disabled == 0)
						{
							XCOMMItem xcommItem = new XCOMMItem(drvRef, treeItem);
							xcommItem.OwnPhysAddr = myPhysAddr;
							crossCommunicationList.Add(xcommItem);

							if (item.EtherCAT.Slave.SelectedPreviousPort != null)
							{
								int physAddr = item.EtherCAT.Slave.SelectedPreviousPort.PhysAddr;
								// Resolves the drive reference for the upstream slave's physical
								// address, honoring the disabled state.
								var refVal = LookupDriveRef(this.DMProj.DriveRefs, physAddr, item.Disabled);
								// When no drive matches the upstream address but this slave is
								// enabled, the parent drive is used as the peer master.
								if (refVal == null && item.Disabled == false)
								{
									// add current refVal as peer master
									refVal = drvRef.Parent;
								}
								if (refVal != null)
								{
									// The previous family item is set only when the upstream drive
									// can itself cross-communicate.
									if (DriveLogic.MayHasCrossCommunication(refVal.Data))
									{
										var previousFamilyItem = this.LookupTcSmTreeItemTreeItemKeyValuePair(refVal.Data.TcLink.IoItemPathName);
										xcommItem.PreviousFamilyItem = previousFamilyItem.Key;
									}
								}
							}

							if (drvRef.Data.IsPowerSupply)
							{
								if (!string.IsNullOrEmpty(drvRef.Data.ProductRevision))
								{
									// For power supplies only AMP8xxx units record their current
									// DC link out configuration word; they get no scheduled
									// setting.
									if (System.Text.RegularExpressions.Regex.IsMatch(drvRef.Data.ProductRevision, AMP8xxx))
									{
										TwinCATLogic logic = GetTwinCATLogic(drvRef.Data);
										if (logic != null)
										{
											if (logic.TcDriveHelper is AX8000TcHelper)
											{
												xcommItem.CurrentDcLinkOutConfigWord = ((AX8000TcHelper)logic.TcDriveHelper).GetDcLinkOutConfiguration(drvRef.Data);
											}
										}
									}
								}
							}
							else
							{
								TcSmTreeItem foundProcessEntry = null;
								if (drvRef.Data.IsAxisModule)
								{
									// Axis modules look up the NC requested-object entry instead
									// of a target-position entry.
									foundProcessEntry = TwinCATLogic.GetCoEProcessDataEntryTcSmTreeItem(currentSysman, treeItem, TcEcProtocalBase.CoE_NC_RequestedObject_Index);
								}
								else
								{
									var index = TcEcProtocalBase.CoE_DS402_TargetPositionObject_Index;
									int? subIndex = null;
									EcProtocolType protocolType = EcProtocolType.CoE_DS402;
									// Only the first channel of the CoE profile decides the
									// protocol: MDP5001 with the POW channel profile switches to
									// MDP, anything else stays DS402.
									var channelAddInfo = item.EtherCAT.Slave.Mailbox?.CoE?.Profile?.ChannelInfo?.FirstOrDefault();
									if (channelAddInfo != null)
									{
										if (channelAddInfo.ProfileNo == TcEcProtocalBase.Drive_Profile_MDP5001 && channelAddInfo.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_POW)
										{
											protocolType = EcProtocolType.CoE_MDPZero;
										}
									}

									if (protocolType == EcProtocolType.CoE_DS402)
									{
										// AX883x&86xx/PORT_D bug
										if (!string.IsNullOrEmpty(drvRef.Data.ProductRevision) && (System.Text.RegularExpressions.Regex.IsMatch(drvRef.Data.ProductRevision, "^AX883\\d") || System.Text.RegularExpressions.Regex.IsMatch(drvRef.Data.ProductRevision, "^AX8600")) && item.EtherCAT.Slave.SelectedPreviousPort?.Port?.ToUpper() == "D")
										{
											// Example: an AX8831 whose upstream port is "d"
											// (compared upper-cased) uses the port D target
											// position index instead of the default one.
											index = TcEcProtocalBase.CoE_DS402_TargetPositionObject_Port_D_Index;
										}
									}
									else if (protocolType == EcProtocolType.CoE_MDPZero)
									{
										index = TcEcProtocalBase.CoE_MDP_TargetPositionObject_Index;
										// MDP uses subindex 1 of the target position object, and
										// subindex 2 for AX883x or AX8600 units reached through
										// port D.
										subIndex = 1;
										if (!string.IsNullOrEmpty(drvRef.Data.ProductRevision))
										{
											if ((System.Text.RegularExpressions.Regex.IsMatch(drvRef.Data.ProductRevision, "^AX883\\d") || System.Text.RegularExpressions.Regex.IsMatch(drvRef.Data.ProductRevision, "^AX8600")) && item.EtherCAT.Slave.SelectedPreviousPort?.Port?.ToUpper() == "D")
											{
												subIndex = 2;
											}
										}
									}

									foundProcessEntry = TwinCATLogic.GetCoEProcessDataEntryTcSmTreeItem(currentSysman, treeItem, index, subIndex);
								}

								// A schedule is built only when there is an upstream port and this
								// slave exposes the required own process data entry.
								if (item.EtherCAT.Slave.SelectedPreviousPort != null && foundProcessEntry != null)
								{
									var lookupResult = this.LookupPreviousTcSmTreeItemWithRequestProcessEntry(currentSysman, item, drvRef);
									if (lookupResult != null)
									{
										// The own entry is marked as linkable only once; the
										// target entry and the target slave come from the upstream
										// search.
										xcommItem.ScheduledXCOMMSetting = new XCOMMSetting()
										{
											OwnProcessDataTcTree = foundProcessEntry,
											IsOwnProcessDataTcTreeCanOnlyBelinkedOnce = true,
										};
										xcommItem.ScheduledXCOMMSetting.TagetProcessDataTcTree = lookupResult.Item2;
										var tagetSmTreeItem = lookupResult.Item1;
										if (tagetSmTreeItem != null)
										{
											xcommItem.ScheduledXCOMMSetting.TagetSmTreeItem = tagetSmTreeItem;

											// The target's physical address comes from the cache,
											// so it stays unset when the target slave is not
											// cached.
											var targetTreeItemVal = this.LookupTcSmTreeItemTreeItemKeyValuePair(tagetSmTreeItem);
											if (targetTreeItemVal.Value != null)
											{
												xcommItem.ScheduledXCOMMSetting.TargetPhysAddr = targetTreeItemVal.Value.EtherCAT.Slave.Info.PhysAddr;
											}
										}
									}
								}

								// The drive helper's currently configured power supply address and
								// DC link out word are stored beside the scheduled values.
								TwinCATLogic logic = GetTwinCATLogic(drvRef.Data);
								if (logic != null)
								{
									if (logic.TcDriveHelper is AX8000TcHelper)
									{
										xcommItem.CurrentTargetPhysAddr = ((AX8000TcHelper)logic.TcDriveHelper).GetPowerSupplyPhysAddr();
										xcommItem.CurrentDcLinkOutConfigWord = ((AX8000TcHelper)logic.TcDriveHelper).GetDcLinkOutConfiguration(drvRef.Data);
									}
								}
							}
						}
					}
				}

				// Recursion passes each child drive with the same list, so the result is a flat
				// list of the whole drive tree.
				foreach (var drv in drvRef.Items)
				{
					AddEtherCATCrossCommunicationTree(drv, crossCommunicationList);
				}
			}
		}

		/// <summary>
		/// Disposes every cached System Manager item before clearing, so a forced refresh releases
		/// the old items.
		/// </summary>
		private void ResetDicTcSmTreeItemTreeItem()
		{
			foreach (var treeItemObj in this.dicTcSmTreeItemTreeItem)
			{
				if (treeItemObj.Key != null)
				{
					treeItemObj.Key.Dispose();
				}
			}

			this.dicTcSmTreeItemTreeItem.Clear();
		}

		/// <summary>
		/// Recursive depth-first walk of all children below term; every child is descended into,
		/// but only type 5 items with EtherCAT slave info are cached.
		/// </summary>
		private void FillDictTcSmTreeItemTreeItem(TcSmTreeItem term)
		{
			if (term != null)
			{
				var items = term.GetChilds();

				foreach (TcSmTreeItem tcSmTreeItem in items)
				{
					if (tcSmTreeItem == null)
					{
						continue;
					}

					if (tcSmTreeItem.ItemType == 5)
					{
						var treeItem = tcSmTreeItem.GetTreeItem();
						if (treeItem?.EtherCAT?.Slave?.Info != null)
						{
							this.dicTcSmTreeItemTreeItem.Add(tcSmTreeItem, treeItem);
						}

						FillDictTcSmTreeItemTreeItem(tcSmTreeItem);
					}
					else
					{
						FillDictTcSmTreeItemTreeItem(tcSmTreeItem);
					}
				}
			}
		}

		/// <summary>
		/// Fills the cache only when it is empty and the manager is ready, starting from the node
		/// formed by the first two '^' segments of the first drive's IO path.
		/// </summary>
		private void CheckAndFillDicTcSmTreeItemTreeItem(bool force = false)
		{
			try
			{
				if (force)
				{
					this.ResetDicTcSmTreeItemTreeItem();
				}

				// An empty cache after a failed fill leaves Count at zero, so the next lookup
				// retries the fill.
				if (this.dicTcSmTreeItemTreeItem.Count == 0)
				{
					if (this.currentSysman != null && this.currentSysman.IsReady)
					{
						string nodePathName = this.DMProj?.DriveRefs?.FirstOrDefault()?.Data?.TcLink?.IoItemPathName;
						if (!string.IsNullOrEmpty(nodePathName))
						{
							string[] nodePathNames = nodePathName.Split('^');
							// Example: "A^B^C" looks up "A^B"; a path with only two segments such
							// as "A^B" fills nothing.
							if (nodePathNames.Length > 2)
							{
								TcSmTreeItem nodeItem = currentSysman.LookupTreeItem(nodePathNames[0] + "^" + nodePathNames[1]);
								FillDictTcSmTreeItemTreeItem(nodeItem);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns the first cached slave whose physical address matches, or a default pair with
		/// null Key and Value when none matches or an error occurs.
		/// </summary>
		private KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem> LookupTcSmTreeItemTreeItemKeyValuePair(int physAddr)
		{
			try
			{
				this.CheckAndFillDicTcSmTreeItemTreeItem(false);
				return this.dicTcSmTreeItemTreeItem.FirstOrDefault(p => p.Value?.EtherCAT?.Slave?.Info != null && p.Value.EtherCAT.Slave.Info.PhysAddr == physAddr);
			}
			catch
			{
			}

			return default(KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem>);
		}

		/// <summary>
		/// Exact path match against the cached keys; no match or an exception gives the default
		/// pair.
		/// </summary>
		private KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem> LookupTcSmTreeItemTreeItemKeyValuePair(string pathName)
		{
			try
			{
				this.CheckAndFillDicTcSmTreeItemTreeItem(false);
				return this.dicTcSmTreeItemTreeItem.FirstOrDefault(p => p.Key.PathName == pathName);
			}
			catch
			{
			}

			return default(KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem>);
		}

		/// <summary>
		/// Delegates to the path lookup, so a null item looks up a null path name.
		/// </summary>
		private KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem> LookupTcSmTreeItemTreeItemKeyValuePair(TcSmTreeItem smTreeItem)
		{
			try
			{
				this.CheckAndFillDicTcSmTreeItemTreeItem(false);
				return this.LookupTcSmTreeItemTreeItemKeyValuePair(smTreeItem?.PathName);
			}
			catch
			{
			}

			return default(KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem>);
		}

		/// <summary>
		/// Depth-first search below smTreeItem: each type 5 child is tested against the orderCode
		/// pattern before its own subtree, so a match under an earlier child wins over later
		/// siblings.
		/// </summary>
		private KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem> LookupChildTcSmTreeItemTreeItemKeyValuePairPerOrderCode(TcSmTreeItem smTreeItem, string orderCode)
		{
			try
			{
				if (smTreeItem != null)
				{
					var items = smTreeItem.GetChilds();
					foreach (TcSmTreeItem tcSmTreeItem in items)
					{
						if (tcSmTreeItem?.ItemType == 5)
						{
							var valueObj = this.LookupTcSmTreeItemTreeItemKeyValuePair(tcSmTreeItem);
							if (valueObj.Value != null)
							{
								string productRevision = valueObj.Value.EtherCAT?.Slave?.Info?.ProductRevision;
								if (!string.IsNullOrEmpty(productRevision) && System.Text.RegularExpressions.Regex.IsMatch(productRevision, orderCode))
								{
									return valueObj;
								}
							}
						}

						// Every child is searched recursively, including those of other types and
						// cached items that did not match.
						var childrenObj = this.LookupChildTcSmTreeItemTreeItemKeyValuePairPerOrderCode(tcSmTreeItem, orderCode);
						if (childrenObj.Key != null)
						{
							return childrenObj;
						}
					}
				}
			}
			catch
			{
			}

			return default(KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem>);
		}

		/// <summary>
		/// Starting at the slave with physAddr, walks upstream through SelectedPreviousPort; at
		/// each step the slave itself wins if it is MD6xxx, otherwise its first MD6xxx descendant.
		/// </summary>
		private KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem> LookupNearestMD6xxx(int physAddr)
		{
			var currentIoItem = this.LookupTcSmTreeItemTreeItemKeyValuePair(physAddr);

			while (currentIoItem.Key != null)
			{
				TcSmTreeItem treeItem = currentIoItem.Key;
				var item = currentIoItem.Value;

				string productRevision = item?.EtherCAT?.Slave?.Info?.ProductRevision;
				if (!string.IsNullOrEmpty(productRevision) && System.Text.RegularExpressions.Regex.IsMatch(productRevision, MD6xxx))
				{
					return currentIoItem;
				}

				var childItem = this.LookupChildTcSmTreeItemTreeItemKeyValuePairPerOrderCode(treeItem, MD6xxx);
				if (childItem.Key != null)
				{
					return childItem;
				}

				// The walk ends when a slave has no upstream port or the upstream address is not
				// cached (default pair, null Key).
				if (item?.EtherCAT?.Slave?.SelectedPreviousPort == null)
				{
					break;
				}

				currentIoItem = this.LookupTcSmTreeItemTreeItemKeyValuePair(item.EtherCAT.Slave.SelectedPreviousPort.PhysAddr);
			}

			return default(KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem>);
		}

		/// <summary>
		/// Returns the upstream slave item and its process data entry that a client drive should
		/// read from, or null; the search climbs further upstream past pass-through AX8xxx modules
		/// or slaves lacking the entry.
		/// </summary>
		private Tuple<TcSmTreeItem, TcSmTreeItem> LookupPreviousTcSmTreeItemWithRequestProcessEntry(TcSysManager currentSysman, CalreTra.TcBaseData.TreeItem treeItem, DriveRefType clientDrvRef)
		{
			if (currentSysman != null && currentSysman.IsReady && this.DMProj != null)
			{
				DriveRefType previousDrvRef = null;
				if (System.Text.RegularExpressions.Regex.IsMatch(clientDrvRef.Data.ProductRevision, MD6xxx) || System.Text.RegularExpressions.Regex.IsMatch(clientDrvRef.Data.ProductRevision, MD8xxx))
				{
					// MD6xxx and MD8xxx clients take the nearest MD6xxx upstream, searched from
					// the previous port, as their source.
					var previousModule = treeItem?.EtherCAT?.Slave?.SelectedPreviousPort == null ? default(KeyValuePair<TcSmTreeItem, CalreTra.TcBaseData.TreeItem>) : this.LookupNearestMD6xxx(treeItem.EtherCAT.Slave.SelectedPreviousPort.PhysAddr);
					if (previousModule.Key != null)
					{
						var previousModuleItem = previousModule.Value;
						previousDrvRef = LookupDriveRef(this.DMProj.DriveRefs, previousModuleItem.EtherCAT.Slave.Info.PhysAddr, previousModuleItem.Disabled);
					}
				}
				else
				{
					// Callers only reach this branch with a non-null previous port; the parent
					// fallback mirrors the one used when building items.
					int physAddr = treeItem.EtherCAT.Slave.SelectedPreviousPort.PhysAddr;
					previousDrvRef = LookupDriveRef(this.DMProj.DriveRefs, physAddr, treeItem.Disabled);
					if (previousDrvRef == null && treeItem.Disabled == false)
					{
						// add current refVal as peer master
						previousDrvRef = clientDrvRef.Parent;
					}
				}

				if (previousDrvRef != null)
				{
					if (DriveLogic.MayHasCrossCommunication(previousDrvRef.Data))
					{
						var previousFamilyItemValue = this.LookupTcSmTreeItemTreeItemKeyValuePair(previousDrvRef.Data.TcLink.IoItemPathName);
						var previousFamilyItem = previousFamilyItemValue.Key;
						var previousItemValue = previousFamilyItemValue.Value;
						if (previousFamilyItem != null && previousItemValue != null && previousItemValue.EtherCAT != null && previousItemValue.EtherCAT.Slave != null)
						{
							int previousItemPhysAddr = previousItemValue.EtherCAT.Slave.Info.PhysAddr;
							// The upstream address is written back onto its drive link, just as
							// for the client itself.
							previousDrvRef.Data.TcLink.Info.PhysAddr = previousItemPhysAddr;

							EcProtocolType protocolType = EcProtocolType.CoE_DS402;
							var channelAddInfo = previousItemValue.EtherCAT.Slave.Mailbox?.CoE?.Profile?.ChannelInfo?.FirstOrDefault();
							if (channelAddInfo != null)
							{
								if (channelAddInfo.ProfileNo == TcEcProtocalBase.Drive_Profile_MDP5001 && channelAddInfo.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_POW)
								{
									protocolType = EcProtocolType.CoE_MDPZero;
								}
							}

							// Upstream DS402 sources supply the position demand object, and MDP
							// sources the actual position object.
							var index = TcEcProtocalBase.CoE_DS402_PositionDemandObject_Index;
							int? subIndex = null;
							if (protocolType == EcProtocolType.CoE_DS402)
							{
								// AX883x&86xx/PORT_D bug
								if (!string.IsNullOrEmpty(previousDrvRef.Data.ProductRevision) && (System.Text.RegularExpressions.Regex.IsMatch(previousDrvRef.Data.ProductRevision, "^AX883\\d") || System.Text.RegularExpressions.Regex.IsMatch(previousDrvRef.Data.ProductRevision, "^AX8600")) && treeItem.EtherCAT.Slave.SelectedPreviousPort.Port.ToUpper() == "D")
								{
									// The port checks use the port of treeItem, the slave that
									// connects to this upstream source, not the client's own port.
									index = TcEcProtocalBase.CoE_DS402_PositionDemandObject_Port_D_Index;
								}
							}
							else if (protocolType == EcProtocolType.CoE_MDPZero)
							{
								index = TcEcProtocalBase.CoE_MDP_ActualPositionObject_Index;
								subIndex = 1;
								if (!string.IsNullOrEmpty(previousDrvRef.Data.ProductRevision))
								{
									if (System.Text.RegularExpressions.Regex.IsMatch(previousDrvRef.Data.ProductRevision, "^AX883\\d") || System.Text.RegularExpressions.Regex.IsMatch(previousDrvRef.Data.ProductRevision, "^AX8600"))
									{
										if (treeItem.EtherCAT.Slave.SelectedPreviousPort.Port.ToUpper() == "D")
										{
											subIndex = 2;
										}
									}
								}
							}

							// need match "FollowerAX8xxx" && "PowerSupplyData"
							bool isPreviousSlaveAX8xxx = false;
							// if Client is AX8600, just check the 1st level EtherCAT Slave, EK1101 and IP20ECS... ignore
							if (!string.IsNullOrEmpty(clientDrvRef?.Data?.ProductRevision) && System.Text.RegularExpressions.Regex.IsMatch(clientDrvRef.Data.ProductRevision, "^AX8600"))
							{
								// For an AX8600 client any non-power-supply AX8xxx upstream slave
								// counts as pass-through and is skipped.
								isPreviousSlaveAX8xxx = !string.IsNullOrEmpty(previousItemValue.EtherCAT.Slave.Info.ProductRevision) && System.Text.RegularExpressions.Regex.IsMatch(previousItemValue.EtherCAT.Slave.Info.ProductRevision, AX8xxx) && !previousDrvRef.Data.IsPowerSupply;
							}
							else
							{
								// Other clients additionally skip only upstream drives with a
								// non-empty revision that is not AX8600, so an AX8600 upstream can
								// serve as their source.
								isPreviousSlaveAX8xxx = !string.IsNullOrEmpty(previousItemValue.EtherCAT.Slave.Info.ProductRevision) && System.Text.RegularExpressions.Regex.IsMatch(previousItemValue.EtherCAT.Slave.Info.ProductRevision, AX8xxx) && !previousDrvRef.Data.IsPowerSupply && !string.IsNullOrEmpty(previousDrvRef.Data.ProductRevision) && !System.Text.RegularExpressions.Regex.IsMatch(previousDrvRef.Data.ProductRevision, "^AX8600");
							}

							if (isPreviousSlaveAX8xxx)
							{
								// A pass-through module without its own upstream port ends the
								// search with null.
								if (previousItemValue.EtherCAT.Slave.SelectedPreviousPort != null)
								{
									return this.LookupPreviousTcSmTreeItemWithRequestProcessEntry(currentSysman, previousItemValue, clientDrvRef);
								}
							}
							else
							{
								// If the upstream slave lacks the entry, the search moves one more
								// slave upstream; it stops when there is no further port.
								TcSmTreeItem foundProcessEntry = TwinCATLogic.GetCoEProcessDataEntryTcSmTreeItem(currentSysman, previousFamilyItem, index, subIndex);
								if (foundProcessEntry != null)
								{
									return Tuple.Create<TcSmTreeItem, TcSmTreeItem>(previousFamilyItem, foundProcessEntry);
								}
								else if (previousItemValue.EtherCAT.Slave.SelectedPreviousPort != null)
								{
									return this.LookupPreviousTcSmTreeItemWithRequestProcessEntry(currentSysman, previousItemValue, clientDrvRef);
								}
							}
						}
					}
				}
			}

			// No ready manager, no project, no upstream drive or no suitable entry all give null.
			return null;
		}

	}
}
