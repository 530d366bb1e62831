/*
 * Owns the COM System Manager object and gives the rest of the model access to it.
 * NewConfiguration or OpenConfiguration creates the COM object on first use. The lookup, start,
 * link and unlink methods dereference it without a null check, so one of those two must run first.
 * Config sections are created lazily from fixed tree paths and cached in fields. Disposal runs
 * under a lock on this instance: it disposes either the tracked active items or the cached
 * configs, then the cached parent items, then releases the COM object.
 */
using System;
using System.Collections.Generic;
using TCatSysManagerLib;
using System.Runtime.InteropServices;
using System.Collections;
using Tc2AIWrapper.Diagnostics;

namespace Tc2AIWrapper.SystemManager
{
    public class SystemManagerAccess : IDisposable
    {
        /// <summary>
        /// Null until NewConfiguration or OpenConfiguration runs; Dispose sets it back to null
        /// after releasing the COM reference.
        /// </summary>
        private TcSysManagerClass tcSystemManager = null;
        private IOConfig ioConfig = null;
        private SysConfig sysConfig = null;
        private PLCConfig plcConfig = null;
        private NCConfig ncConfig = null;
        private CNCConfig cncConfig = null;
        private CAMConfig camConfig = null;
        private LMConfig lmConfig = null;

        /// <summary>
        /// Its keys are disposed as IDisposable when this instance is disposed in import mode; the
        /// initial capacity is 100.
        /// </summary>
        internal Hashtable activeTreeItems = new Hashtable(100);

        /// <summary>
        /// Defaults to true; selects whether Dispose walks activeTreeItems or the cached config
        /// objects.
        /// </summary>
        private bool isImport = true;
        public bool IsImport
        {
            get
            {
                return isImport;
            }
        }

        /// <summary>
        /// Cache of tree items looked up by path through LookupParentSmTreeItemTc2.
        /// </summary>
        private SmTreeItemTc2Collection parentTreeItemList = new SmTreeItemTc2Collection();

        public SystemManagerAccess()
        {
            
        }

        public SystemManagerAccess(bool isImport)
        {
            this.isImport = isImport;
        }

        /// <summary>
        /// Wraps the item at path in a new SmTreeItemTc2 on every call; only a COMException is
        /// turned into null.
        /// </summary>
        public SmTreeItemTc2 LookupSmTreeItemTc2(String path)
        {
            try
            {
                return new SmTreeItemTc2(this, (ITcSmTreeItem2)tcSystemManager.LookupTreeItem(path));
            }
            catch (COMException)
            {
                // not found.
                return null;
            }
        }

        /// <summary>
        /// Unlike LookupSmTreeItemTc2, a failing lookup here is not caught and reaches the caller.
        /// </summary>
        public SmTreeItemTc2 GetIOConfiguration()
        {
            return new SmTreeItemTc2(this, (ITcSmTreeItem2)tcSystemManager.LookupTreeItem("TIID"));
        }

        public SmTreeItemTc2 GetNcConfiguration()
        {
            return new SmTreeItemTc2(this, (ITcSmTreeItem2)tcSystemManager.LookupTreeItem("TINC"));
        }

        public void Start()
        {
            tcSystemManager.StartRestartTwinCAT();
        }
        public void SaveConfiguration(string wsmFileName)
        {
            if (tcSystemManager != null)
            {
                tcSystemManager.SaveConfiguration(wsmFileName);
            }
        }

        /// <summary>
        /// Creates the COM object if needed, starts a new configuration and saves it at once under
        /// wsmFileName.
        /// </summary>
        public void NewConfiguration(string wsmFileName)
        {
            if (tcSystemManager == null)
            {
                tcSystemManager = new TcSysManagerClass();
            }

            tcSystemManager.NewConfiguration();
            tcSystemManager.SaveConfiguration(wsmFileName);
        }

        /// <summary>
        /// Reuses an existing COM object, so a second call opens the new file in the same instance.
        /// </summary>
        public void OpenConfiguration(String wsmFileName)
        {
            if (tcSystemManager == null)
            {
                tcSystemManager = new TcSysManagerClass();
            }
            tcSystemManager.OpenConfiguration(wsmFileName);
        }

        /// <summary>
        /// Does nothing when no configuration has been created or opened; ProduceMappingInfo and
        /// ClearMappingInfo follow the same rule.
        /// </summary>
        public void ActiveConfiguration()
        {
            if (tcSystemManager != null)
            {
                tcSystemManager.ActivateConfiguration();
            }
        }

        public void ProduceMappingInfo()
        {
            if (tcSystemManager != null)
            {
                tcSystemManager.ProduceMappingInfo();
            }
        }

        public void ClearMappingInfo()
        {
            if (tcSystemManager != null)
            {
                tcSystemManager.ClearMappingInfo();
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no COM object exists.
        /// </summary>
        public String GetTargetNetId()
        {
            if (tcSystemManager != null)
            {
                return tcSystemManager.GetTargetNetId();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Passes both paths, their offsets and the size to the COM link call. One specific COM
        /// error code is logged as a warning and swallowed. Any other COMException is traced with
        /// its full text and rethrown as a CompilationErrorException that does not carry the COM
        /// exception.
        /// </summary>
        public void LinkVariables(string path1, string path2, int offs1, int offs2, int size)
        {
            try
            {
                tcSystemManager.ITcSysManager3_LinkVariables(path1, path2, offs1, offs2, size);
            }
            catch (COMException comEx)
            {
                // ignore corrupted if ...
                if (comEx.ErrorCode == unchecked((int)0x98510005))
                {
                    Tracing.GeneralWarningLine("Cannot link '{0}' and '{1}' because it is already corruped.", path1, path2);
                }
                else                
                {
                    Tracing.GeneralErrorLine("Cannot link '{0}' and '{1}' from System Manager:\r\n{2}",
                        path1, path2, comEx.ToString());
                    throw new CompilationErrorException();
                }
            }
        }
        /// <summary>
        /// No try block here, so a COM failure propagates to the caller.
        /// </summary>
        public void UnLinkVariables(string path1, string path2)
        {
            tcSystemManager.UnlinkVariables(path1, path2);
        }

        /// <summary>
        /// Returns null both for a missing item and for any other COMException.
        /// </summary>
        public ITcSmTreeItem2 LookupTreeItem(String path)
        {
            try
            {
                return (ITcSmTreeItem2)tcSystemManager.LookupTreeItem(path);
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reports false both when no COM object exists and when the COM call fails.
        /// </summary>
        public bool IsTwinCATStarted()
        {
            try
            {
                if (tcSystemManager != null)
                {
                    return tcSystemManager.IsTwinCATStarted();
                }
                return false;
            }
            catch (COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Created on first access and cached. If the path is missing, LookupTreeItem gives null
        /// and IOConfig is still built with it; SysConfig and PLCConfig behave the same way.
        /// </summary>
        public IOConfig IOConfig
        {
            get
            {
                if (ioConfig == null)
                {
                    ioConfig = new IOConfig(this, LookupTreeItem("TIIC"));
                }
                return ioConfig;
            }
        }

        public SysConfig SysConfig
        {
            get
            {
                if (sysConfig == null)
                {
                    sysConfig = new SysConfig(this, LookupTreeItem("TIRC"));
                }
                return sysConfig;
            }
        }

        public PLCConfig PLCConfig
        {
            get
            {
                if (plcConfig == null)
                {
                    plcConfig = new PLCConfig(this, LookupTreeItem("TIPC"));
                }
                return plcConfig;
            }
        }

        /// <summary>
        /// A missing node leaves ncConfig null and the property returns null. Because the field
        /// stays null, every later access repeats the lookup. CNCConfig, CAMConfig and LMConfig
        /// behave the same way.
        /// </summary>
        public NCConfig NCConfig
        {
            get
            {
                if (ncConfig == null)
                {
                    ITcSmTreeItem2 ncConfiguration =
                        LookupTreeItem("TINC");
                    if (ncConfiguration == null)
                    {
                        ncConfig = null;
                    }
                    else
                    {
                        ncConfig = new NCConfig(this, ncConfiguration);
                    }
                }
                return ncConfig;
            }
        }

        public CNCConfig CNCConfig
        {
            get
            {
                if (cncConfig == null)
                {
                    ITcSmTreeItem2 cncConfiguration =
                        LookupTreeItem("TICC");
                    if (cncConfiguration == null)
                    {
                        cncConfig = null;
                    }
                    else
                    {
                        cncConfig = new CNCConfig(this, cncConfiguration);
                    }
                }
                return cncConfig;
            }
        }

        public CAMConfig CAMConfig
        {
            get
            {
                if (camConfig == null)
                {
                    ITcSmTreeItem2 camConfiguration =
                        LookupTreeItem("TIAC");
                    if (camConfiguration == null)
                    {
                        camConfig = null;
                    }
                    else
                    {
                        camConfig = new CAMConfig(this, camConfiguration);
                    }
                }
                return camConfig;
            }
        }

        public LMConfig LMConfig
        {
            get
            {
                if (lmConfig == null)
                {
                    ITcSmTreeItem2 lmConfiguration =
                        LookupTreeItem("TILC");
                    if (lmConfiguration == null)
                    {
                        lmConfig = null;
                    }
                    else
                    {
                        lmConfig = new LMConfig(this, lmConfiguration);
                    }
                }
                return lmConfig;
            }
        }

        /// <summary>
        /// Disposes through the shared Dispose(bool), then forces a garbage collection.
        /// </summary>
        public void Close()
        {
            Dispose(true);
            // Garbage collection to release tcSystemManager
            GC.Collect();
        }

        /// <summary>
        /// Close, IDisposable.Dispose and the finalizer all reach this method; it holds a lock on
        /// this instance while it runs.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (this)
            {
                if (isImport)
                {
                    // dispose all active items.
                    IDisposable[] removeKeys = new IDisposable[activeTreeItems.Keys.Count];
                    // The keys are copied to an array first, so the disposal loop does not
                    // enumerate the Hashtable itself. Hashtable key order is unspecified, so the
                    // reverse loop follows this copy, not insertion order.
                    activeTreeItems.Keys.CopyTo(removeKeys, 0);
                    for (int index = removeKeys.Length - 1; index >= 0; index--)
                    {
                        removeKeys[index].Dispose();
                    }
                }
                else
                {
                    // Outside import mode, only the config objects that were actually created are
                    // disposed.
                    if (ioConfig != null)
                    {
                        ioConfig.Dispose();
                    }
                    if (plcConfig != null)
                    {
                        plcConfig.Dispose();
                    }
                    if (ncConfig != null)
                    {
                        ncConfig.Dispose();
                    }
                    if (cncConfig != null)
                    {
                        cncConfig.Dispose();
                    }
                    if (camConfig != null)
                    {
                        camConfig.Dispose();
                    }
                    if (sysConfig != null)
                    {
                        sysConfig.Dispose();
                    }
                    if (lmConfig != null)
                    {
                        lmConfig.Dispose();
                    }
                }

                // Runs in both modes, before the COM object is released.
                parentTreeItemList.Dispose();

                // ReleaseComObject drops the runtime wrapper's reference. The field is then
                // nulled, so the null-checked methods become no-ops afterwards.
                if (tcSystemManager != null && Marshal.IsComObject(tcSystemManager))
                {
                    Marshal.ReleaseComObject(tcSystemManager);
                }
                tcSystemManager = null;
            }
        }

        ~SystemManagerAccess()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Returns the cached item for basePath, or looks it up and caches it. A path that is not
        /// found is not cached, so each later call for it queries COM again.
        /// </summary>
        internal SmTreeItemTc2 LookupParentSmTreeItemTc2(string basePath)
        {
            SmTreeItemTc2 foundItem = parentTreeItemList.Find(basePath);
            if (foundItem == null)
            {
                foundItem = LookupSmTreeItemTc2(basePath);
                if (foundItem != null)
                {
                    parentTreeItemList.Add(foundItem);
                }
            }
            return foundItem;
        }

        internal void ClearParentItemCol()
        {
            parentTreeItemList.Dispose();
        }
    }
}
