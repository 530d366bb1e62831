using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// The root of a member tree. It gives its members its Namespace (a key of its own, which
    /// also names its undo stack), its ProjectState and its file Version, and receives their
    /// messages and content changes.
    /// </summary>
    [Serializable]
    public abstract class MeasurementProjectBase : MeasurementMemberContainerBase
    {
        public const string VersionAttribute = "Version";

        private static readonly ConcurrentDictionary<string, WeakReference<MeasurementProjectBase>> projects =
            new ConcurrentDictionary<string, WeakReference<MeasurementProjectBase>>();

        /// <summary>
        /// version: the file version this program writes; handleExceptions: whether Errorhandler
        /// reports exceptions of the project's members as messages (else it throws them).
        /// </summary>
        protected MeasurementProjectBase(Version version, bool handleExceptions)
        {
            Version = version;
            HandleExceptions = handleExceptions;
            Register();
        }

        /// <summary>
        /// Copy constructor: a new project (own namespace) with the settings of org.
        /// </summary>
        protected MeasurementProjectBase(MeasurementProjectBase org)
            : base(org)
        {
            Version = org.Version;
            HandleExceptions = org.HandleExceptions;
            Register();
        }

        private void Register()
        {
            string key = Guid.NewGuid().ToString();
            projects[key] = new WeakReference<MeasurementProjectBase>(this);
            Namespace = key;
        }

        /// <summary>
        /// The open project with this namespace, or null.
        /// </summary>
        public static MeasurementProjectBase GetProject(string @namespace)
        {
            if (@namespace != null && projects.TryGetValue(@namespace, out var reference))
            {
                if (reference.TryGetTarget(out var project))
                    return project;
                projects.TryRemove(@namespace, out _);
            }
            return null;
        }

        /// <summary>
        /// Forgets the project (and its undo history); it no longer answers GetProject.
        /// </summary>
        protected void Unregister()
        {
            projects.TryRemove(Namespace, out _);
            UndoRedoManager.Instance.RemoveStack(Namespace);
        }

        [Browsable(false), XmlIgnore]
        public Version Version { get; private set; }

        [Browsable(false), XmlIgnore]
        public bool HandleExceptions { get; set; }

        /// <summary>
        /// Version of the file the project was read from (its own version until then).
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Version FileVersion { get; private set; }

        /// <summary>
        /// Messages of the project and of all its members.
        /// </summary>
        public event EventHandler<MessageEventArgs> ProjectMessage;

        internal void OnMemberMessage(MeasurementMemberBase sender, MessageEventArgs e)
        {
            ProjectMessage?.Invoke(sender, e);
        }

        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
            base.RaiseMessage(message, type);
            ProjectMessage?.Invoke(this, new MessageEventArgs(message, type));
        }

        /// <summary>
        /// The state of the project reaches all members; in the two no-history states the undo
        /// stack records nothing.
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            UndoRedoManager.Instance[Namespace].Enabled = ProjectState != (int)UndoRedoStackEntryType.Runtime_NoHistory
                && ProjectState != (int)UndoRedoStackEntryType.View_NoHistory;
            base.OnProjectStateChanged();
        }

        /// <summary>
        /// A project name unique among the open projects of its class.
        /// </summary>
        public override string CheckName(MeasurementMemberBase member, string name)
        {
            if (member != this)
                return base.CheckName(member, name);
            var taken = new System.Collections.Generic.HashSet<string>(projects.Values
                .Select(r => r.TryGetTarget(out var p) ? p : null)
                .Where(p => p != null && p != this && p.GetType() == GetType()).Select(p => p.Name));
            return UniqueName(name, taken);
        }

        #region Files

        protected override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            if (Version != null)
                writer.WriteAttributeString(VersionAttribute, Version.ToString());
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string version = reader.GetAttribute(VersionAttribute);
            FileVersion = Version.TryParse(version, out var v) ? v : Version;
        }

        /// <summary>
        /// Reads the project into itself: its members are replaced by those of the file; a file
        /// of another version is converted by UpdateVersion; the loaded project has no history.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            RemoveMemberRange(subMember.ToArray());
            base.ReadXml(reader);
        }

        protected override void RefreshAfterLoad()
        {
            base.RefreshAfterLoad();
            if (FileVersion != null && Version != null && FileVersion != Version)
                UpdateVersion(Version, FileVersion);
            OnPropertyAttributesChanged();
            UndoRedoManager.Instance[Namespace].Clear();
        }

        #endregion

        public void Undo(int count = 1)
        {
            UndoRedoManager.Instance[Namespace].Undo(count);
        }

        public void Redo(int count = 1)
        {
            UndoRedoManager.Instance[Namespace].Redo(count);
        }
    }
}
