/*
 * Handles a scope project's teardown, its observers of member-tree changes and its product-level
 * and license checks. Dispose unregisters the project from the shared project table, questioner
 * registry and undo/redo manager. Member-content observers are kept in a keyed collection, and the
 * project subscribes to its container tree only while at least one observer is registered. Each
 * tree change is turned into XML strings for added members and Guids for removed ones, and passed
 * to every observer. The ValidateFeature overloads throw InvalidProductLevelException, listing the
 * accepted levels, when the current level is not among them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.IoT.Communication;
using TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Services;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract partial class ScopeProjectBase : MeasurementProjectBase, IScopeMember, IDisposable
    {
        static bool _UseUserSettings = true;
        static bool _InitUserSettings = false;
        /// <summary>
        /// Lock object shared by all instances of the class, since it is static.
        /// </summary>
        static object ApplicationInfoServiceSyncRoot = new object();
        // added for suppressing unknown type messages
        static string[] _SuppressUnknownTypeMessageType =
            new string[]
            {
                "MarkerControlRowM",
                "ColumnElementM"
            };

        static readonly object productLevelLock = new object(); //To Make ProductLevel thread safe
        static string _testMode = "DefaultTest";
        static string _validationMode = "Default";

        /// <summary>
        /// Returns as soon as any entry in requiredLevel equals currentLevel. Otherwise it throws,
        /// with the accepted levels quoted and joined without separators, e.g. two levels A and B
        /// give "'A''B'". An empty requiredLevel always throws.
        /// </summary>
        private static void ValidateFeature(string FeatureName, ScopeServerProductLevel currentLevel, ScopeServerProductLevel[] requiredLevel)
        {
            foreach (ScopeServerProductLevel scopeProductLevel in requiredLevel)
            {
                if (scopeProductLevel == currentLevel)
                    return;
            }
            string currenLevelString = currentLevel.ToString();
            string requiredLevelString = "";
            foreach (ScopeServerProductLevel productLevel in requiredLevel)
                requiredLevelString = requiredLevelString + (string.Format("'{0}'", (object)productLevel));
            throw new InvalidProductLevelException(currenLevelString, requiredLevelString, FeatureName);
        }

        public static ScopeLicense GetScopeLicense()
        {
            // Reads the cached static level. When it is still NONE, SetProductLevel is called and
            // its return value is used for the mapping.
            Scope2ProductLevel _productLevel = ScopeProjectBase.productLevel;
            if (_productLevel == Scope2ProductLevel.NONE)
                _productLevel = SetProductLevel();
            switch (_productLevel)
            {
                case Scope2ProductLevel.BASE:
                    return ScopeLicense.Base;
                case Scope2ProductLevel.PROFESSIONAL_TRIAL:
                    return ScopeLicense.ProfessionalTrial;
                case Scope2ProductLevel.PROFESSIONAL:
                    return ScopeLicense.Professional;
                // Any level other than the three mapped ones, NONE included, yields
                // ScopeLicense.None.
                default:
                    return ScopeLicense.None;
            }
        }

        [Browsable(false)]
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls harmless. The cleanup runs for both disposing values,
            // so a finalizer call unregisters the project too.
            if (!this.disposed)
            {
                this.DestroyIcon(true);
                ProjectTable.Instance[this.Namespace] = (ScopeProject)null;
                // This registry is keyed by the ScopeProject type rather than by namespace, so the
                // entry is cleared for that type as a whole.
                QuestionerManager.Instance[typeof(ScopeProject)] = (Questioner)null;
                UndoRedoManager.Instance.RemoveStack(this.Namespace);
            }
            this.disposed = true;
        }

        ~ScopeProjectBase()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Stops the finalizer from calling Dispose(false) again on an object already disposed.
            GC.SuppressFinalize((object)this);
        }
        #region Observer
        public void ClearAllHandler()
        {
            ClearMemberContentChangedHandler();
            ClearElementUpdateHandler();
            ClearDataChangeHandler();
        }

        void ClearMemberContentChangedHandler()
        {
            // Only unsubscribes when observers exist, so a tree that was never subscribed is not
            // walked.
            if (_MemberContentChangedHandler.Count > 0)
            {
                _MemberContentChangedHandler.Clear();
                RemoveMemberContentChangedHandler();
            }
        }

        public int AddMemberContentChangedHandler(MemberContentChangedHandler handler)
        {
            // The first observer triggers the recursive subscription to the whole member tree.
            // Later observers only add a key.
            if (_MemberContentChangedHandler.Count == 0)
            {
                AddMemberContentChangedHandler();
            }

            // Returns a new key taken from the incremented index. The caller must keep this key to
            // remove the observer later.
            return _MemberContentChangedHandler.AddIncrementedKey<MemberContentChangedHandler>(ref _MemberContentChangedHandlerIndex, handler);
        }

        public void RemoveMemberContentChangedHandler(int handlerIdx)
        {
            // An unknown key is ignored. Removing the last observer unsubscribes the whole tree.
            if (_MemberContentChangedHandler.TryRemove(handlerIdx))
            {
                if (_MemberContentChangedHandler.Count == 0)
                {
                    RemoveMemberContentChangedHandler();
                }
            }
        }

        void AddMemberContentChangedHandler()
        {
            AddContentChangedInMember(this);
        }

        void RemoveMemberContentChangedHandler()
        {
            RemoveContentChangedInMember(this);
        }

        void MemberContentChangedHandler(Object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            List<string> addedMemberXmlList = new List<string>();
            List<Guid> removedMemberGuidList = new List<Guid>();
            // TriggerReleaseInfo members are left out of both the added and removed lists.
            foreach (var member in e.Added.Where(x => (x is TriggerReleaseInfo != true)))
            {
                var container = member as MeasurementMemberContainerBase;
                if (container != null)
                {
                    // Newly added containers are subscribed recursively, so changes inside them
                    // are also reported later.
                    AddContentChangedInMember(container);
                }
                addedMemberXmlList.Add(member.WriteToString());
            }
            foreach (var member in e.Removed.Where(x => (x is TriggerReleaseInfo != true)))
            {
                var container = member as MeasurementMemberContainerBase;
                if (container != null)
                {
                    // Removed containers are unsubscribed recursively, so their tree stops raising
                    // this handler.
                    RemoveContentChangedInMember(container);
                }
                removedMemberGuidList.Add(member.Guid);
            }
            // Iterates over a snapshot, so an observer may add or remove observers during the
            // callback. Every observer receives the same lists and the Guid of the sending member.
            foreach (MemberContentChangedHandler del in _MemberContentChangedHandler.Values.ToList())
            {
                del(this, new ScopeProjectObserver.MemberContentChangedEventArgs((sender as MeasurementMemberBase).Guid, addedMemberXmlList, removedMemberGuidList));
            }
        }

        void AddContentChangedInMember(MeasurementMemberContainerBase member)
        {
            member.MemberContentChanged += MemberContentChangedHandler;
            // Only sub-members that are containers are descended into, since only they raise
            // MemberContentChanged.
            foreach (var subMember in member.SubMember.OfType<MeasurementMemberContainerBase>())
            {
                AddContentChangedInMember(subMember);
            }
        }

        void RemoveContentChangedInMember(MeasurementMemberContainerBase member)
        {
            member.MemberContentChanged -= MemberContentChangedHandler;
            foreach (var subMember in member.SubMember.OfType<MeasurementMemberContainerBase>())
            {
                RemoveContentChangedInMember(subMember);
            }
        }

        /// <summary>
        /// The base class keeps no element-update observers and returns -1. Derived classes
        /// override this group of methods.
        /// </summary>
        public virtual int AddElementUpdateHandler(ElementUpdateHandler handler)
        {
            return -1;
        }

        public virtual void RemoveElementUpdateHandler(int handlerIdx)
        {
        }

        protected virtual void ClearElementUpdateHandler()
        {
        }

        /// <summary>
        /// Same pattern as the element-update group: -1 and no storage in the base class.
        /// </summary>
        public virtual int AddDataChangeHandler(DataChangeHandler handler)
        {
            return -1;
        }

        public virtual void RemoveDataChangeHandler(int handlerIdx)
        {
        }

        protected virtual void ClearDataChangeHandler()
        {
        }
        #endregion
        #region Checking methods
        class NameChecker
        {
            Type baseType;

            public NameChecker(Type baseType)
            {
                this.baseType = baseType;
            }

            internal bool ContinueNameCheck(MeasurementMemberContainerBase container, int level)
            {
                // Event charts end the check, comment groups always continue it. Any other
                // container continues unless TypeHelper.IsBaseTypeOf relates its type to baseType.
                if (container is EventChart)
                    return false;
                if (container is CommentGroup)
                    return true;
                return !TypeHelper.IsBaseTypeOf(container.GetType(), this.baseType);
            }
        }

        /// <summary>
        /// Four fixed entries, each pairing a Guid with a code string.
        /// </summary>
        protected static readonly TwinCAT.Services.FunctionLicenseInfo[] ScopeFunctionLicenseInfos = new TwinCAT.Services.FunctionLicenseInfo[]
        {
            new TwinCAT.Services.FunctionLicenseInfo(new Guid("3DDCAB25-BF0E-412C-A721-DC77C1B8099C"), "TF3300"),
            new TwinCAT.Services.FunctionLicenseInfo(new Guid("4989A799-AEEA-4FEE-88EF-666B99EEFB45"), "TE1301"),
            new TwinCAT.Services.FunctionLicenseInfo(new Guid("83332D4C-05C6-41B2-A67D-BB73AC3F1C90"), "TE1302"),
            new TwinCAT.Services.FunctionLicenseInfo(new Guid("27326EE5-AB30-4084-B15B-8CCA96CCBF0B"), "TF2300"),
        };
        #endregion Checking methods

        #region sub

        private static void ValidateFeature(string FeatureName, Scope2ProductLevel currentLevel, Scope2ProductLevel[] requiredLevel)
        {
            foreach (Scope2ProductLevel scope2ProductLevel in requiredLevel)
            {
                if (scope2ProductLevel == currentLevel)
                    return;
            }
            string currenLevelString = currentLevel.ToString();
            string requiredLevelString = "";
            foreach (Scope2ProductLevel productLevel in requiredLevel)
            {
                // Levels ordered below BASE are left out of the message text. They still count as
                // a match in the first loop.
                if (productLevel >= Scope2ProductLevel.BASE)
                    requiredLevelString = requiredLevelString + string.Format("'{0}'", (object)productLevel);
            }
            throw new InvalidProductLevelException(currenLevelString, requiredLevelString, FeatureName);
        }
        #endregion sub

        private static object _MultiSelectListSyncRoot = new object();

        /// <summary>
        /// Static, so this single list is shared by every project. Access is paired with
        /// _MultiSelectListSyncRoot.
        /// </summary>
        private static List<MeasurementMemberBase> _MultiSelectList = new List<MeasurementMemberBase>();
    }
}
