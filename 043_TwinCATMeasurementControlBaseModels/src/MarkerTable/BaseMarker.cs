using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.ControlBaseModels.MarkerTable
{
    /// <summary>
    /// A marker (cursor line) at a Position of a chart, vertical or horizontal, with the values of
    /// the members it crosses (ValueDict, filled by its owner) shown as text by GetValues. Its
    /// settings are undoable like those of all members.
    /// </summary>
    [Serializable]
    public abstract class BaseMarker : MeasurementMemberContainerBase
    {
        /// <summary>Values of the crossed members (guarded by valueDictLockObject).</summary>
        protected Dictionary<MeasurementMemberBase, object> ValueDict = new Dictionary<MeasurementMemberBase, object>();
        /// <summary>
        /// Recursion is allowed so that code running under the lock, such as an override of
        /// AppendValueString, can call GetMemberValue or GetAllValues again.
        /// </summary>
        protected readonly ReaderWriterLockSlim valueDictLockObject = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private double position;
        private CursorAlignment orientation = CursorAlignment.Vertical;
        private bool attachToAxis;
        private bool locked;
        private bool visible = true;
        private bool showPosition = true;
        private ShowTitleFrom showTitle = ShowTitleFrom.Title;
        private DashStyle lineStyle = DashStyle.Solid;
        private int width = 1;
        private double bandwidth;
        private int valuePrecision = 4;

        protected BaseMarker()
        {
        }

        protected BaseMarker(BaseMarker org)
            : base(org)
        {
        }

        public event EventHandler<ValidatingEventArgs> PositionValidating;
        public event EventHandler BeforePositionChanged;
        public event EventHandler PositionChanged;
        public event EventHandler OrientationChanged;
        public event EventHandler<ValidatingEventArgs> AttachToAxisValidating;
        public event EventHandler AttachToAxisChanged;
        public event EventHandler<ValidatingEventArgs> LockedValidating;
        public event EventHandler NewMarkerValues;
        public event EventHandler HighlightRequested;

        /// <summary>
        /// The value being set while Position validates it (null otherwise).
        /// </summary>
        [Browsable(false), XmlIgnore]
        public double? SetPositionValue { get; private set; }

        /// <summary>
        /// Where a position set on the marker snaps to (e.g. the nearest sample); none: as set.
        /// </summary>
        public delegate double DelGetNearestPosition(double position);

        [Browsable(false), XmlIgnore]
        public DelGetNearestPosition GetNearestPosition { get; set; }

        [Category("Common")]
        public virtual double Position
        {
            get { return position; }
            set
            {
                // The value snaps before the comparison, so a value that snaps onto the current
                // position counts as no change and raises nothing.
                if (GetNearestPosition != null)
                    value = GetNearestPosition(value);
                // A locked marker ignores new positions silently, before any validation event is
                // raised.
                if (position == value || Locked)
                    return;
                // PositionValidating handlers read the proposed value here. The finally clears it
                // even when a handler throws, so outside validation it is always null.
                SetPositionValue = value;
                try
                {
                    if (!RaiseValidationEvent(PositionValidating, value))
                        return;
                }
                finally
                {
                    SetPositionValue = null;
                }
                Change(nameof(Position), position, value, v =>
                {
                    // BeforePositionChanged and PropertyChanging still see the old position.
                    // PositionChanged, raised from OnPositionChanged, sees the new one.
                    BeforePositionChanged?.Invoke(this, EventArgs.Empty);
                    RaisePropertyChanging(nameof(Position));
                    position = v;
                    OnPositionChanged(true);
                });
            }
        }

        protected virtual void OnPositionChanged(bool changedValue = true)
        {
            PositionChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(Position), changedValue);
        }

        [Category("Common")]
        public virtual CursorAlignment Orientation
        {
            get { return orientation; }
            set
            {
                if (orientation == value)
                    return;
                Change(nameof(Orientation), orientation, value, v =>
                {
                    RaisePropertyChanging(nameof(Orientation));
                    orientation = v;
                    OrientationChanged?.Invoke(this, EventArgs.Empty);
                    RaisePropertyChanged(nameof(Orientation), true);
                    RefreshIcon();
                });
            }
        }

        /// <summary>Whether the marker moves with the axis (keeps its value) or with the view.</summary>
        [Category("Common")]
        public virtual bool AttachToAxis
        {
            get { return attachToAxis; }
            set
            {
                // Validation runs only for a real change. If RaiseValidationEvent returns false,
                // the value stays as it is.
                if (attachToAxis == value || !RaiseValidationEvent(AttachToAxisValidating, value))
                    return;
                Change(nameof(AttachToAxis), attachToAxis, value, v =>
                {
                    RaisePropertyChanging(nameof(AttachToAxis));
                    attachToAxis = v;
                    OnAttachToAxisChanged();
                });
            }
        }

        protected virtual void OnAttachToAxisChanged()
        {
            RaisePropertyChanged(nameof(AttachToAxis), AttachToAxisChanged, true);
        }

        /// <summary>Shows or hides AttachToAxis in the property view.</summary>
        [Browsable(false), XmlIgnore]
        public bool AttachToAxisBrowsable
        {
            get { return attachToAxisBrowsable; }
            set
            {
                attachToAxisBrowsable = value;
                // Refreshes the property attributes so that UpdatePropertyAttributes applies the
                // new browsable state to AttachToAxis.
                OnPropertyAttributesChanged();
            }
        }
        private bool attachToAxisBrowsable = true;

        /// <summary>A locked marker keeps its position.</summary>
        [Category("Common")]
        public virtual bool Locked
        {
            get { return locked; }
            set
            {
                // Unlocking passes through LockedValidating in the same way as locking.
                if (locked == value || !RaiseValidationEvent(LockedValidating, value))
                    return;
                Change(nameof(Locked), locked, value, v => { RaisePropertyChanging(nameof(Locked)); locked = v; RaisePropertyChanged(nameof(Locked), true); });
            }
        }

        [Category("Appearance")]
        public virtual bool Visible
        {
            get { return visible; }
            set { if (visible != value) Change(nameof(Visible), visible, value, v => { visible = v; RaisePropertyChanged(nameof(Visible), true); }); }
        }

        [Category("Appearance")]
        public virtual bool ShowPosition
        {
            get { return showPosition; }
            set { if (showPosition != value) Change(nameof(ShowPosition), showPosition, value, v => { showPosition = v; RaisePropertyChanged(nameof(ShowPosition), true); }); }
        }

        [Category("Appearance")]
        public virtual ShowTitleFrom ShowTitle
        {
            get { return showTitle; }
            set { if (showTitle != value) Change(nameof(ShowTitle), showTitle, value, v => { showTitle = v; RaisePropertyChanged(nameof(ShowTitle), true); }); }
        }

        [Category("Appearance")]
        public virtual DashStyle LineStyle
        {
            get { return lineStyle; }
            set { if (lineStyle != value) Change(nameof(LineStyle), lineStyle, value, v => { lineStyle = v; RaisePropertyChanged(nameof(LineStyle), true); }); }
        }

        [Category("Appearance")]
        public virtual int Width
        {
            get { return width; }
            // Values below 1 are ignored without notice.
            set { if (width != value && value > 0) Change(nameof(Width), width, value, v => { width = v; RaisePropertyChanged(nameof(Width), true); }); }
        }

        /// <summary>Width of the band around the position (0: a line).</summary>
        [Category("Appearance")]
        public virtual double Bandwidth
        {
            get { return bandwidth; }
            // Negative values are ignored. 0 is allowed and gives a plain line.
            set { if (bandwidth != value && value >= 0) Change(nameof(Bandwidth), bandwidth, value, v => { bandwidth = v; RaisePropertyChanged(nameof(Bandwidth), true); }); }
        }

        /// <summary>Significant digits of the shown values.</summary>
        [Category("Appearance")]
        public virtual int ValuePrecision
        {
            get { return valuePrecision; }
            // Values below 1 are ignored. This raises NewMarkerValues because the precision
            // changes the text of GetValues: with 4, 1234.5678 shows as "1235".
            set { if (valuePrecision != value && value > 0) Change(nameof(ValuePrecision), valuePrecision, value, v => { valuePrecision = v; RaiseNewMarkerValues(); }); }
        }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            SetBrowsable(AttachToAxisBrowsable, nameof(AttachToAxis));
        }

        #region Values

        public void AddMemberValue(MeasurementMemberBase member, object value)
        {
            // If the write lock is not taken within 1 s, the value is dropped. NewMarkerValues is
            // still raised.
            if (valueDictLockObject.TryEnterWriteLock(1000))
            {
                try
                {
                    ValueDict[member] = value;
                }
                finally
                {
                    valueDictLockObject.ExitWriteLock();
                }
            }
            RaiseNewMarkerValues();
        }

        public void RemoveValue(MeasurementMemberBase member)
        {
            bool removed = false;
            if (valueDictLockObject.TryEnterWriteLock(1000))
            {
                try
                {
                    removed = ValueDict.Remove(member);
                }
                finally
                {
                    valueDictLockObject.ExitWriteLock();
                }
            }
            // Raises only when an entry was actually removed. An absent member or a lock timeout
            // raises nothing.
            if (removed)
                RaiseNewMarkerValues();
        }

        public object GetMemberValue(MeasurementMemberBase member)
        {
            if (valueDictLockObject.TryEnterReadLock(1000))
            {
                try
                {
                    // Null means one of three things: the member is absent, its stored value is
                    // null, or the read lock timed out.
                    return ValueDict.TryGetValue(member, out var value) ? value : null;
                }
                finally
                {
                    valueDictLockObject.ExitReadLock();
                }
            }
            return null;
        }

        public bool ContainsMemberValue(MeasurementMemberBase member)
        {
            if (valueDictLockObject.TryEnterReadLock(1000))
            {
                try
                {
                    return ValueDict.ContainsKey(member);
                }
                finally
                {
                    valueDictLockObject.ExitReadLock();
                }
            }
            return false;
        }

        /// <summary>
        /// A copy of the values of the crossed members.
        /// </summary>
        public Dictionary<MeasurementMemberBase, object> GetAllValues()
        {
            // Unlike the other accessors, this waits for the lock without a timeout. The copy lets
            // callers iterate without holding the lock.
            valueDictLockObject.EnterReadLock();
            try { return new Dictionary<MeasurementMemberBase, object>(ValueDict); }
            finally { valueDictLockObject.ExitReadLock(); }
        }

        /// <summary>
        /// The values of the crossed members as text, one "name: value" a line, in the order of
        /// the members' titles.
        /// </summary>
        public string GetValues()
        {
            var builder = new StringBuilder();
            // On a lock timeout the result is an empty string, the same as for a marker with no
            // values.
            if (valueDictLockObject.TryEnterReadLock(1000))
            {
                try
                {
                    // Ordinal order puts upper case before lower case: "B" comes before "a".
                    foreach (var value in ValueDict.OrderBy(x => x.Key.Title, StringComparer.Ordinal))
                        AppendValueString(value, builder);
                }
                finally
                {
                    valueDictLockObject.ExitReadLock();
                }
            }
            return builder.ToString();
        }

        protected virtual void AppendValueString(KeyValuePair<MeasurementMemberBase, object> value, StringBuilder valueBuilder)
        {
            // Numbers use G with ValuePrecision significant digits in the current culture. Null
            // values produce no line at all.
            if (value.Value is IFormattable number)
                AppendNameAndValue(value.Key.Title, number.ToString("G" + ValuePrecision, System.Globalization.CultureInfo.CurrentCulture), valueBuilder);
            else if (value.Value != null)
                AppendNameAndValue(value.Key.Title, value.Value.ToString(), valueBuilder);
        }

        protected void AppendNameAndValue(string name, string value, StringBuilder valueBuilder)
        {
            valueBuilder.Append(name).Append(": ").AppendLine(value);
        }

        protected void RaiseNewMarkerValues()
        {
            NewMarkerValues?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Values", false);
        }

        #endregion

        /// <summary>
        /// Asks the views to point the marker out.
        /// </summary>
        public void Highlight()
        {
            HighlightRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The fields are copied directly, bypassing the setters, so a copy raises no validation,
        /// change or undo. ValueDict and GetNearestPosition are not copied.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is BaseMarker m)
            {
                position = m.position;
                orientation = m.orientation;
                attachToAxis = m.attachToAxis;
                locked = m.locked;
                visible = m.visible;
                showPosition = m.showPosition;
                showTitle = m.showTitle;
                lineStyle = m.lineStyle;
                width = m.width;
                bandwidth = m.bandwidth;
                valuePrecision = m.valuePrecision;
            }
        }
    }
}
