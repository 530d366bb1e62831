using System;
using System.Collections.ObjectModel;
using System.Drawing;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Extensibility.Interop;

namespace TwinCAT.Measurement.WizardBase
{
    public enum ConversationSelectionMode
    {
        SelectSingle,
        SelectMultiple
    }

    public class IntEventArg : EventArgs
    {
        public IntEventArg(int value)
        {
            this.value = value;
        }

        public int value { get; private set; }
    }

    public class ScrollDataEventArgs : EventArgs
    {
        public ScrollDataEventArgs(IScrollData value)
        {
            this.value = value;
        }

        public IScrollData value { get; private set; }
    }

    public class ScrollDataCollection : ObservableCollection<IScrollData>, IScrollDataCollection
    {
    }

    /// <summary>
    /// An entry of a list or tree of a wizard page: its text, icon, children and whether it may be
    /// selected or is enabled.
    /// </summary>
    public abstract class ScrollDataBase : ModelBase, IScrollData
    {
        private string text;
        private string additionalText;
        private bool isEnabled = true;
        private bool isSelected;
        private bool isExpanded;

        public virtual string Text
        {
            // Text is never null. Without set text it shows the data object's ToString, and
            // without a data object it is empty. Setting null reverts to the data text.
            get { return text ?? DataObject?.ToString() ?? string.Empty; }
            set
            {
                if (text != value)
                {
                    text = value;
                    RaisePropertyChanged(nameof(Text));
                }
            }
        }

        public string AdditionalText
        {
            get { return additionalText; }
            set
            {
                if (additionalText != value)
                {
                    additionalText = value;
                    RaisePropertyChanged(nameof(AdditionalText));
                }
            }
        }

        /// <summary>
        /// The default is empty, not null.
        /// </summary>
        public virtual string IconName { get; set; } = string.Empty;

        /// <summary>
        /// Transparent unless a subclass overrides it.
        /// </summary>
        public virtual Color IconBackground => Color.Transparent;

        /// <summary>
        /// The collection is fixed, so children are added to it and never replaced.
        /// </summary>
        public IScrollDataCollection Children { get; } = new ScrollDataCollection();

        /// <summary>Whether the entry can be selected (a heading cannot).</summary>
        public bool Selectable { get; set; } = true;

        /// <summary>Whether the entry can be chosen (moved to another list).</summary>
        public bool Chooseable { get; set; } = true;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        /// The object the entry stands for.
        /// </summary>
        public abstract object DataObject { get; }

        public override string ToString()
        {
            // Lists that show ToString show Text.
            return Text;
        }
    }

    /// <summary>
    /// An entry standing for an object of type T.
    /// </summary>
    public class ScrollData<T> : ScrollDataBase
    {
        protected T data;

        public ScrollData(T data)
        {
            this.data = data;
        }

        public T Data => data;

        public override object DataObject => data;
    }
}
