/*
 * Holds per-project property data in one shared store, keyed by project Guid. Each project owns a
 * ProjectCollection that pairs a ParameterCollection, holding double, int, text and Vector values,
 * with a map from names to weak object references. A project must be registered through
 * AddNewProject or RenameProject before any parameter or object call. Every accessor finds the
 * project through ProjColl, which throws for unknown Guids. The typed getters and setters just
 * forward to that project's ParameterCollection.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Systems {
    public class PropertyStorage {
        private static PropertyStorage instance;
        private Dictionary<Guid, ProjectCollection> storage;

        private PropertyStorage() {
            this.storage = new Dictionary<Guid, ProjectCollection>();
        }

        internal class ProjectCollection {
            internal ParameterCollection Parameter;
            /// <summary>
            /// Values are weak references, so stored objects can still be garbage-collected. A null
            /// value marks a name declared by AddObjectParameterDefinition but never set.
            /// </summary>
            internal Dictionary<String, WeakReference<object>> ObjectDict;

            internal ProjectCollection() {
                this.Parameter = new ParameterCollection();
                this.ObjectDict = new Dictionary<string, WeakReference<object>>();
            }
        }

        /// <summary>
        /// The instance is created on first access, and later reads return that same instance, so
        /// all callers share one storage dictionary.
        /// </summary>
        public static PropertyStorage Instance {
            get {
                if (PropertyStorage.instance == null) {
                    PropertyStorage.instance = new PropertyStorage();
                }
                return PropertyStorage.instance;
            }
        }

        #region PropertyStorage API

        public void AddNewProject(Guid projGuid) {
            // Dictionary.Add throws ArgumentException for a Guid that is already registered, so
            // adding a project twice fails rather than resetting its data.
            storage.Add(projGuid, new ProjectCollection());
        }

        public void RemoveProject(Guid projGuid) {
            if (storage.ContainsKey(projGuid)) {
                storage.Remove(projGuid);
            }
        }

        /// <summary>
        /// Replaces an existing (ProjectGuid, ProjectCollection) by its new ProjectGuid
        /// If the method does not contain an existing pair, it creates a new (ProjectGuid, ProjectCollection) pair 
        /// If the new ProjectGuid exist the corresponding ProjectCollection is replaced by the ProjectCollection of oldGuid.
        /// Therefor the ProjectsCollection of NewGuid is removed!
        /// </summary>
        /// <param name="oldGuid"></param>
        /// <param name="newGuid"></param>
        public void RenameProject(Guid oldGuid, Guid newGuid) {
            ProjectCollection projColl = null;
            if(!storage.TryGetValue(oldGuid, out projColl)) {
                AddNewProject(newGuid);
                return;
            }
            // This check follows the lookup so that renaming an existing project to its own Guid
            // leaves its collection untouched, instead of storing it and then removing it.
            if (oldGuid == newGuid) {
                return;
            }

            ProjectCollection collOfNewGuild = null; 
            if (storage.TryGetValue(newGuid, out collOfNewGuild)) {
                storage[newGuid] = projColl;
            }
            else {
                storage.Add(newGuid, projColl);
            }
            // Removal runs last. The collection is already stored under newGuid by this point, so
            // only the old key disappears.
            RemoveProject(oldGuid);
        }

        public IReadOnlyList<Guid> ProjectGuids {
            get {
                // Returns a copied list, so later adds or removals do not change a list already
                // handed out.
                return storage.Keys.ToList<Guid>();
            }
        }

        private ProjectCollection ProjColl(Guid projGuid) {
            ProjectCollection projColl = null;
            if (!storage.TryGetValue(projGuid, out projColl)) {
                // No message is attached, so callers see only the exception type for an unknown
                // project Guid.
                throw new KeyNotFoundException();
            }
            return projColl;
        }

        private ParameterCollection ParamColl(Guid projGuid) {
            return ProjColl(projGuid).Parameter;
        }

        public void AddParameterDefinition(Guid projGuid, ParameterDefinition paramDef) {
            ParamColl(projGuid).AddParameter(paramDef);
        }

        public void AddObjectParameterDefinition(Guid projGuid, string propName) {
            ProjectCollection projColl = ProjColl(projGuid);
            // A name already used by a typed parameter or an object entry is ignored, so repeated
            // calls leave existing entries as they are.
            if (!projColl.Parameter.HasParameter(propName) && !projColl.ObjectDict.ContainsKey(propName)) {
                projColl.ObjectDict.Add(propName, null);
            }
        }

        public void SetParameter(Guid projGuid, string propName, double val) {
            ParamColl(projGuid).SetParameter(propName, val);
        }

        public double GetParameter(Guid projGuid, string propName) {
            return ParamColl(projGuid).GetParameter(propName);
        }

        public void SetIntParameter(Guid projGuid, string propName, int val) {
            ParamColl(projGuid).SetIntParameter(propName, val);
        }

        public int GetIntParameter(Guid projGuid, string propName) {
            return ParamColl(projGuid).GetIntParameter(propName);
        }

        public void SetTextParameter(Guid projGuid, string propName, string val) {
            ParamColl(projGuid).SetTextParameter(propName, val);
        }

        public string GetTextParameter(Guid projGuid, string propName) {
            return ParamColl(projGuid).GetTextParameter(propName);
        }

        public void SetVectorParameter(Guid projGuid, string propName, Vector val) {
            ParamColl(projGuid).SetVectorParameter(propName, val);
        }

        public Vector GetVectorParameter(Guid projGuid, string propName) {
            return ParamColl(projGuid).GetVectorParameter(propName);
        }

        public void SetObject(Guid projGuid, string propName, object val) {
            // The indexer adds or overwrites, so no prior AddObjectParameterDefinition call is
            // needed. Only a weak reference to val is kept.
            ProjColl(projGuid).ObjectDict[propName] = new WeakReference<object>(val);
        }
        
        public object GetObject(Guid projGuid, string propName) {
            // The indexer throws KeyNotFoundException for a name that was never declared or set.
            WeakReference<object> wRef = ProjColl(projGuid).ObjectDict[propName];
            object res;
            // Null is returned both for a declared-but-unset name and for an object that has
            // already been collected.
            if (wRef != null && wRef.TryGetTarget(out res)) {
                return res;
            }
           return null;
        }
         #endregion PropertyStorage API
    }
}
