using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// A member of a measurement project: named, identified by a Guid, with undoable properties
    /// whose changes are validated, announced and recorded in the undo stack of its Namespace
    /// (the project it belongs to; "Empty" while it belongs to none).
    /// </summary>
    [Serializable]
    public abstract partial class MeasurementMemberBase : INotifyPropertyChanged, INotifyPropertyChanging, IEnvironmentSettings, ICloneable
    {
        public const string EmptyNamespace = "Empty";

        private Guid guid = Guid.NewGuid();
        private string name;
        private string title;
        private string comment = string.Empty;
        private Color displayColor = Color.Empty;
        private Icon icon;
        private int sortPriority;
        private int projectState;
        private string memberNamespace = EmptyNamespace;
        private string suffix = string.Empty;
        private string filePath = string.Empty;
        private bool isFileBased;
        private bool unsavedChanges;
        private bool itemIsRemoveable = true;
        private HierarchyVisibility vsHierarchySettings = HierarchyVisibility.Visible;

        /// <summary>True while the member reads itself from XML.</summary>
        [NonSerialized]
        protected bool onReadXML;

        /// <summary>True while the member is filled as a copy of another.</summary>
        [NonSerialized]
        protected bool isCloning;

        protected MeasurementMemberBase()
        {
            name = GetType().Name;
        }

        /// <summary>
        /// Copy constructor: a new member (own Guid, no project) with the settings of org.
        /// </summary>
        protected MeasurementMemberBase(MeasurementMemberBase org)
            : this()
        {
            if (org == null)
                return;
            SetIsCloning(true);
            try
            {
                _SetCopy(org);
            }
            finally
            {
                SetIsCloning(false);
            }
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler<ValidatingEventArgs> NameValidating;
        public event EventHandler NameChanged;
        public event EventHandler<ValidatingEventArgs> TitleValidating;
        public event EventHandler TitleChanged;
        public event EventHandler CommentChanged;
        public event EventHandler<ValidatingEventArgs> DisplayColorValidating;
        public event EventHandler DisplayColorChanged;
        public event EventHandler<ValidatingEventArgs> SortPriorityValidating;
        public event EventHandler SortPriorityChanged;
        public event EventHandler IconChanged;
        public event EventHandler ProjectStateChanged;
        public event EventHandler FilePathChanged;
        public event EventHandler NamespaceChanged;
        public event EventHandler UnsavedChangesChanged;
        public event EventHandler<MessageEventArgs> MessageEvent;

        #endregion

        #region Properties

        [Browsable(false), ReadOnly(true)]
        public Guid Guid
        {
            get { return guid; }
            set
            {
                if (guid != value)
                {
                    RaisePropertyChanging(nameof(Guid));
                    guid = value;
                    RaisePropertyChanged(nameof(Guid), false);
                }
            }
        }

        [Category("Common")]
        public virtual string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;
                if (!OnNameValidating(value))
                    return;
                Change(nameof(Name), name, value, v =>
                {
                    OnBeforeNameChanged();
                    name = v;
                    OnNameChanged();
                });
            }
        }

        /// <summary>
        /// The text shown for the member; its Name until a title of its own is set.
        /// </summary>
        [Category("Common")]
        public virtual string Title
        {
            get { return title ?? Name; }
            set
            {
                if (title == value)
                    return;
                if (!OnTitleValidating(value))
                    return;
                Change(nameof(Title), title, value, v =>
                {
                    RaisePropertyChanging(nameof(Title));
                    title = v;
                    OnTitleChanged();
                });
            }
        }

        [Category("Common")]
        public virtual string Comment
        {
            get { return comment; }
            set
            {
                if (comment == value)
                    return;
                Change(nameof(Comment), comment, value, v =>
                {
                    RaisePropertyChanging(nameof(Comment));
                    comment = v;
                    OnCommentChanged();
                });
            }
        }

        [Category("Appearance")]
        public virtual Color DisplayColor
        {
            get { return displayColor; }
            set
            {
                if (displayColor == value)
                    return;
                if (!OnDisplayColorValidating(value))
                    return;
                Change(nameof(DisplayColor), displayColor, value, v =>
                {
                    OnBeforeDisplayColorChanged();
                    displayColor = v;
                    OnDisplayColorChanged();
                });
            }
        }

        /// <summary>
        /// Order of the member among its siblings (GetOrderedSubMember).
        /// </summary>
        [Browsable(false)]
        public virtual int SortPriority
        {
            get { return sortPriority; }
            set
            {
                if (sortPriority == value)
                    return;
                if (!RaiseValidationEvent(SortPriorityValidating, value))
                    return;
                Change(nameof(SortPriority), sortPriority, value, v =>
                {
                    RaisePropertyChanging(nameof(SortPriority));
                    sortPriority = v;
                    SortPriorityChanged?.Invoke(this, EventArgs.Empty);
                    RaisePropertyChanged(nameof(SortPriority), true);
                });
            }
        }

        /// <summary>
        /// The icon of the member; created by CreateIcon on first use.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Icon Icon
        {
            get
            {
                if (icon == null)
                    CreateIcon();
                return icon;
            }
            set
            {
                if (icon != value)
                {
                    OnBeforeIconChanged();
                    icon = value;
                    IconChanged?.Invoke(this, EventArgs.Empty);
                    RaisePropertyChanged(nameof(Icon), false);
                }
            }
        }

        /// <summary>
        /// The undo namespace: the project the member belongs to.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public string Namespace
        {
            get { return memberNamespace; }
            protected internal set
            {
                if (memberNamespace != value)
                {
                    memberNamespace = value;
                    OnNamespaceChanged();
                }
            }
        }

        /// <summary>
        /// State of the project (its meaning is the project's), handed down to all members.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public int ProjectState
        {
            get { return projectState; }
        }

        [Browsable(false), XmlIgnore]
        public string Suffix
        {
            get { return suffix; }
            set { suffix = value ?? string.Empty; }
        }

        /// <summary>
        /// Whether the member is kept in a file of its own (FilePath, Suffix).
        /// </summary>
        [Browsable(false), XmlIgnore]
        public bool IsFileBased
        {
            get { return isFileBased; }
            set { isFileBased = value; }
        }

        /// <summary>
        /// The file of the member; a member that is not kept in a file of its own gives the file
        /// of its parent in the project (the project file), against which its data paths resolve.
        /// </summary>
        [ReadOnly(true), XmlIgnore]
        public string FilePath
        {
            get { return filePath.Length == 0 && !IsFileBased ? ParentInProject()?.FilePath ?? filePath : filePath; }
            set
            {
                if (filePath != (value ?? string.Empty))
                {
                    OnBeforeFilePathChanged();
                    filePath = value ?? string.Empty;
                    OnFilePathChanged();
                }
            }
        }

        [Browsable(false), XmlIgnore]
        public string FileName => string.IsNullOrEmpty(filePath) ? Name + Suffix : System.IO.Path.GetFileName(filePath);

        /// <summary>
        /// Title with the characters that a file name cannot hold replaced by '_'.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public string FileSystemFriendlyTitle
        {
            get
            {
                var invalid = System.IO.Path.GetInvalidFileNameChars();
                return new string((Title ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            }
        }

        /// <summary>
        /// Set by every change that is saved; reset when the member is saved or loaded.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public bool UnsavedChanges
        {
            get { return unsavedChanges; }
            set
            {
                if (unsavedChanges != value)
                {
                    unsavedChanges = value;
                    UnsavedChangesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [Browsable(false), XmlIgnore]
        public HierarchyVisibility VSHierarchySettings
        {
            get { return vsHierarchySettings; }
            set
            {
                if (value != HierarchyVisibility.UNCHANGED && vsHierarchySettings != value)
                {
                    vsHierarchySettings = value;
                    RaisePropertyChanged(nameof(VSHierarchySettings), false);
                }
            }
        }

        /// <summary>
        /// Whether the user may remove the member from its parent.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public bool ItemIsRemoveable
        {
            get { return itemIsRemoveable && (VSHierarchySettings & HierarchyVisibility.UnCutable) == 0; }
            set { itemIsRemoveable = value; }
        }

        /// <summary>
        /// Set by owners while they fill a member they are building.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public bool Initializing { get; set; }

        [Browsable(false), XmlIgnore]
        public bool OnCloneOrReadXML => onReadXML || isCloning;

        #endregion

        #region Change notification

        /// <summary>
        /// Applies a change and records it as an undoable command ("Title.Property &lt;new-&gt;old&gt;").
        /// </summary>
        protected void Change<T>(string property, T preValue, T setValue, Action<T> apply)
        {
            var command = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>", Title, property, setValue, preValue), Namespace)
            {
                PreValue = preValue,
                SetValue = setValue,
                UndoAction = v => apply((T)v),
                RedoAction = v => apply((T)v)
            };
            apply(setValue);
            UndoRedoManager.Instance.Append(command);
        }

        protected void RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName, false);
        }

        /// <summary>
        /// Announces a change; a saved one (unsaved true) marks the member and its project as
        /// changed, except while the member is read or copied.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName, bool unsaved)
        {
            if (unsaved && !OnCloneOrReadXML)
            {
                UnsavedChanges = true;
                var project = MeasurementProjectBase.GetProject(Namespace);
                if (project != null && project != this)
                    project.UnsavedChanges = true;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName, EventHandler changed)
        {
            RaisePropertyChanged(propertyName, changed, true);
        }

        /// <summary>
        /// Handler for collections held by a member: any change of them is unsaved.
        /// </summary>
        protected void CollectionChanged_SetUnsavedChanges(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(null, true);
        }

        protected void RaisePropertyChanged(string propertyName, EventHandler changed, bool unsaved)
        {
            changed?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(propertyName, unsaved);
        }

        /// <summary>
        /// Asks the handlers of a validating event; true when none refused the value.
        /// </summary>
        protected bool RaiseValidationEvent(EventHandler<ValidatingEventArgs> handler, object value)
        {
            var e = new ValidatingEventArgs(value);
            handler?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// A name must not be empty or blank; the handlers of NameValidating may refuse others.
        /// </summary>
        protected virtual bool OnNameValidating(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                RaiseMessage(string.Format("'{0}' is no valid name.", value), MessageEventArgs.MessageType.Warning);
                return false;
            }
            return RaiseValidationEvent(NameValidating, value);
        }

        protected virtual void OnBeforeNameChanged()
        {
            RaisePropertyChanging(nameof(Name));
        }

        protected virtual void OnNameChanged()
        {
            RaisePropertyChanged(nameof(Name), NameChanged, true);
            if (title == null)
                OnTitleChanged();
        }

        protected virtual bool OnTitleValidating(string value)
        {
            return RaiseValidationEvent(TitleValidating, value);
        }

        protected virtual void OnTitleChanged()
        {
            RaisePropertyChanged(nameof(Title), TitleChanged, true);
        }

        protected virtual void OnCommentChanged()
        {
            RaisePropertyChanged(nameof(Comment), CommentChanged, true);
        }

        protected virtual bool OnDisplayColorValidating(Color value)
        {
            return RaiseValidationEvent(DisplayColorValidating, value);
        }

        protected virtual void OnBeforeDisplayColorChanged()
        {
            RaisePropertyChanging(nameof(DisplayColor));
        }

        protected virtual void OnDisplayColorChanged()
        {
            RaisePropertyChanged(nameof(DisplayColor), DisplayColorChanged, true);
        }

        protected virtual void OnBeforeIconChanged()
        {
            RaisePropertyChanging(nameof(Icon));
        }

        protected virtual void OnNamespaceChanged()
        {
            NamespaceChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBeforeFilePathChanged()
        {
            RaisePropertyChanging(nameof(FilePath));
        }

        protected virtual void OnFilePathChanged()
        {
            RaisePropertyChanged(nameof(FilePath), FilePathChanged, false);
        }

        protected virtual void OnIsCloningChanged()
        {
        }

        internal void SetIsCloning(bool value)
        {
            if (isCloning != value)
            {
                isCloning = value;
                OnIsCloningChanged();
            }
        }

        #endregion

        #region Project state

        /// <summary>
        /// Sets the project state of the member (containers hand it down to their members).
        /// </summary>
        protected virtual void SetProjectState(int state)
        {
            if (projectState == state)
                return;
            OnBeforeProjectStateChanged();
            projectState = state;
            OnProjectStateChanged();
        }

        protected void SetProjectState(UndoRedoStackEntryType state)
        {
            SetProjectState((int)state);
        }

        internal void ApplyProjectState(int state)
        {
            SetProjectState(state);
        }

        protected virtual void OnBeforeProjectStateChanged()
        {
            RaisePropertyChanging(nameof(ProjectState));
        }

        protected virtual void OnProjectStateChanged()
        {
            RaisePropertyChanged(nameof(ProjectState), ProjectStateChanged, false);
        }

        #endregion

        #region Icon

        /// <summary>
        /// Creates the icon of the member; a member without one of its own gets a small square
        /// in its display color.
        /// </summary>
        protected virtual void CreateIcon()
        {
            using (var bitmap = new Bitmap(16, 16))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Transparent);
                    using (var brush = new SolidBrush(DisplayColor.IsEmpty ? Color.Gray : DisplayColor))
                        g.FillRectangle(brush, 3, 3, 10, 10);
                }
                IntPtr handle = bitmap.GetHicon();
                using (var temp = Icon.FromHandle(handle))
                    Icon = (Icon)temp.Clone();
            }
        }

        /// <summary>
        /// Creates the icon again, e.g. after the state it shows has changed.
        /// </summary>
        protected virtual void RefreshIcon(bool Recrusive = false)
        {
            _RefreshIcon();
        }

        protected virtual void _RefreshIcon()
        {
            CreateIcon();
        }

        /// <summary>
        /// Releases the icon (and those of all members below when recursive).
        /// </summary>
        public virtual void DestroyIcon(bool recursive)
        {
            icon?.Dispose();
            icon = null;
        }

        #endregion

        #region Messages

        /// <summary>
        /// Reports a message to the listeners of MessageEvent.
        /// </summary>
        protected virtual void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
            RaiseMessageEvent(new MessageEventArgs(message, type));
        }

        protected void RaiseMessageEvent(MessageEventArgs e)
        {
            MessageEvent?.Invoke(this, e);
            var project = MeasurementProjectBase.GetProject(Namespace);
            if (project != null && project != this)
                project.OnMemberMessage(this, e);
        }

        /// <summary>
        /// Reports an exception as an error message, or throws it again when the project of the
        /// member was created not to handle exceptions.
        /// </summary>
        public virtual void Errorhandler(Exception ex)
        {
            var project = MeasurementProjectBase.GetProject(Namespace);
            if (project != null && !project.HandleExceptions)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            RaiseMessage(ex.Message, MessageEventArgs.MessageType.Error);
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies the settings of org into this member (fields directly, no undo).
        /// </summary>
        protected virtual void _SetCopy(MeasurementMemberBase org)
        {
            name = org.name;
            title = org.title;
            comment = org.comment;
            displayColor = org.displayColor;
            sortPriority = org.sortPriority;
            suffix = org.suffix;
            isFileBased = org.isFileBased;
            itemIsRemoveable = org.itemIsRemoveable;
            vsHierarchySettings = org.vsHierarchySettings;
        }

        /// <summary>
        /// A copy of this member alone (a container's copy is empty): new Guid, no project.
        /// </summary>
        public virtual object Clone()
        {
            var ctor = GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { GetType() }, null);
            if (ctor != null)
                return ctor.Invoke(new object[] { this });
            var copy = (MeasurementMemberBase)Activator.CreateInstance(GetType(), true);
            copy.SetIsCloning(true);
            try
            {
                copy._SetCopy(this);
            }
            finally
            {
                copy.SetIsCloning(false);
            }
            return copy;
        }

        /// <summary>
        /// A copy of this member with copies of all members below; references by Guid inside the
        /// copied tree are pointed at the copies.
        /// </summary>
        public MeasurementMemberBase CloneRecursive()
        {
            var map = new Dictionary<Guid, MeasurementMemberBase>();
            var copy = CloneTree(map);
            copy.RefreshGUIDReferencesRecursive(map);
            return copy;
        }

        /// <summary>
        /// As CloneRecursive; map receives each copied member's copy under its Guid.
        /// </summary>
        public MeasurementMemberBase CloneRecursive(ref Dictionary<Guid, MeasurementMemberBase> map)
        {
            map = new Dictionary<Guid, MeasurementMemberBase>();
            var copy = CloneTree(map);
            copy.RefreshGUIDReferencesRecursive(map);
            return copy;
        }

        /// <summary>
        /// Takes over the settings of org (as a copy does).
        /// </summary>
        public void SetCopy(MeasurementMemberBase org)
        {
            _SetCopy(org);
            RaisePropertyChanged(string.Empty, true);
            OnPropertyAttributesChanged();
        }

        internal virtual MeasurementMemberBase CloneTree(Dictionary<Guid, MeasurementMemberBase> map)
        {
            var copy = (MeasurementMemberBase)Clone();
            map[Guid] = copy;
            return copy;
        }

        protected virtual void RefreshGUIDReferencesRecursive(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            RefreshGUIDReferences(keyValuePairs);
        }

        /// <summary>
        /// Points Guid properties that name a copied member at its copy.
        /// </summary>
        protected virtual void RefreshGUIDReferences(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            foreach (var p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (p.Name == nameof(Guid) || p.PropertyType != typeof(Guid) || !p.CanRead || p.GetIndexParameters().Length > 0)
                    continue;
                var setter = p.GetSetMethod(true);
                if (setter == null)
                    continue;
                if (p.GetValue(this, null) is Guid reference && keyValuePairs.TryGetValue(reference, out var copy) && copy != this)
                    setter.Invoke(this, new object[] { copy.Guid });
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Context-menu commands of the member: Delete when its class and it may be removed.
        /// </summary>
        public virtual MenuCommand[] GetCommands()
        {
            var commands = new List<MenuCommand>();
            var deletable = GetType().GetCustomAttributes(typeof(DeletableFromUIHierarchyAttribute), true)
                .OfType<DeletableFromUIHierarchyAttribute>().FirstOrDefault();
            var project = MeasurementProjectBase.GetProject(Namespace);
            if ((deletable == null || deletable.Deletable) && project != null && project != this)
            {
                var parent = project.FindParent(this);
                commands.Add(new MenuCommand("Delete", o => parent?.RemoveMember(this), parent != null && ItemIsRemoveable));
            }
            return commands.ToArray();
        }

        #endregion

        public override string ToString()
        {
            return Title;
        }
    }
}
