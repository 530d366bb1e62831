/*
 * Lazily created single pool that loads EtherCAT XML files through XmlUtil and keeps the results
 * in memory. The TC2 and TC3 cache properties reload their file whenever its last-write time no
 * longer matches the time stamped on the loaded object. The TC3 property also reloads when the
 * path itself has changed. Description, dictionary, diagnostic and module files are deserialized
 * once per path string and then served from dictionaries. SetESIFilesLocation builds a summary
 * cache of a folder of ESI files, reusing the cache file on disk when every folder file still
 * matches it and otherwise writing a new one. The path setters only store strings, so they should
 * run before the matching cache property is read, or the TcRegistry defaults are used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcBaseData
{
    /// <summary>
    /// Pool that caches <see cref="EtherCATCache"/> content.
    /// </summary>
    public class EtherCATDevicePool
    {
        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static EtherCATDevicePool Instance
        {
            get
            {
                // The pool is created on the first read of Instance. Because the constructor is
                // private, this property is the only way to obtain a pool.
                if (instance == null)
                {
                    instance = new EtherCATDevicePool();
                }
                return instance;
            }
        }

        /// <summary>
        /// Sets the ethercat cache TC2 file location.
        /// </summary>
        /// <param name="cachePathTc2">Location of cache file.</param>
        public void SetEtherCATCacheTc2Path(string cachePathTc2)
        {
            // Only the path is stored and the loaded cache is kept. EtherCATCacheTc2 then swaps to
            // the new file only if that file's write time differs from the ModifiedDate of the
            // object already loaded.
            this.cachePathTc2 = cachePathTc2;
        }

        /// <summary>
        /// Returns the TC2 cache path.
        /// </summary>
        /// <returns>The cache path.</returns>
        public string GetEtherCATCacheTc2Path()
        {
            return this.cachePathTc2;
        }

        /// <summary>
        /// Gets the <see cref="EtherCATCacheTc2"/>.
        /// </summary>
        public EtherCATCache EtherCATCacheTc2
        {
            get
            {
                // A reload happens when nothing is cached yet or when the file's write time has
                // moved. A missing file makes GetLastWriteTime return the 1601 placeholder time,
                // which never matches, so the getter retries the load and yields null on every
                // read.
                if (this.etherCatCacheTc2 == null || ((this.etherCatCacheTc2.ModifiedDate != File.GetLastWriteTime(this.cachePathTc2))))
                {
                    this.etherCatCacheTc2 = this.GetEtherCATCacheTc(this.cachePathTc2);
                }
                return this.etherCatCacheTc2;
            }
        }

        /// <summary>
        /// Sets the ethercat cache TC3 file location.
        /// </summary>
        /// <param name="cachePathTc3">Location of cache file.</param>
        public void SetEtherCATCacheTc3Path(string cachePathTc3)
        {
            this.cachePathTc3 = cachePathTc3;
        }

        /// <summary>
        /// Returns the TC3 cache path.
        /// </summary>
        /// <returns>The cache path.</returns>
        public string GetEtherCATCacheTc3Path()
        {
            return this.cachePathTc3;
        }

        /// <summary>
        /// Gets the <see cref="EtherCATCacheTc3"/>.
        /// </summary>
        public EtherCATCache EtherCATCacheTc3
        {
            get
            {
                // Unlike TC2, FullPath is also compared. Changing the path with
                // SetEtherCATCacheTc3Path therefore forces a reload even if both files share a
                // write time.
                if (this.etherCatCacheTc3 == null || this.etherCatCacheTc3.FullPath != cachePathTc3 || ((this.etherCatCacheTc3.ModifiedDate != File.GetLastWriteTime(this.cachePathTc3))))
                {
                    this.etherCatCacheTc3 = this.GetEtherCATCacheTc(this.cachePathTc3);
                }
                return this.etherCatCacheTc3;
            }
        }

        /// <summary>
        /// Returns null when the file is absent or deserialization yields null. Otherwise it stamps
        /// FullPath and ModifiedDate, which the getters and SetESIFilesLocation compare against the
        /// file on disk.
        /// </summary>
        private EtherCATCache GetEtherCATCacheTc(string cachePath)
        {
            EtherCATCache etherCATCache = null;
            if (File.Exists(cachePath))
            {
                etherCATCache = (EtherCATCache)XmlUtil.DeserializeXmlFile(cachePath, typeof(EtherCATCache), false);
                if (etherCATCache != null)
                {
                    etherCATCache.FullPath = cachePath;
                    // The stamp is taken after reading, so a file rewritten during the read has a
                    // newer time and is reloaded on the next access.
                    etherCATCache.ModifiedDate = File.GetLastWriteTime(cachePath);
                }
            }
            return etherCATCache;
        }

        /// <summary>
        /// Gets the <see cref="EtherCATInfo"/> for the given description file.
        /// </summary>
        /// <param name="drvDescripFilePath">Path of the description file.</param>
        /// <returns>The <see cref="EtherCATInfo"/> or null.</returns>
        public EtherCATInfo GetEtherCATInfo(string drvDescripFilePath)
        {
            EtherCATInfo info = null;
            // Entries are keyed by the exact path string, so two spellings of one file load it
            // twice. Entries are never refreshed when the file changes, and a null result is not
            // stored, so a failed load is retried on each call.
            if (!this.dicDescriptionFilePathEtherCATInfo.TryGetValue(drvDescripFilePath, out info))
            {
                info = (EtherCATInfo)XmlUtil.DeserializeXmlFile(drvDescripFilePath, typeof(EtherCATInfo), true);
                if (info != null)
                {
                    this.dicDescriptionFilePathEtherCATInfo.Add(drvDescripFilePath, info);
                }
            }
            return info;
        }

        /// <summary>
        /// Gets the <see cref="EtherCATDict"/> for the given description file.
        /// </summary>
        /// <param name="dictFilePath">Path of the dictionary file.</param>
        /// <returns>The <see cref="EtherCATDict"/> or null.</returns>
        public EtherCATDict GetEtherCATDict(string dictFilePath)
        {
            EtherCATDict dict = null;
            // Same per-path caching as GetEtherCATInfo: the first successful load is kept for the
            // life of the pool, and failures are not remembered.
            if (!this.dicDictFilePathEtherCATDict.TryGetValue(dictFilePath, out dict))
            {
                dict = (EtherCATDict)XmlUtil.DeserializeXmlFile(dictFilePath, typeof(EtherCATDict), true);
                if (dict != null)
                {
                    this.dicDictFilePathEtherCATDict.Add(dictFilePath, dict);
                }
            }
            return dict;
        }

        /// <summary>
        /// Gets the <see cref="EtherCATDiag"/> for the given description file.
        /// </summary>
        /// <param name="diagFilePath">Path of the diagnostic file.</param>
        /// <returns>The <see cref="EtherCATDiag"/> or null.</returns>
        public EtherCATDiag GetEtherCATDiag(string diagFilePath)
        {
            EtherCATDiag diag = null;
            // Same per-path caching as GetEtherCATInfo. Only non-null results are added, so Add
            // cannot hit an existing key here.
            if (!this.dicDiagFilePathEtherCATDiag.TryGetValue(diagFilePath, out diag))
            {
                diag = (EtherCATDiag)XmlUtil.DeserializeXmlFile(diagFilePath, typeof(EtherCATDiag), true);
                if (diag != null)
                {
                    this.dicDiagFilePathEtherCATDiag.Add(diagFilePath, diag);
                }
            }
            return diag;
        }

        /// <summary>
        /// Gets the <see cref="EtherCATModule"/> for the given device module file.
        /// </summary>
        /// <param name="moduleFilePath">Path of the module file.</param>
        /// <returns>The <see cref="EtherCATModule"/> or null.</returns>
        public EtherCATModule GetEtherCATModule(string moduleFilePath)
        {
            EtherCATModule mod = null;
            // Module files use their own dictionary, so the same path can be cached separately as
            // a module and as a dictionary.
            if (!this.dicDictFilePathEtherCATModule.TryGetValue(moduleFilePath, out mod))
            {
                mod = (EtherCATModule)XmlUtil.DeserializeXmlFile(moduleFilePath, typeof(EtherCATModule), true);
                if (mod != null)
                {
                    this.dicDictFilePathEtherCATModule.Add(moduleFilePath, mod);
                }
            }
            return mod;
        }

        /// <summary>
        /// Only SetESIFilesLocation assigns this property. It stays null, or keeps its previous
        /// value, whenever that method returns early.
        /// </summary>
        public EtherCATCache EtherCatCacheENI { get; private set; }

        /// <summary>
        /// Folder containing the ESI Files.
        /// </summary>
        /// <param name="esiFilesFolder">Path to the device description files.</param>
        /// <param name="cacheFilePath">Path of the EtherCatCacheENI.xml file.</param>
        public void SetESIFilesLocation(string esiFilesFolder, string cacheFilePath)
        {
            DirectoryInfo di = new DirectoryInfo(esiFilesFolder);
            // A missing folder or an empty cache path leaves EtherCatCacheENI untouched and writes
            // nothing.
            if(!di.Exists || string.IsNullOrEmpty(cacheFilePath))
            {
                return;
            }
            // Only .xml files directly in the folder are considered; subfolders are not searched.
            FileInfo[] files = di.GetFiles("*.xml");
            if(files == null || files.Length == 0)
            {
                return;
            }
            EtherCATCache eniCache = GetEtherCATCacheTc(cacheFilePath);
            bool forceNew = eniCache == null;
            if(eniCache != null)
            {
                // A differing count means a file was added or removed, so the entries need not be
                // compared one by one.
                if(files.Length != eniCache.Files.Length)
                {
                    forceNew = true;
                }
                else
                {
                    foreach (FileInfo fileInfo in files)
                    {
                        // Each folder file must match an entry by full path and by write time
                        // formatted with "g", the culture's short date and short time. This gives
                        // minute resolution: edits at 10:15:30 and 10:15:50 give the same string,
                        // so the second edit keeps the old cache. A change of culture makes every
                        // entry mismatch.
                        if(eniCache.Files.FirstOrDefault(f => { return f.Path == fileInfo.FullName && f.Modified == File.GetLastWriteTime(fileInfo.FullName).ToString("g"); }) == null)
                        {
                            forceNew = true;
                            break;
                        }
                    }
                }
            }
            if(!forceNew)
            {
                // The cache read from disk is reused as is, already stamped with FullPath and
                // ModifiedDate by GetEtherCATCacheTc.
                EtherCatCacheENI = eniCache;
            }
            if (forceNew && files != null && files.Length > 0)
            {
                // The property is replaced before the files are parsed, so it points at the new,
                // still empty cache while the loop runs.
                EtherCatCacheENI = new EtherCATCache();
                List<EtherCATCacheFile> cachedFiles = new List<EtherCATCacheFile>();
                foreach (FileInfo fileInfo in files)
                {
                    // Each ESI file is fully deserialized, but files that yield null are skipped
                    // and get no entry in the cache.
                    EtherCATInfo esi = (EtherCATInfo)XmlUtil.DeserializeXmlFile(fileInfo.FullName, typeof(EtherCATInfo), true);

                    if (esi != null)
                    {
                        EtherCATCacheFile cachedFile = new EtherCATCacheFile();
                        cachedFile.Path = fileInfo.FullName;
                        cachedFile.Modified = File.GetLastWriteTime(fileInfo.FullName).ToString("g");
                        // Only a summary is stored: vendor id and names, group headers, and per
                        // device its physics, type, hide types, sub devices, name and group type.
                        // No other ESI content is copied.
                        cachedFile.Vendor = new VendorType() { Id = esi.Vendor.Id, Name = (esi.Vendor.Name != null) ? Extra.CloneNameTypes(esi.Vendor.Name): null };
                        
                        cachedFile.Descriptions = new EtherCATInfoDescriptions();
                        // When the groups array is null or empty, Descriptions.Groups stays unset
                        // in the cached copy.
                        if (esi.Descriptions.Groups != null && esi.Descriptions.Groups.Length > 0)
                        {
                            List<EtherCATInfoDescriptionsGroup> cachedGroups = new List<EtherCATInfoDescriptionsGroup>();
                            for (int i = 0; i < esi.Descriptions.Groups.Length; i++)
                            {
                                EtherCATInfoDescriptionsGroup group = esi.Descriptions.Groups[i];
                                EtherCATInfoDescriptionsGroup cachedGroup = new EtherCATInfoDescriptionsGroup() { SortOrder = group.SortOrder, Type = group.Type, Name = (group.Name != null) ? Extra.CloneNameTypes(group.Name) : null, ParentGroup = group.ParentGroup };
                                cachedGroups.Add(cachedGroup);
                            }
                            cachedFile.Descriptions.Groups = cachedGroups.ToArray();
                        }

                        if (esi.Descriptions.Devices != null)
                        {
                            List<EtherCATInfoDescriptionsDevice> cachedDevices = new List<EtherCATInfoDescriptionsDevice>();
                            foreach (EtherCATInfoDescriptionsDevice device in esi.Descriptions.Devices)
                            {
                                EtherCATInfoDescriptionsDevice cachedDevice = new EtherCATInfoDescriptionsDevice();
                                cachedDevice.Physics = device.Physics;
                                // Type is dereferenced without a null check, so every device in an
                                // ESI file must carry a Type element.
                                cachedDevice.Type = device.Type.Clone();
                                // Hide types and sub devices are copied only when present, so
                                // their arrays stay null in the cache rather than becoming empty.
                                if (device.HideType != null && device.HideType.Length > 0)
                                {
                                    List<DeviceTypeHideType> hideTypes = new List<DeviceTypeHideType>();
                                    foreach (DeviceTypeHideType item in device.HideType)
                                    {
                                        hideTypes.Add(item.Clone());

                                    }
                                    cachedDevice.HideType = hideTypes.ToArray();
                                }
                                if (device.SubDevice != null && device.SubDevice.Length > 0)
                                {
                                    List<DeviceTypeSubDevice> subdevices = new List<DeviceTypeSubDevice>();
                                    foreach (DeviceTypeSubDevice item in device.SubDevice)
                                    {
                                        subdevices.Add(item.Clone());
                                    }
                                    cachedDevice.SubDevice = subdevices.ToArray();
                                }
                                // Unlike the vendor and group names, the device name is passed to
                                // CloneNameTypes without a null check.
                                cachedDevice.Name = Extra.CloneNameTypes(device.Name);
                                cachedDevice.GroupType = device.GroupType;
                                cachedDevices.Add(cachedDevice);
                            }
                            cachedFile.Descriptions.Devices = cachedDevices.ToArray();
                        }

                        cachedFiles.Add(cachedFile);
                    }

                }
                EtherCatCacheENI.Files = cachedFiles.ToArray();
                // The new summary is written over cacheFilePath, replacing any older cache file.
                XmlUtil.SerializeXmlFile(EtherCatCacheENI, cacheFilePath, null);
                EtherCatCacheENI.FullPath = cacheFilePath;
                // The stamp is read after writing, so it matches the file just produced for later
                // staleness checks.
                EtherCatCacheENI.ModifiedDate = File.GetLastWriteTime(cacheFilePath);
            }
        }

        /// <summary>
        /// Holds the single pool created by Instance.
        /// </summary>
        private static EtherCATDevicePool instance = null;

        /// <summary>
        /// Last loaded TC2 and TC3 caches. Each stays null until its property is first read with an
        /// existing, readable file.
        /// </summary>
        private EtherCATCache etherCatCacheTc2 = null;
        private EtherCATCache etherCatCacheTc3 = null;

        /// <summary>
        /// Default paths come from TcRegistry when the pool is constructed; the setters replace
        /// them later.
        /// </summary>
        private string cachePathTc2 = TcRegistry.EtherCATCachePathTc2;
        private string cachePathTc3 = TcRegistry.DefaultEtherCATCachePathTc3;

        /// <summary>
        /// Per-path stores that grow for the life of the pool; nothing removes an entry.
        /// </summary>
        private Dictionary<string, EtherCATInfo> dicDescriptionFilePathEtherCATInfo = new Dictionary<string, EtherCATInfo>();
        private Dictionary<string, EtherCATDict> dicDictFilePathEtherCATDict = new Dictionary<string, EtherCATDict>();
        private Dictionary<string, EtherCATDiag> dicDiagFilePathEtherCATDiag = new Dictionary<string, EtherCATDiag>();
        private Dictionary<string, EtherCATModule> dicDictFilePathEtherCATModule = new Dictionary<string, EtherCATModule>();

        private EtherCATDevicePool()
        {

        }
    }
}
