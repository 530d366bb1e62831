/*
 * Holds a single undoable time shift value, a long, for a scope member. The setter runs
 * OnTimeShiftValidating, then raises BeforeTimeShiftChanged and PropertyChanging, writes the
 * field, and raises TimeShiftChanged and PropertyChanged. It then appends a MeasurementCommand
 * whose undo and redo lambdas repeat that sequence. _SetCopy copies the value directly, without
 * events or history.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// TimeShiftStyle Class
    /// </summary>
    public class TimeShiftStyle : ScopeMemberBase
    {
        /// <summary>
        /// TimeShiftStyle
        /// </summary>
        public TimeShiftStyle()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.Serialize;
            // The field already starts at 0, so this assignment stops at the setter's equality
            // check and neither creates a command nor raises events.
            TimeShift = 0;
            Suffix = ".svtss";
        }
        /// <summary>
        /// TimeShiftStyle
        /// </summary>
        public TimeShiftStyle(TimeShiftStyle org) : base(org)
        { }

        #region Time shift
        long _TimeShift;

        /// <summary>
        /// Time shift for the downloaded signal of this measurement
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("TimeShiftStyle.TimeShift[µs]"),
        ResourceCategory("Common"),
        TypeConverter(typeof(TimeSpanConverter5))]
        public long TimeShift
        {
            get { return _TimeShift; }
            set
            {
                if (_TimeShift != value)
                {
                    // A value refused by validation leaves _TimeShift unchanged and adds nothing
                    // to the undo history.
                    var command = new MeasurementCommand($"{this.Title}.TimeShift <{value}->{this._TimeShift}>", this.Namespace);
                    if (OnTimeShiftValidating(value))
                    {
                        command.PreValue = this._TimeShift;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            // Undo and redo also raise BeforeTimeShiftChanged, so listeners that
                            // act before a shift see undone and redone changes too.
                            OnBeforeTimeShiftChanged();
                            _TimeShift = (long) preVal;
                            OnTimeShiftChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeTimeShiftChanged();
                            _TimeShift = (long) setVal;
                            OnTimeShiftChanged();
                        };
                        OnBeforeTimeShiftChanged();
                        _TimeShift = value;
                        OnTimeShiftChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnTimeShiftValidating
        /// </summary>
        protected internal virtual bool OnTimeShiftValidating(long value)
        {
            // There is no built-in range check, so negative or very large shifts pass unless a
            // handler sets Cancel.
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            TimeShiftValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// TimeShiftValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> TimeShiftValidating;
        /// <summary>
        /// BeforeTimeShiftChanged;
        /// </summary>
        public event EventHandler BeforeTimeShiftChanged;
        /// <summary>
        /// OnBeforeTimeShiftChanged
        /// </summary>
        protected internal virtual void OnBeforeTimeShiftChanged()
        {
            // Raised before the field is written, so handlers still read the old TimeShift.
            BeforeTimeShiftChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanging(nameof(TimeShift));
        }
        /// <summary>
        /// TimeShiftChanged;
        /// </summary>
        public event EventHandler TimeShiftChanged;
        /// <summary>
        /// OnTimeShiftChanged
        /// </summary>
        protected internal virtual void OnTimeShiftChanged()
        {
            TimeShiftChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(TimeShift), true);
        }
        #endregion

        #region UpdatePropertyAttributes
        /// <summary>
        /// UpdatePropertyAttributes Method.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // DisplayColor is hidden for every time shift style.
            this.SetBrowsable(false, nameof(DisplayColor));
        }
        #endregion

        #region _SetCopy
        /// <summary>
        /// Set all member values from another instance
        /// </summary>
        /// <param name="org">other MeasurementMember Instance</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // A little overhead but it makes sure that we do not skip properties
            // from base classes
            base._SetCopy(org);

            // The as-cast yields null for other types, in which case only base members are copied.
            // Otherwise the field is read straight from org and written without the setter, so no
            // command or event results.
            TimeShiftStyle obj = org as TimeShiftStyle;
            if (obj != null)
            {
                _TimeShift = obj._TimeShift;
            }
        }
        #endregion
    }
}
