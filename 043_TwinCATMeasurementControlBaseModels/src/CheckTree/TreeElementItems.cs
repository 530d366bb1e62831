using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.ControlBaseModels.CheckTree
{
    /// <summary>
    /// Decides whether an item of a selection tree is shown (e.g. by the licence of a feature).
    /// </summary>
    public interface IVisibleStateUpdater
    {
        bool IsVisible(ITreeElementItem item);
    }

    /// <summary>
    /// An item of a selection tree.
    /// </summary>
    public interface ITreeElementItem : INotifyPropertyChanged
    {
        string DisplayName { get; }
        string Bmp { get; }
        bool IsSelectable { get; }
        bool IsVisible { get; }
        bool IsExpanded { get; set; }
        ObservableCollection<ITreeElementItem> Children { get; }

        /// <summary>Decides the visibility of the item and of the items below it.</summary>
        IVisibleStateUpdater VisibleStateUpdater { get; set; }

        /// <summary>Raised when the children of the item or of an item below it change.</summary>
        event NotifyCollectionChangedEventHandler SubChildrenChanged;

        /// <summary>Computes the visibility of the item and the items below it again.</summary>
        void UpdateFullVisual();
    }

    public abstract class TreeElementItem : ModelBase, ITreeElementItem
    {
        private IVisibleStateUpdater visibleStateUpdater;
        private bool isVisible = true;
        private bool isExpanded;
        private string bmp;
        private bool isSelectable = true;
        private bool isEnabled = true;
        private bool visibility = true;
        private bool canExpand;

        protected TreeElementItem()
        {
            Children.CollectionChanged += Children_CollectionChanged;
        }

        private string displayName;

        public virtual string DisplayName
        {
            get { return displayName; }
            set { if (displayName != value) { displayName = value; RaisePropertyChanged(nameof(DisplayName)); } }
        }

        public ObservableCollection<ITreeElementItem> Children { get; } = new ObservableCollection<ITreeElementItem>();

        public event NotifyCollectionChangedEventHandler SubChildrenChanged;

        public string Bmp
        {
            get { return bmp; }
            set { if (bmp != value) { bmp = value; RaisePropertyChanged(nameof(Bmp)); } }
        }

        public bool IsSelectable
        {
            get { return isSelectable; }
            set { if (isSelectable != value) { isSelectable = value; RaisePropertyChanged(nameof(IsSelectable)); } }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if (isExpanded != value) { isExpanded = value; RaisePropertyChanged(nameof(IsExpanded)); } }
        }

        /// <summary>
        /// Whether the item is shown only while one of its children is.
        /// </summary>
        public virtual bool IsVisibilityChildAddicted => false;

        /// <summary>Whether the item has children to expand.</summary>
        public bool CanExpand => canExpand;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { if (isEnabled != value) { isEnabled = value; OnIsEnabledChanged(); } }
        }

        /// <summary>Whether the item itself is to be shown; the visible state also asks the updater.</summary>
        public bool Visibility
        {
            get { return visibility; }
            set { if (visibility != value) { visibility = value; refreshVisibility(); } }
        }

        protected virtual void OnCanExpandChanged()
        {
            RaisePropertyChanged(nameof(CanExpand));
        }

        protected virtual void OnIsEnabledChanged()
        {
            RaisePropertyChanged(nameof(IsEnabled));
        }

        protected virtual void refreshVisibility()
        {
            UpdateFullVisual();
        }

        /// <summary>Updates the enabled state of the children from their members.</summary>
        public virtual void UpdateIsEnable()
        {
            foreach (var child in Children.OfType<TreeElementItem>())
                child.UpdateIsEnable();
        }

        /// <summary>Updates the selectable state of the children.</summary>
        public virtual void UpdateIsSelectable()
        {
            foreach (var child in Children.OfType<TreeElementItem>())
                child.UpdateIsSelectable();
        }

        public bool IsVisible
        {
            get { return isVisible; }
            private set { if (isVisible != value) { isVisible = value; RaisePropertyChanged(nameof(IsVisible)); } }
        }

        public IVisibleStateUpdater VisibleStateUpdater
        {
            get { return visibleStateUpdater; }
            set
            {
                visibleStateUpdater = value;
                foreach (var child in Children)
                    child.VisibleStateUpdater = value;
                UpdateFullVisual();
            }
        }

        public void UpdateFullVisual()
        {
            foreach (var child in Children)
                child.UpdateFullVisual();
            IsVisible = Visibility && (VisibleStateUpdater?.IsVisible(this) ?? true) && (!IsVisibilityChildAddicted || Children.Any(x => x.IsVisible));
        }

        protected virtual void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (canExpand != Children.Count > 0)
            {
                canExpand = Children.Count > 0;
                OnCanExpandChanged();
            }
            foreach (var added in e.NewItems?.OfType<ITreeElementItem>() ?? Enumerable.Empty<ITreeElementItem>())
            {
                added.SubChildrenChanged += Child_SubChildrenChanged;
                if (added.VisibleStateUpdater == null && VisibleStateUpdater != null)
                    added.VisibleStateUpdater = VisibleStateUpdater;
            }
            foreach (var removed in e.OldItems?.OfType<ITreeElementItem>() ?? Enumerable.Empty<ITreeElementItem>())
                removed.SubChildrenChanged -= Child_SubChildrenChanged;
            UpdateFullVisual();
            SubChildrenChanged?.Invoke(this, e);
        }

        private void Child_SubChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateFullVisual();
            SubChildrenChanged?.Invoke(sender, e);
        }

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// An item standing for a member; it follows the member's title and content.
    /// </summary>
    public class MemberTreeElementItem : TreeElementItem
    {
        private MeasurementMemberBase referencedMember;

        public MemberTreeElementItem(MeasurementMemberBase member)
        {
            ReferencedMember = member;
        }

        public MeasurementMemberBase ReferencedMember
        {
            get { return referencedMember; }
            set
            {
                if (referencedMember == value)
                    return;
                OnBeforeReferencedMemberChanged();
                referencedMember = value;
                OnReferencedMemberChanged();
            }
        }

        private int? sortPriority;

        /// <summary>The title of the member unless a name of its own is set.</summary>
        public override string DisplayName
        {
            get { return base.DisplayName ?? ReferencedMember?.Title ?? string.Empty; }
            set { base.DisplayName = value; }
        }

        /// <summary>Order among the siblings: the member's unless one of its own is set.</summary>
        public int SortPriority
        {
            get { return sortPriority ?? ReferencedMember?.SortPriority ?? 0; }
            set { sortPriority = value; }
        }

        protected virtual void OnBeforeReferencedMemberChanged()
        {
            if (referencedMember == null)
                return;
            referencedMember.TitleChanged -= Member_TitleChanged;
            if (referencedMember is MeasurementMemberContainerBase container)
                container.MemberContentChanged -= Container_MemberContentChanged;
        }

        protected virtual void OnReferencedMemberChanged()
        {
            if (referencedMember != null)
            {
                referencedMember.TitleChanged += Member_TitleChanged;
                if (referencedMember is MeasurementMemberContainerBase container)
                    container.MemberContentChanged += Container_MemberContentChanged;
            }
            RaisePropertyChanged(nameof(ReferencedMember));
            RaisePropertyChanged(nameof(DisplayName));
        }

        private void Member_TitleChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// The content of the member changed; the visibility may change with it.
        /// </summary>
        protected virtual void Container_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            UpdateFullVisual();
        }

        /// <summary>
        /// Puts the item among the children in the order of the members' SortPriority.
        /// </summary>
        public void InsertMember(ITreeElementItem item)
        {
            int priority = (item as MemberTreeElementItem)?.SortPriority ?? int.MaxValue;
            int index = 0;
            while (index < Children.Count && ((Children[index] as MemberTreeElementItem)?.SortPriority ?? int.MaxValue) <= priority)
                index++;
            Children.Insert(index, item);
        }

        /// <summary>
        /// The item of the member in this item's tree.
        /// </summary>
        public MemberTreeElementItem GetTreeMember(MeasurementMemberBase member)
        {
            if (ReferencedMember == member)
                return this;
            foreach (var child in Children.OfType<MemberTreeElementItem>())
                if (child.GetTreeMember(member) is MemberTreeElementItem found)
                    return found;
            return null;
        }
    }

    /// <summary>
    /// A fixed choice of a selection tree (not a member); the time choices keep their value (file
    /// time or ticks) and tell when it changes.
    /// </summary>
    public abstract class ChoiceTreeElementItem : TreeElementItem
    {
        protected ChoiceTreeElementItem(string displayName)
        {
            DisplayName = displayName;
        }

        /// <summary>Keeps a new time value and tells its property and its change event.</summary>
        protected void SetTime(ref long field, long value, string propertyName, EventHandler changed)
        {
            if (field != value)
            {
                field = value;
                RaisePropertyChanged(propertyName);
                changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class CustomTreeElementItem : ChoiceTreeElementItem
    {
        private long _CustomTimestamp;

        public CustomTreeElementItem() : base("Custom") { }

        public long CustomTimestamp
        {
            get { return _CustomTimestamp; }
            set { SetTime(ref _CustomTimestamp, value, "CustomTimestamp", CustomTimestampChanged); }
        }

        public event EventHandler CustomTimestampChanged;
    }

    public class DurationTreeElementItem : ChoiceTreeElementItem
    {
        private long _DurationTime;

        public DurationTreeElementItem() : base("Duration") { }

        public long DurationTime
        {
            get { return _DurationTime; }
            set { SetTime(ref _DurationTime, value, "DurationTime", DurationTimeChanged); }
        }

        public event EventHandler DurationTimeChanged;
    }

    public class LayerDurationTreeElementItem : ChoiceTreeElementItem
    {
        private long _DurationTime;

        public LayerDurationTreeElementItem() : base("Layer duration") { }

        public long DurationTime
        {
            get { return _DurationTime; }
            set { SetTime(ref _DurationTime, value, "DurationTime", DurationTimeChanged); }
        }

        public event EventHandler DurationTimeChanged;
    }

    public class TimeOffsetTreeElementItem : ChoiceTreeElementItem
    {
        private long _TimeOffset;

        public TimeOffsetTreeElementItem() : base("Time offset") { }

        public long TimeOffset
        {
            get { return _TimeOffset; }
            set { SetTime(ref _TimeOffset, value, "TimeOffset", TimeOffsetChanged); }
        }

        public event EventHandler TimeOffsetChanged;
    }

    public class NoEndTreeElementItem : ChoiceTreeElementItem
    {
        public NoEndTreeElementItem() : base("No end") { }
    }
}
