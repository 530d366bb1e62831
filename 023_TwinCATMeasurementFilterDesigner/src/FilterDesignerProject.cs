/*
 * Defines a measurement project that is not file-based and keeps a layout string whose changes can
 * be undone and redone. Setting LayoutString first lets subscribers cancel the change through a
 * validating event. It then builds a command holding the old and new values, raises changing and
 * changed notifications around the assignment, and appends the command to the shared
 * UndoRedoManager. Undo and redo replay the same notification pair with the stored value. Explicit
 * disposal empties the member list, disposing any member that is IDisposable. The finalizer only
 * marks the object as disposed.
 */
using System;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;
using TwinCAT.Ads;
namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// FilterDesignerProject实体
    /// </summary>
    public class FilterDesignerProject:MeasurementProjectBase,IDisposable
    {
        /// <summary>
        /// 布局副本
        /// </summary>
        private string _layoutString;
        /// <summary>
        /// 默认构造函数 初始化一个FilterDesignerProject
        /// </summary>
        public FilterDesignerProject()
            : base(new Version(1,0,0,0),true)
        {
            //设置对象为非文件形式
            this.IsFileBased = false;
            //设置对象文件格式后缀
            this.Suffix = ".tcfilterproj";
            //设置对象标题文字
            this.Title = "Filter Designer Project";
        }
        /// <summary>
        /// 复制构造函数
        /// </summary>
        /// <param name="iFilterDesignerProj"></param>
        public FilterDesignerProject(FilterDesignerProject iFilterDesignerProj): base((MeasurementProjectBase)iFilterDesignerProj)
        {
            // Only the file-based flag and suffix are set again after the base copy; Title is not
            // assigned in this constructor.
            this.IsFileBased = false;
            this.Suffix = ".tcfilterproj";
        }

        /// <value>
        /// The layout string.
        /// 布局副本
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Misc"), Browsable(false)]
        public string LayoutString
        {
            get { return this._layoutString; }
            set
            {
                // An equal value returns before any validation, command or notification, so
                // repeated identical sets leave the undo history untouched.
                if (this._layoutString == value)
                {
                    return;
                }
                // The description lists the new value before the old one. Changing "A" to "B" on
                // the default title gives "Filter Designer Project.LayoutString <B->A>".
                MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.LayoutString <{1}->{2}>", this.Title, value,this._layoutString), this.Namespace);
                //检查设置条件布局副本是否满足选项要求如不满足要求取消操作
                if (!this.OnLayoutStringValidating(value))
                {
                    // A cancelled validation leaves the field unchanged and appends nothing to the
                    // undo history.
                    return;
                }
                measurementCommand.PreValue = this._layoutString;
                measurementCommand.SetValue = value;
                // Undo raises the changing notification even when the restored or current value is
                // null, unlike the direct setter path below.
                measurementCommand.UndoAction = delegate(object preVal)
                {
                    this.OnBeforeLayoutStringChanged();
                    //撤销布局副本修改
                    this._layoutString = (string)preVal;
                    this.OnLayoutStringChanged();
                };
                measurementCommand.RedoAction = delegate(object setVal)
                {
                    this.OnBeforeLayoutStringChanged();
                    //重做布局副本修改
                    this._layoutString = (string)setVal;
                    this.OnLayoutStringChanged();
                };
                //检查给系统当前的布局副本是否为空如不为空执行事件前布局副本修改操作
                if (this._layoutString != null)
                {
                    // The changing notification is skipped when the old value is null, so the
                    // first assignment raises only the changed notification.
                    this.OnBeforeLayoutStringChanged();
                }

                // The assignment comes after the changing notification so that its handlers still
                // see the old value.
                this._layoutString = value;
                //开启布局副本事件
                this.OnLayoutStringChanged();
                //追加
                UndoRedoManager.Instance.Append(measurementCommand);
            }
        }

        /// <summary>
        /// 布局副本验证
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnLayoutStringValidating(string value)
        {
            // Cancel starts false and any handler may set it to true; with no subscribers the new
            // value is accepted.
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
            validatingEventArgs.Cancel=false;
            if (this.LayoutStringValidating != null)
            {
                this.LayoutStringValidating(this, validatingEventArgs);
            }
            return !validatingEventArgs.Cancel;
        }
        /// <summary>
        /// 布局副本验证更改事件
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LayoutStringValidating;

        /// <summary>
        /// 布局副本改变前
        /// </summary>
        protected internal virtual void OnBeforeLayoutStringChanged()
        {
            //布局副本信号
            this.RaisePropertyChanging("LayoutString");
        }
        /// <summary>
        /// 布局副本改变事件
        /// </summary>
        public event EventHandler LayoutStringChanged;
        /// <summary>
        /// 布局副本修改
        /// </summary>
        protected internal virtual void OnLayoutStringChanged()
        {
            if (this.LayoutStringChanged != null)
            {
                // LayoutStringChanged subscribers run before the property-changed notification is
                // raised.
                this.LayoutStringChanged(this, EventArgs.Empty);
            }
            //布局副本修改信号
            this.RaisePropertyChanged("LayoutString", true);
        }
       
        /// <summary>
        /// 是否已释放
        /// </summary>
        [Browsable(false)]
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }
        /// <summary>
        /// 释放标志
        /// </summary>
        protected bool disposed;
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Each pass takes the first member and removes it, so the loop ends only once
                    // the removals bring the count to zero.
                    while (base.subMember.Count > 0)
                    {
                        MeasurementMemberBase measurementMemberBase = base.subMember[0];
                        if (measurementMemberBase is IDisposable)
                        {
                            (measurementMemberBase as IDisposable).Dispose();
                        }
                        base._RemoveMember(measurementMemberBase);
                    }
                }
            }
            // The flag is set on every call, including finalizer calls and repeated calls, and
            // member cleanup happens only on the first explicit call.
            this.disposed = true;
        }
        ~FilterDesignerProject()
        {
            // Passing false skips the member list, since those objects may already have been
            // finalized.
            this.Dispose(false);
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Cleanup is already done, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }
    }
}
