using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// A member holding members. Adding, removing and moving are undoable; every change of the
    /// content raises MemberContentChanged here and SubMemberContentChanged here and in every
    /// container above, up to the project. A member may stand in several containers (Link).
    /// </summary>
    [Serializable]
    public abstract class MeasurementMemberContainerBase : MeasurementMemberBase, IEnumerable<MeasurementMemberBase>
    {
        protected List<MeasurementMemberBase> subMember = new List<MeasurementMemberBase>();
        [NonSerialized]
        private ReadOnlyCollection<MeasurementMemberBase> readOnlySubMember;

        protected MeasurementMemberContainerBase()
        {
        }

        /// <summary>
        /// Copy constructor: the settings of org, without its members (see CloneRecursive).
        /// </summary>
        protected MeasurementMemberContainerBase(MeasurementMemberContainerBase org)
            : base(org)
        {
        }

        public event EventHandler<ContentChangedArgs<MeasurementMemberBase>> MemberContentChanged;

        public event EventHandler<SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase>> SubMemberContentChanged;

        [Browsable(false), XmlIgnore]
        public ReadOnlyCollection<MeasurementMemberBase> SubMember
        {
            get
            {
                if (readOnlySubMember == null)
                    readOnlySubMember = subMember.AsReadOnly();
                return readOnlySubMember;
            }
        }

        public IEnumerator<MeasurementMemberBase> GetEnumerator() => subMember.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #region Queries

        public IEnumerable<MeasurementMemberBase> GetSubMember()
        {
            return subMember.ToArray();
        }

        public IEnumerable<T> GetSubMember<T>(Func<T, bool> predicate = null)
        {
            var members = subMember.OfType<T>().ToArray();
            return predicate == null ? members : members.Where(predicate);
        }

        /// <summary>
        /// The members of type T2 in the members of type T1.
        /// </summary>
        public IEnumerable<T2> GetSubMember<T1, T2>(Func<T2, bool> predicate = null) where T1 : MeasurementMemberContainerBase
        {
            return GetSubMember<T1>().GetSubMember(predicate);
        }

        /// <summary>
        /// The members of type T ordered by SortPriority (equal priorities keep their order).
        /// </summary>
        public IEnumerable<T> GetOrderedSubMember<T>() where T : MeasurementMemberBase
        {
            return GetSubMember<T>().OrderBy(x => x.SortPriority).ToArray();
        }

        public bool Any<T>(Func<T, bool> predicate = null)
        {
            return GetSubMember(predicate).Any();
        }

        public T FirstOrDefault<T>(Func<T, bool> predicate = null)
        {
            return GetSubMember(predicate).FirstOrDefault();
        }

        public bool Find<T>(Func<T, bool> predicate, out T result)
        {
            result = FirstOrDefault(predicate);
            return GetSubMember(predicate).Any();
        }

        public virtual bool Contains(MeasurementMemberBase member, bool recursive = false)
        {
            if (subMember.Contains(member))
                return true;
            return recursive && subMember.OfType<MeasurementMemberContainerBase>().Any(x => x.Contains(member, true));
        }

        /// <summary>
        /// The container `level` steps above child in this tree (1: the one holding it).
        /// </summary>
        public MeasurementMemberContainerBase FindParent(MeasurementMemberBase child, int level = 1)
        {
            var path = new List<MeasurementMemberContainerBase>();
            if (!FindPath(child, path))
                return null;
            int index = path.Count - level;
            return index >= 0 ? path[index] : null;
        }

        private bool FindPath(MeasurementMemberBase child, List<MeasurementMemberContainerBase> path)
        {
            path.Add(this);
            if (subMember.Contains(child))
                return true;
            foreach (var sub in subMember.OfType<MeasurementMemberContainerBase>())
                if (sub.FindPath(child, path))
                    return true;
            path.RemoveAt(path.Count - 1);
            return false;
        }

        /// <summary>
        /// The member with this Guid in this tree (this one included).
        /// </summary>
        public MeasurementMemberBase FindElement(Guid guid)
        {
            if (Guid == guid)
                return this;
            foreach (var sub in subMember)
            {
                if (sub.Guid == guid)
                    return sub;
                if (sub is MeasurementMemberContainerBase container && container.FindElement(guid) is MeasurementMemberBase found)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// name, or "name (n)" with the smallest free n, so that no other member of the class of
        /// member in this tree carries it.
        /// </summary>
        public virtual string CheckName(MeasurementMemberBase member, string name)
        {
            var taken = new HashSet<string>(AllMembers().Where(x => x != member && x.GetType() == member.GetType()).Select(x => x.Name));
            return UniqueName(name, taken);
        }

        internal static string UniqueName(string name, HashSet<string> taken)
        {
            if (!taken.Contains(name))
                return name;
            int n = 1;
            while (taken.Contains(string.Format("{0} ({1})", name, n)))
                n++;
            return string.Format("{0} ({1})", name, n);
        }

        internal IEnumerable<MeasurementMemberBase> AllMembers()
        {
            foreach (var sub in subMember)
            {
                yield return sub;
                if (sub is MeasurementMemberContainerBase container)
                    foreach (var inner in container.AllMembers())
                        yield return inner;
            }
        }

        #endregion

        #region Add and remove

        public virtual void AddMember(MeasurementMemberBase add)
        {
            AddMembers(new[] { add });
        }

        public virtual void AddMemberRange(params MeasurementMemberBase[] add)
        {
            AddMembers(add);
        }

        public virtual void RemoveMember(MeasurementMemberBase rem)
        {
            RemoveMembers(new[] { rem });
        }

        public virtual void RemoveMemberRange(params MeasurementMemberBase[] rem)
        {
            RemoveMembers(rem);
        }

        private void AddMembers(MeasurementMemberBase[] add)
        {
            var added = new List<MeasurementMemberBase>();
            foreach (var member in add ?? new MeasurementMemberBase[0])
            {
                if (member == null || subMember.Contains(member))
                    continue;
                if (member == this || (member is MeasurementMemberContainerBase c && c.Contains(this, true)) || member is MeasurementProjectBase)
                    throw new InvalidMemberException(this, member);
                _AddMember(member);
                added.Add(member);
            }
            if (added.Count == 0)
                return;
            var members = added.ToArray();
            if (!onReadXML)
            {
                UndoRedoManager.Instance.Append(new MeasurementCommand(string.Format("{0}->Add {1}", Title, string.Join(", ", members.Select(x => x.Title))), Namespace)
                {
                    PreValue = members,
                    SetValue = members,
                    UndoAction = v => Detach((MeasurementMemberBase[])v),
                    RedoAction = v => Attach((MeasurementMemberBase[])v, null)
                });
            }
            OnMemberContentChanged(members, new MeasurementMemberBase[0]);
        }

        private void RemoveMembers(MeasurementMemberBase[] rem)
        {
            var members = (rem ?? new MeasurementMemberBase[0]).Where(x => x != null && subMember.Contains(x)).Distinct().ToArray();
            if (members.Length == 0)
                return;
            var indices = members.Select(x => subMember.IndexOf(x)).ToArray();
            foreach (var member in members)
                _RemoveMember(member);
            UndoRedoManager.Instance.Append(new MeasurementCommand(string.Format("{0}->Remove {1}", Title, string.Join(", ", members.Select(x => x.Title))), Namespace)
            {
                PreValue = members,
                SetValue = members,
                UndoAction = v => Attach((MeasurementMemberBase[])v, indices),
                RedoAction = v => Detach((MeasurementMemberBase[])v)
            });
            OnMemberContentChanged(new MeasurementMemberBase[0], members);
        }

        private void Attach(MeasurementMemberBase[] members, int[] indices)
        {
            for (int i = 0; i < members.Length; i++)
            {
                _AddMember(members[i]);
                if (indices != null && indices[i] >= 0 && indices[i] < subMember.Count && subMember.Remove(members[i]))
                    subMember.Insert(indices[i], members[i]);
            }
            OnMemberContentChanged(members, new MeasurementMemberBase[0]);
        }

        private void Detach(MeasurementMemberBase[] members)
        {
            foreach (var member in members)
                _RemoveMember(member);
            OnMemberContentChanged(new MeasurementMemberBase[0], members);
        }

        /// <summary>
        /// Puts the member in the list and into this container's project (namespace and state).
        /// The member takes the project's state once it is announced, so the links that the
        /// project makes on its arrival (a loaded member's references) find it as it was read.
        /// </summary>
        protected virtual void _AddMember(MeasurementMemberBase add)
        {
            subMember.Add(add);
            add.Namespace = Namespace;
            OnSubMemberAdded(add);
            OnMemberAdded(add);
            add.ApplyProjectState(ProjectState);
        }

        protected virtual void _RemoveMember(MeasurementMemberBase rem)
        {
            if (!subMember.Remove(rem))
                return;
            OnSubMemberRemoved(rem);
            OnMemberRemoved(rem);
        }

        /// <summary>
        /// A container that comes in hands the changes below it on to this one (a member further
        /// below, handed here by a derived container, is not joined).
        /// </summary>
        protected virtual void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            if (Added is MeasurementMemberContainerBase container && subMember.Contains(container))
                container.SubMemberContentChanged += Sub_SubMemberContentChanged;
        }

        protected virtual void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            if (Removed is MeasurementMemberContainerBase container)
                container.SubMemberContentChanged -= Sub_SubMemberContentChanged;
        }

        protected virtual void OnMemberAdded(MeasurementMemberBase Added)
        {
            RaisePropertyChanged(nameof(SubMember), true);
        }

        protected virtual void OnMemberRemoved(MeasurementMemberBase Removed)
        {
            RaisePropertyChanged(nameof(SubMember), true);
        }

        protected virtual void OnMemberContentChanged(MeasurementMemberBase[] add, MeasurementMemberBase[] remove)
        {
            MemberContentChanged?.Invoke(this, new ContentChangedArgs<MeasurementMemberBase>(add, remove));
            SubMemberContentChanged?.Invoke(this, new SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase>(this, add, remove));
        }

        private void Sub_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            SubMemberContentChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Whether the member may be put into this container (no project goes into another).
        /// </summary>
        protected virtual bool IsAllowedMember(MeasurementMemberBase add)
        {
            return !(add is MeasurementProjectBase);
        }

        #endregion

        #region Comments

        /// <summary>
        /// Adds a new, empty comment to this member.
        /// </summary>
        public Comment AddComment()
        {
            var comment = new Comment();
            comment.Name = CheckName(comment, comment.Name);
            AddMember(comment);
            return comment;
        }

        /// <summary>
        /// Adds a comment linked to a time position of the data.
        /// </summary>
        public Comment AddComment(string title, string text, long position, bool isExpanded)
        {
            var comment = new Comment { Title = title, CommentStartValue = text, Position = position, IsLinked = true, IsExpanded = isExpanded };
            comment.Name = CheckName(comment, comment.Name);
            AddMember(comment);
            return comment;
        }

        /// <summary>
        /// Adds a comment made from the comment template in the file; null without a readable one.
        /// </summary>
        public Comment AddTemplateComment(string templatePath)
        {
            if (string.IsNullOrEmpty(templatePath) || !System.IO.File.Exists(templatePath))
                return null;
            if (!(MeasurementMemberLoader.ReadMember(templatePath, typeof(CommentTemplate), typeof(CommentTemplate).Assembly) is CommentTemplate template))
                return null;
            var comment = template.CreateComment();
            comment.Name = CheckName(comment, comment.Name);
            AddMember(comment);
            return comment;
        }

        #endregion

        #region State handed down

        protected override void OnNamespaceChanged()
        {
            base.OnNamespaceChanged();
            foreach (var sub in subMember.Concat(GetAdditionalSubMember()).ToArray())
                sub.Namespace = Namespace;
        }

        protected override void SetProjectState(int state)
        {
            base.SetProjectState(state);
            foreach (var sub in subMember.ToArray())
                sub.ApplyProjectState(state);
        }

        protected override void RefreshIcon(bool Recrusive = false)
        {
            base.RefreshIcon(Recrusive);
            if (Recrusive)
                foreach (var sub in subMember.OfType<MeasurementMemberContainerBase>())
                    sub.RefreshIcon(true);
        }

        public override void DestroyIcon(bool recursive)
        {
            base.DestroyIcon(recursive);
            if (recursive)
                foreach (var sub in subMember)
                    sub.DestroyIcon(true);
        }

        protected override void UpdateVersion(Version currentVersion, Version actualVersion)
        {
            base.UpdateVersion(currentVersion, actualVersion);
            foreach (var sub in subMember)
                sub.ApplyVersion(currentVersion, actualVersion);
        }

        internal override void ClearUnsavedChanges()
        {
            base.ClearUnsavedChanges();
            foreach (var sub in subMember)
                sub.ClearUnsavedChanges();
        }

        #endregion

        #region Copy

        internal override MeasurementMemberBase CloneTree(Dictionary<Guid, MeasurementMemberBase> map)
        {
            var copy = (MeasurementMemberContainerBase)base.CloneTree(map);
            copy.SetIsCloning(true);
            try
            {
                foreach (var sub in subMember.Concat(GetAdditionalSubMember()).ToArray())
                    copy.AddMember(sub.CloneTree(map));
            }
            finally
            {
                copy.SetIsCloning(false);
            }
            return copy;
        }

        protected override void RefreshGUIDReferencesRecursive(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferencesRecursive(keyValuePairs);
            foreach (var sub in subMember)
                sub.RefreshGUIDReferencesRecursiveInternal(keyValuePairs);
        }

        #endregion

        #region Interaction

        /// <summary>
        /// A member may be dropped here unless it is this container or one above it, or is not
        /// allowed here; a Guid stands for the member of the project with that Guid.
        /// </summary>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            if (Element is Guid guid)
                Element = MeasurementProjectBase.GetProject(Namespace)?.FindElement(guid);
            if (Element is MeasurementMemberBase member)
            {
                if (member == this || (member is MeasurementMemberContainerBase c && c.Contains(this, true)) || !IsAllowedMember(member))
                    return InteractionType.None;
                return InteractionType.Interact;
            }
            return base._PrepaireInteraction(Element, KeyState);
        }

        /// <summary>
        /// Adds copies of the members (with the members below them).
        /// </summary>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            foreach (var member in ResolveElements(Elements))
            {
                var copy = member.CloneRecursive();
                copy.Name = CheckName(copy, copy.Name);
                if (SortPriority >= 0)
                    copy.SortPriority = SortPriority++;
                AddMember(copy);
            }
        }

        /// <summary>
        /// Adds the members themselves; they stay where they are as well.
        /// </summary>
        protected override void _Link(List<object> Elements)
        {
            foreach (var member in ResolveElements(Elements))
                if (!Contains(member))
                    AddMember(member);
        }

        /// <summary>
        /// Moves each member from its container into this one as one undo step.
        /// </summary>
        public void Move(List<Tuple<MeasurementMemberContainerBase, MeasurementMemberBase>> Pairs, bool UseOneParent = false, int SortPriority = -1)
        {
            if (Pairs == null || Pairs.Count == 0)
                return;
            Grouped("Move", () => _Move(Pairs, UseOneParent, SortPriority));
        }

        public void Move(MeasurementMemberContainerBase SourceParent, MeasurementMemberBase Element, int SortPriority = -1)
        {
            Grouped("Move " + Element.Title, () => Moving(Element, () => _Move(SourceParent, Element, SortPriority)));
        }

        protected virtual void _Move(List<Tuple<MeasurementMemberContainerBase, MeasurementMemberBase>> Pairs, bool UseOneParent = false, int SortPriority = -1)
        {
            foreach (var pair in Pairs)
            {
                int priority = SortPriority >= 0 ? SortPriority++ : -1;
                Moving(pair.Item2, () => _Move(pair.Item1, pair.Item2, priority));
            }
        }

        /// <summary>
        /// Runs a move of the element with it (and the members below it) marked as moving.
        /// </summary>
        private static void Moving(MeasurementMemberBase Element, Action move)
        {
            bool moving = Element.IsMoving;
            Element.StartMoving();
            try
            {
                move();
            }
            finally
            {
                if (!moving)
                    Element.StopMoving();
            }
        }

        protected virtual void _Move(MeasurementMemberContainerBase SourceParent, MeasurementMemberBase Element, int SortPriorty = -1)
        {
            if (SourceParent != this)
            {
                bool moving = Element.IsMoving;
                Element.StartMoving();
                try
                {
                    SourceParent?.RemoveMember(Element);
                    AddMember(Element);
                }
                finally
                {
                    if (!moving)
                        Element.StopMoving();
                }
            }
            if (SortPriorty >= 0)
                Element.SortPriority = SortPriorty;
        }

        #endregion

        #region XML

        internal override void WriteContent(XmlWriter writer)
        {
            var members = subMember.Concat(GetAdditionalSubMember()).ToArray();
            if (members.Length == 0)
                return;
            writer.WriteStartElement("SubMember");
            foreach (var member in members)
                WriteSubMember(member, writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Members that are saved with the members of this container but kept elsewhere.
        /// </summary>
        protected virtual IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
        {
            return Enumerable.Empty<MeasurementMemberBase>();
        }

        /// <summary>
        /// Writes a member; its assembly is named when it differs from this container's.
        /// </summary>
        protected virtual void WriteSubMember(MeasurementMemberBase member, XmlWriter writer)
        {
            member.WriteMember(writer, member.GetType().Assembly != GetType().Assembly);
        }

        internal override bool ReadElement(XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (name == "SubMember")
            {
                ReadSubMembers(reader, pInfo, name);
                return true;
            }
            return base.ReadElement(reader, pInfo, name);
        }

        /// <summary>
        /// Reads the members in the SubMember element and adds them; an element of an unknown
        /// class is skipped with a warning unless SupressUnknownMemberMessage says otherwise.
        /// </summary>
        protected virtual void ReadSubMembers(XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            int depth = reader.Depth;
            reader.Read();
            while (!reader.EOF && reader.Depth > depth)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }
                string typeName = reader.LocalName;
                if (!GetLoadType(reader, out _, out Type type))
                {
                    if (!SupressUnknownMemberMessage(typeName))
                        RaiseMessage(string.Format("{0}: unknown member type '{1}' skipped.", Title, typeName), MessageEventArgs.MessageType.Warning);
                    reader.Skip();
                    continue;
                }
                var member = (MeasurementMemberBase)Activator.CreateInstance(type, true);
                // The member reads itself outside any project (namespace "Empty") and joins this
                // container's project when it is added; its messages meanwhile pass through here.
                EventHandler<MessageEventArgs> forward = (o, e) => RaiseMessage(e.Message, e.Type);
                member.MessageEvent += forward;
                try
                {
                    member.ReadXml(reader);
                }
                finally
                {
                    member.MessageEvent -= forward;
                }
                AddMember(member);
            }
            if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                reader.Read();
        }

        #endregion
    }
}
