/*
 * Legend entry that mirrors a Channel. It shows the channel's display colour as a WPF brush and
 * its visibility from the channel style. It also holds one AcquisitionTextElement for each
 * acquisition of the channel's AcquisitionInterpreter sub-members. Setting Channel detaches every
 * handler from the old channel, its interpreters and its style, and disposes the old text
 * elements, then attaches to the new channel. MemberContentChanged keeps this in step when
 * interpreters or styles are added or removed later. For FusionChannels, the Modifying flag ties
 * visibility, text-element selection and the channel together in both directions. Dispose clears
 * Channel, which releases all of these subscriptions.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.Scope.Control.Properties;

    public class LegendElement : ColorViewModelBase
    {
        /// <summary>
        /// True only while OnVisibleChanged runs, so Style_VisibleChanged ignores style events that
        /// visibility pushes cause and does not feed the value back.
        /// </summary>
        private bool _setVisibility;
        private Channel _channel;
        private Brush _channelBrush;
        private bool _visible;
        private bool _canBeModified;
        private bool _canBeDeleted;
        private bool _IsSelectable;
        private RelayCommand _deleteCommand;
        private readonly ObservableCollection<AcquisitionTextElement> _textElements;
        /// <summary>
        /// Read-only view over _textElements that forwards its change notifications. Only
        /// AddAcquisition and RemoveAcquisition change the list.
        /// </summary>
        private readonly ReadOnlyObservableCollection<AcquisitionTextElement> _readOnlyTextElements;

        public LegendElement(Channel channel, bool canBeModified, bool canBeDeleted)
        {
            this._textElements = new ObservableCollection<AcquisitionTextElement>();
            this._readOnlyTextElements = new ReadOnlyObservableCollection<AcquisitionTextElement>(this._textElements);
            this.IsSelectable = false;
            // This is set before Channel because each text element takes CanBeModified when it is
            // created. Later changes are not passed to existing elements.
            this.CanBeModified = canBeModified;
            this.CanBeDeleted = canBeDeleted;
            this.Channel = channel;
            this.InitCommands();
        }

        public LegendElement(Channel channel, bool canBeModified, bool canBeDeleted, bool isSelectable)
            : this(channel, canBeModified, canBeDeleted)
        {
            // Channel was already set with IsSelectable false. This assignment passes the new
            // value to the text elements that exist by now.
            this.IsSelectable = isSelectable;
        }

        public event EventHandler Delete;

        public event EventHandler SetVisibility;

        public Channel Channel
        {
            get => this._channel;
            set
            {
                if (this._channel != value)
                {
                    // Detaching comes first, while Channel still returns the old instance.
                    this.OnBeforeChannelChanged();
                    this._channel = value;
                    OnChannelChanged();
                }
            }
        }

        private void OnBeforeChannelChanged()
        {
            if (this.Channel != null)
            {
                this.Channel.MemberContentChanged -= this.Channel_MemberContentChanged;
                this.Channel.DisplayColorChanged -= this.Channel_DisplayColorChanged;
                if(this.Channel is FusionChannel fusionChannel)
                {
                    fusionChannel.ModifyingChanged -= this.FusionChannel_ModifyingChanged;
                }
                foreach (var member in this.Channel.SubMember)
                {
                    if(member is AcquisitionInterpreter interpreter)
                    {
                        interpreter.BeforeAcquisitionChanged -= this.Interpreter_BeforeAcquisitionChanged;
                        interpreter.AcquisitionChanged -= this.Interpreter_AcquisitionChanged;
                        if (interpreter.Acquisition != null)
                        {
                            // Removing the old channel's acquisitions also disposes their text
                            // elements.
                            this.RemoveAcquisition(interpreter.Acquisition);
                        }
                    }
                }
                if (this.Channel.Style != null)
                {
                    this.Channel.Style.VisibleChanged -= this.Style_VisibleChanged;
                }
            }
            this.RaisePropertyChanging(nameof(this.Channel));
        }

        private void OnChannelChanged()
        {
            if (this.Channel != null)
            {
                this.Channel.MemberContentChanged += this.Channel_MemberContentChanged;
                this.Channel.DisplayColorChanged += Channel_DisplayColorChanged;

                if(this.Channel is FusionChannel fusionChannel)
                {
                    fusionChannel.ModifyingChanged += this.FusionChannel_ModifyingChanged;
                }

                this.SetColor();
                foreach (var member in this.Channel.SubMember)
                {
                    if (member is AcquisitionInterpreter interpreter)
                    {
                        interpreter.BeforeAcquisitionChanged += this.Interpreter_BeforeAcquisitionChanged;
                        interpreter.AcquisitionChanged += this.Interpreter_AcquisitionChanged;
                        if (interpreter.Acquisition != null)
                        {
                            this.AddAcquisition(interpreter.Acquisition);
                        }
                    }
                }
                if (this.Channel.Style != null)
                {
                    this.Channel.Style.VisibleChanged += this.Style_VisibleChanged;
                    // Taking the style's value can run OnVisibleChanged. That raises SetVisibility
                    // and, for a selectable FusionChannel, sets Modifying.
                    this.Visible = this.Channel.Style.Visible;
                }

                // Text elements created above are brought in line with the channel's current
                // Modifying flag.
                this._UpdateSelection();
            }
            // Raised even when the new channel is null.
            this.RaisePropertyChanged(nameof(this.Channel));
        }

        public Brush ChannelBrush
        {
            get => this._channelBrush;
            set
            {
                if (this._channelBrush != value)
                {
                    this._channelBrush = value;
                    OnChannelBrushChanged();
                }
            }
        }

        private void OnChannelBrushChanged()
        {
            base.RaisePropertyChanged(nameof(this.ChannelBrush));
        }

        public bool Visible
        {
            get => this._visible;
            set
            {
                if (this._visible != value)
                {
                    this._visible = value;
                    OnVisibleChanged();
                }
            }
        }

        private void OnVisibleChanged()
        {
            this.RaisePropertyChanged(nameof(this.Visible));
            this._setVisibility = true;
            if (this.Channel?.Style != null)
            {
                // SetVisibility handlers run while _setVisibility is true, so any style change
                // they cause is not echoed back into Visible.
                this.SetVisibility?.Invoke(this, EventArgs.Empty);
            }
            if (this.Channel is FusionChannel fusionChannel && this.IsSelectable)
            {
                // For a selectable FusionChannel, showing the entry sets Modifying and hiding
                // clears it. ModifyingChanged then updates the selection of every text element.
                fusionChannel.Modifying = this.Visible;
            }
            this._setVisibility = false;
        }

        public bool CanBeModified
        {
            get => this._canBeModified;
            set
            {
                if (_canBeModified != value)
                {
                    this._canBeModified = value;
                    OnCanBeModifiedChanged();
                }
            }
        }

        private void OnCanBeModifiedChanged()
        {
            base.RaisePropertyChanged(nameof(this.CanBeModified));
        }

        public bool CanBeDeleted
        {
            get => this._canBeDeleted;
            set
            {
                if (this._canBeDeleted != value)
                {
                    this._canBeDeleted = value;
                    OnCanBeDeletedChanged();
                }
            }
        }

        private void OnCanBeDeletedChanged()
        {
            base.RaisePropertyChanged(nameof(this.CanBeDeleted));
        }

        public bool IsSelectable
        {
            get => this._IsSelectable;
            set
            {
                if (this._IsSelectable != value)
                {
                    this._IsSelectable = value;
                    OnIsSelectableChanged();
                }
            }
        }

        private void OnIsSelectableChanged()
        {
            base.RaisePropertyChanged(nameof(this.IsSelectable));
            // Existing text elements take the new value. Elements added later receive it in
            // AddAcquisition.
            foreach (var element in this.TextElements)
            {
                element.IsSelectable = this.IsSelectable;
            }
        }

        public RelayCommand DeleteCommand
        {
            get { return _deleteCommand; }
            set
            {
                if (_deleteCommand != value)
                {
                    _deleteCommand = value;
                    OnDeleteCommandChanged();
                }
            }
        }

        private void OnDeleteCommandChanged()
        {
            base.RaisePropertyChanged(nameof(this.DeleteCommand));
        }

        public ReadOnlyObservableCollection<AcquisitionTextElement> TextElements => this._readOnlyTextElements;

        /// <summary>
        /// A null acquisition is ignored. A new element starts selected only when the channel is a
        /// FusionChannel that is currently Modifying, so any other channel starts unselected.
        /// </summary>
        protected void AddAcquisition(Acquisition acquisition)
        {
            if (acquisition != null)
            {
                bool isSelected = false;
                if (this.Channel is FusionChannel fusionChannel && fusionChannel.Modifying)
                {
                    isSelected = true;
                }
                AcquisitionTextElement element = new AcquisitionTextElement(acquisition, this.CanBeModified, isSelected, this.IsSelectable);
                element.CopyColors(this);
                element.IsSelectedChanged += this.Element_IsSelectedChanged;
                this._textElements.Add(element);
            }
        }

        protected void RemoveAcquisition(Acquisition acquisition)
        {
            // Only the first element matching the acquisition is removed, so an acquisition added
            // twice needs two calls to remove both.
            AcquisitionTextElement element = this._textElements.FirstOrDefault(x => x.Acquisition == acquisition);
            if (element != null)
            {
                element.IsSelectedChanged -= this.Element_IsSelectedChanged;
                this._textElements.Remove(element);
                // The handler is detached before the element is disposed, so the disposed element
                // no longer reaches this entry.
                element.Dispose();
            }
        }

        protected void SetColor()
        {
            if (this.Channel != null)
            {
                // Copies A, R, G and B one to one from the System.Drawing colour. For example,
                // Green (255, 0, 128, 0) stays (255, 0, 128, 0). A new brush is built on each
                // call, so ChannelBrush always counts as changed and notifies.
                this.ChannelBrush = new SolidColorBrush(Color.FromArgb(this.Channel.DisplayColor.A, this.Channel.DisplayColor.R, this.Channel.DisplayColor.G, this.Channel.DisplayColor.B));
            }
        }

        private void InitCommands()
        {
            this.DeleteCommand = new RelayCommand((x) =>
            {
                // CanBeDeleted is checked when the command runs, not when it is created, so later
                // changes to it take effect.
                if (this.CanBeDeleted)
                {
                    this.Delete?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        private void _UpdateSelection()
        {
            // Selection is changed only for FusionChannels.
            if(this.Channel is FusionChannel fusionChannel)
            {
                foreach (var element in this.TextElements)
                {
                    element.IsSelected = fusionChannel.Modifying;
                }
            }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            // _textElements is null only before this class's constructor assigns it. The check
            // covers calls made during base construction.
            if (this._textElements != null)
            {
                foreach (var element in this._textElements)
                {
                    element.CopyColors(this);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    // Setting Channel to null runs OnBeforeChannelChanged. That detaches every
                    // handler and disposes all text elements.
                    this.Channel = null;
                    this.ChannelBrush = null;
                }
            }
        }

        private void FusionChannel_ModifyingChanged(object sender, EventArgs e)
        {
            this._UpdateSelection();
        }

        /// <summary>
        /// Selecting or clearing any one text element sets Modifying. ModifyingChanged then gives
        /// all elements that same state, so selection acts on the whole channel.
        /// </summary>
        private void Element_IsSelectedChanged(object sender, EventArgs e)
        {
            if(this.Channel is FusionChannel fusionChannel)
            {
                if(sender is AcquisitionTextElement element)
                {
                    fusionChannel.Modifying = element.IsSelected;
                }
            }
        }

        private void Channel_DisplayColorChanged(object sender, EventArgs e)
        {
            this.SetColor();
        }

        /// <summary>
        /// This works with Interpreter_AcquisitionChanged: the element of the outgoing acquisition
        /// is dropped here, and the incoming one is added after the swap.
        /// </summary>
        private void Interpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            if (sender is AcquisitionInterpreter interpreter)
            {
                if (interpreter.Acquisition is Acquisition acquisition)
                {
                    this.RemoveAcquisition(acquisition);
                }
            }
        }

        private void Interpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            if (sender is AcquisitionInterpreter interpreter)
            {
                if (interpreter.Acquisition is Acquisition acquisition)
                {
                    this.AddAcquisition(acquisition);
                }
            }
        }

        private void Channel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Added and Removed may each be null, and each is checked on its own.
            if (e.Added != null)
            {
                foreach (var member in e.Added)
                {
                    if (member is AcquisitionInterpreter interpreter)
                    {
                        interpreter.BeforeAcquisitionChanged += this.Interpreter_BeforeAcquisitionChanged;
                        interpreter.AcquisitionChanged += this.Interpreter_AcquisitionChanged;
                        if (interpreter.Acquisition != null)
                        {
                            this.AddAcquisition(interpreter.Acquisition);
                        }
                    }
                    else if (member is ChannelStyle style)
                    {
                        style.VisibleChanged += this.Style_VisibleChanged;
                        // A newly added style takes over visibility at once. When a style is
                        // removed, only its handler is detached and Visible keeps its value.
                        this.Visible = style.Visible;
                    }
                }
            }
            if (e.Removed != null)
            {
                foreach (var member in e.Removed)
                {
                    if (member is AcquisitionInterpreter interpreter)
                    {
                        interpreter.BeforeAcquisitionChanged -= this.Interpreter_BeforeAcquisitionChanged;
                        interpreter.AcquisitionChanged -= this.Interpreter_AcquisitionChanged;
                        if (interpreter.Acquisition != null)
                        {
                            this.RemoveAcquisition(interpreter.Acquisition);
                        }
                    }
                    else if (member is ChannelStyle style)
                    {
                        style.VisibleChanged -= this.Style_VisibleChanged;
                    }
                }
            }
        }

        private void Style_VisibleChanged(object sender, EventArgs e)
        {
            // This reads the channel's current Style rather than the sender, and ignores the event
            // while this entry is itself pushing visibility.
            if (this.Channel?.Style != null && !this._setVisibility)
            {
                this.Visible = this.Channel.Style.Visible;
            }
        }
    }

}
