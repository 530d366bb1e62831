/*
 * Keeps the single trigger sets that one target scope client holds for a parent trigger group,
 * keyed by handle. Construction picks a group handle and registers the group with the client. The
 * Add methods create channel, time or directory sets. Trigger notifications mark the matching sets
 * released, and image samples on directory sets also forward the image path.
 */
namespace TwinCAT.Scope2.ScopeClient {
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Scope2.Communications;

    internal class SingleTriggerGroup {
        /// <summary>
        /// Static and shared by every instance; it is pre-incremented, so the first generated
        /// handle is 1, and it does not advance when a caller supplies a handle.
        /// </summary>
        private static uint GroupCounter;
        private TriggerGroup parentTriggerGroup;
        private TcAdsSingleScopeClient targetClient;
        /// <summary>
        /// Keyed by each set's Handle; the Add methods use Dictionary.Add, so a duplicate handle
        /// throws ArgumentException.
        /// </summary>
        private Dictionary<uint, TcAdsScopeClientSingleTriggerSet> singleTrigerSets;
        private uint singleGroupHandle;

        internal SingleTriggerGroup(TriggerGroup parent, TcAdsSingleScopeClient targetClient, uint clientHandle) {
            this.singleTrigerSets = new Dictionary<uint, TcAdsScopeClientSingleTriggerSet>();
            this.parentTriggerGroup = parent;
            this.targetClient = targetClient;
            // uint.MaxValue means no handle was given: two groups built that way get 1 and 2,
            // while a group built with 7 keeps 7.
            this.singleGroupHandle = (clientHandle == uint.MaxValue) ? ++GroupCounter : clientHandle;
            // Registers with the client while still in the constructor, so the client knows the
            // group before the caller holds the reference.
            targetClient.AddSingleTriggerGroup(this);
        }

        internal TriggerGroup ParentTriggerGroup {
            get { return this.parentTriggerGroup; }
        }

        internal TcAdsSingleScopeClient TargetClient {
            get { return this.targetClient; }
        }

        internal Dictionary<uint, TcAdsScopeClientSingleTriggerSet> SingleTriggerSets {
            get { return this.singleTrigerSets; }
        }

        public uint SingleGroupHandle {
            get { return this.singleGroupHandle; }
        }

        internal BindSingleTriggerSettings[] SingleSettings {
            get {
                // Only channel sets are included here, which also covers time triggers because
                // AddTimeTriggerSet creates a channel set; a new array is built on every read.
                return this.singleTrigerSets.Values.OfType<TcAdsScopeClientSingleTriggerSet_Channel>()
                    .Select(x => x.BindTriggerSettings).ToArray();
            }
        }

        internal BindSingleDirTriggerSettings[] SingleDirSettings {
            get {
                // Only directory sets are included, as created by the observe-path overload of
                // AddSingleTriggerSet.
                return this.singleTrigerSets.Values.OfType<TcAdsScopeClientSingleTriggerSet_Directory>()
                    .Select(x => x.BindTriggerSettings).ToArray();
            }
        }

        internal TcAdsScopeClientSingleTriggerSet AddSingleTriggerSet(ClientChannel targetChannel, TriggerCombineOptions combineOption, TriggerReleaseOptions releaseOption, double threshold, uint clientHandle) {
            TcAdsScopeClientSingleTriggerSet newTriggerSet = new TcAdsScopeClientSingleTriggerSet_Channel(this, targetChannel, combineOption, releaseOption, threshold, clientHandle);
            this.singleTrigerSets.Add(newTriggerSet.Handle, newTriggerSet);
            return newTriggerSet;
        }

        internal TcAdsScopeClientSingleTriggerSet AddTimeTriggerSet(ClientChannel targetChannel, TriggerCombineOptions combineOption, long interval, uint clientHandle) {
            TcAdsScopeClientSingleTriggerSet newTriggerSet = new TcAdsScopeClientSingleTriggerSet_Channel(this, targetChannel, combineOption, interval, clientHandle);
            this.singleTrigerSets.Add(newTriggerSet.Handle, newTriggerSet);
            return newTriggerSet;
        }

        internal TcAdsScopeClientSingleTriggerSet AddSingleTriggerSet(string observePath, bool includeSubDirectories, uint clientHandle) {
            TcAdsScopeClientSingleTriggerSet_Directory newTriggerSet = new TcAdsScopeClientSingleTriggerSet_Directory(this, observePath, includeSubDirectories, clientHandle);
            this.singleTrigerSets.Add(newTriggerSet.Handle, newTriggerSet);
            return newTriggerSet;
        }

        internal void OnTriggerNotification(TriggerNotificationSample[] triggerNotificationSample) {
            foreach (var item in triggerNotificationSample) {

                // Samples whose handle is not in this group are skipped without error; if a handle
                // repeats, the later sample's time stays.
                if (this.singleTrigerSets.ContainsKey(item.singleTriggerHandle)) {
                    TcAdsScopeClientSingleTriggerSet thisTrigger = this.singleTrigerSets[item.singleTriggerHandle];
                    thisTrigger.ReleaseTime = item.timeStamp;
                    thisTrigger.Released = true;

                    // Only an image sample that hits a directory set forwards its image path; the
                    // set is marked released in either case.
                    if (item is ImageTriggerNotificationSample imageTriggerNotification
                        && thisTrigger is TcAdsScopeClientSingleTriggerSet_Directory directoryTrigger) {
                        directoryTrigger.ReleasedImage(item.timeStamp, imageTriggerNotification.imagePath);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when there is no target client, so callers must handle a null response.
        /// </summary>
        internal GetImageInfoResponse GetImageInfo(string path) {
            if (this.targetClient != null) {
                return this.targetClient.PickImageMetaData(path);
            }

            return null;
        }

        /// <summary>
        /// Takes image info such as GetImageInfo returns and asks the client for the full image;
        /// returns null when there is no client.
        /// </summary>
        internal GetFullImageResponse CopyImage(GetImageInfoResponse imageInfo) {
            if (this.targetClient != null) {
                return this.targetClient.PickImageData(imageInfo);
            }

            return null;
        }
    }
}
