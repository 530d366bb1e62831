namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using Converter;
    using Helper;
    using Properties;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

    /// <summary>
    /// Class of an image marker
    /// </summary>
    public class ImageMarker : TimeMarker, IAcquisitionContainer
    {
        /// <summary>
        /// Real Client-Object of the initial marker overview
        /// </summary>
        private DisplayGroupMarker clientOverviewMarker;

        /// <summary>
        /// Object for lock assignment
        /// </summary>
        private readonly object LockUpdateData = new object();

        /// <summary>
        /// Live and offline mode
        /// </summary>
        private bool _Live;

        /// <summary>
        /// Display group for telegram data
        /// </summary>
        private DisplayGroup _ImageDisplayGroup;

        /// <summary>
        /// Display group for telegram data
        /// </summary>
        private DisplayGroup _ImageOverviewDisplayGroup;

        /// <summary>
        /// Acquisition from which the picture originates
        /// </summary>
        private Acquisition _ImageAcquisition;

        /// <summary>
        /// Internal object of acquisition GUID.
        /// </summary>
        private Guid _ImageAcquisitionGuid;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageMarker" /> class.
        /// </summary>
        public ImageMarker()
        {
            Name = Resource.ImageMarker_ImageMarker_Image;
            Icon = Resource.ImageMarker;
        }

        /// <summary>
        /// Constructing the copy of an ImageMarker
        /// </summary>
        /// <param name="imageMarker">The image marker.</param>
        public ImageMarker(ImageMarker imageMarker) : base(imageMarker)
        {
            Name = Resource.ImageMarker_ImageMarker_Image;
            Icon = Resource.ImageMarker;
        }

        /// <summary>
        /// Delegate for an event to query whether the overview should be displayed
        /// </summary>
        /// <returns>returns true if overview should be given</returns>
        public delegate bool DelShowLiveOverview();

        /// <summary>
        /// Event for new image data
        /// </summary>
        public event EventHandler<BitmapArgs> UpdateImage;

        /// <summary>
        /// Event for overview image data
        /// </summary>
        public event EventHandler<BitmapArgs> UpdateOverviewImage;

        /// <summary>
        /// Delegate for an event to query whether the overview should be displayed
        /// </summary>
        /// <returns>returns true if overview should be given</returns>
        [Browsable(false)]
        [XmlIgnore]
        public DelShowLiveOverview ShowLiveOverview { get; set; }

        /// <summary>
        /// The menu panel opportunities
        /// </summary>
        /// <value>The menu style.</value>
        [XmlIgnore]
        [Visible(false)]
        [Browsable(false)]
        public ChartMenuStyle MenuStyle => this.SubMember.OfType<ChartMenuStyle>().FirstOrDefault();

        /// <summary>
        /// The Image stream style
        /// </summary>
        /// <value>The image stream style.</value>
        [XmlIgnore]
        [Visible(false)]
        [Browsable(false)]
        public ImageStreamStyle ImageStreamStyle => this.SubMember.OfType<ImageStreamStyle>().FirstOrDefault();

        /// <summary>
        /// Live mode of measurement
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public bool Live
        {
            get
            {
                return this._Live;
            }
            set
            {
                if (this._Live != value)
                {
                    // The command text shows the new value first and the previous one second.
                    MeasurementCommand cmd = new MeasurementCommand($"{this.Title}.Live <{value}->{this._Live}>", this.Namespace);
                    // A handler of LiveValidating can veto the change. In that case nothing
                    // changes and no undo step is added.
                    if (this.OnLiveValidating(value))
                    {
                        cmd.PreValue = this._Live;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeLiveChanged();
                            this._Live = (bool)preVal;
                            this.OnLiveChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeLiveChanged();
                            this._Live = (bool)setVal;
                            this.OnLiveChanged();
                        };
                        // Direct set, undo and redo all run the same Before/assign/After sequence,
                        // so buttons and marker settings are refreshed each time.
                        this.OnBeforeLiveChanged();
                        this._Live = value;
                        this.OnLiveChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Called before Live value chenged and it can be interrupted.
        /// </summary>
        /// <param name="value">Changed Live value.</param>
        ///
        /// <returns>
        /// Returns false if the Live change should not break through
        /// </returns>
        protected internal virtual bool OnLiveValidating(bool value)
        {
            var args = new ValidatingEventArgs(value);
            this.LiveValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Occurs when Live checking.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LiveValidating;

        /// <summary>
        /// Called when [before Live changed].
        /// </summary>
        protected internal virtual void OnBeforeLiveChanged()
        {
            this.RaisePropertyChanging("Live");
        }

        /// <summary>
        /// Occurs if the Live value beein changes.
        /// </summary>
        public event EventHandler LiveChanged;

        /// <summary>
        /// Called when [Live changed].
        /// </summary>
        protected internal virtual void OnLiveChanged()
        {
            // After a mode change, the buttons and the marker position or lock are recomputed from
            // the new Live value.
            this.LiveChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("Live", false);
            this.RaiseRefreshPropertyGrid();
            this.RefreshButtons();
            this.RefreshMarkerSettings();
        }

        /// <summary>
        /// Display groups for telegram data
        /// </summary>
        [XmlIgnore]
        private DisplayGroup ImageDisplayGroup
        {
            get
            {
                return this._ImageDisplayGroup;
            }
            set
            {
                if (value != this._ImageDisplayGroup)
                {
                    // The old group is unsubscribed only if there was one, and the new one is
                    // subscribed afterwards. This keeps exactly one handler pair per group.
                    if (this._ImageDisplayGroup != null)
                    {
                        this.OnBeforeImageDisplayGroupChanged();
                    }

                    this._ImageDisplayGroup = value;
                    this.OnImageDisplayGroupChanged();
                }
            }
        }

        /// <summary>
        /// pre- operation, if property the  for telegram data changed
        /// </summary>
        protected virtual void OnBeforeImageDisplayGroupChanged()
        {
            if (this.ImageDisplayGroup != null)
            {
                this.ImageDisplayGroup.DisplayEvent -= this.ImageDisplayGroup_DisplayEvent;
                this.ImageDisplayGroup.LiveEvent -= this.ImageDisplayGroup_LiveEvent;
            }
        }

        /// <summary>
        /// Post- operation exists, if the value of the for telegram data changed
        /// </summary>
        protected virtual void OnImageDisplayGroupChanged()
        {
            if (this.ImageDisplayGroup != null)
            {
                this.ImageDisplayGroup.DisplayEvent += this.ImageDisplayGroup_DisplayEvent;
                this.ImageDisplayGroup.LiveEvent += this.ImageDisplayGroup_LiveEvent;
                // A newly attached group always begins stopped, in offline mode.
                this.StopLivePlayback();
            }
        }

        /// <summary>
        /// Image display groups for telegram data
        /// </summary>
        [XmlIgnore]
        private DisplayGroup ImageOverviewDisplayGroup
        {
            get
            {
                return this._ImageOverviewDisplayGroup;
            }
            set
            {
                if (value != this._ImageOverviewDisplayGroup)
                {
                    // This null check is required, because
                    // OnBeforeImageOverviewDisplayGroupChanged unsubscribes without testing for
                    // null.
                    if (this._ImageOverviewDisplayGroup != null)
                    {
                        this.OnBeforeImageOverviewDisplayGroupChanged();
                    }

                    this._ImageOverviewDisplayGroup = value;
                    this.OnImageOverviewDisplayGroupChanged();
                }
            }
        }

        /// <summary>
        /// pre- operation, if property the for telegram data changed
        /// </summary>
        protected virtual void OnBeforeImageOverviewDisplayGroupChanged()
        {
            // Precondition: the overview group is not null; the setter guarantees this.
            this.ImageOverviewDisplayGroup.DisplayEvent -= this.ImageOverviewDisplayGroup_DisplayEvent;
        }

        /// <summary>
        /// Post- operation exists, if the value of the for telegram data changed
        /// </summary>
        protected virtual void OnImageOverviewDisplayGroupChanged()
        {
            if (this.ImageOverviewDisplayGroup != null)
            {
                this.ImageOverviewDisplayGroup.DisplayEvent += this.ImageOverviewDisplayGroup_DisplayEvent;
            }
        }

        /// <summary>
        /// Object of the Image channel
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName("ImageMarker.ImageAcquisition")]
        [ResourceDescription("ImageMarker.ImageAcquisition")]
        [ResourceCategory("Picture")]
        [XmlIgnore]
        [Visible(false)]
        public Acquisition ImageAcquisition
        {
            get
            {
                return this._ImageAcquisition;
            }

            set
            {
                if (this._ImageAcquisition != value)
                {
                    // The whole swap runs under LockUpdateData, so binding and unbinding cannot
                    // interleave with BindMarker, RefreshValue or DisConnect on another thread.
                    lock (this.LockUpdateData)
                    {
                        MeasurementCommand cmd = new MeasurementCommand($"{this.Title}.ImageAcquisition <{value}->{this._ImageAcquisition}>", this.Namespace);
                        if (this.OnImageAcquisitionValidating(value))
                        {
                            cmd.PreValue = this._ImageAcquisition;
                            cmd.SetValue = value;
                            // Undo and redo repeat the same teardown-then-assign-then-bind
                            // sequence as a direct set, so event subscriptions and channel
                            // bindings stay balanced.
                            cmd.UndoAction = (preVal) =>
                            {
                                if (this._ImageAcquisition != null)
                                {
                                    this.OnBeforeImageAcquisitionChanged();
                                }

                                this._ImageAcquisition = (Acquisition)preVal;
                                this.OnImageAcquisitionChanged();
                            };
                            cmd.RedoAction = (setVal) =>
                            {
                                if (this._ImageAcquisition != null)
                                {
                                    this.OnBeforeImageAcquisitionChanged();
                                }

                                this._ImageAcquisition = (Acquisition)setVal;
                                this.OnImageAcquisitionChanged();
                            };
                            // The old acquisition is torn down only when one exists, because
                            // OnBeforeImageAcquisitionChanged dereferences ImageAcquisition
                            // without checking it.
                            if (this._ImageAcquisition != null)
                            {
                                this.OnBeforeImageAcquisitionChanged();
                            }

                            this._ImageAcquisition = value;
                            this.OnImageAcquisitionChanged();
                            // The command is recorded only after the change has been applied; a
                            // cancelled validation records nothing.
                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called before ImageAcquisition value chenged and it can be interrupted.
        /// </summary>
        /// <param name="value">Changed ImageAcquisition value.</param>
        ///
        /// <returns>
        /// Returns false if the ImageAcquisition change should not break through
        /// </returns>
        protected internal virtual bool OnImageAcquisitionValidating(Acquisition value)
        {
            var args = new ValidatingEventArgs(value);
            this.ImageAcquisitionValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Occurs when ImageAcquisition checking.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ImageAcquisitionValidating;

        /// <summary>
        /// Occurs if the ImageAcquisition value beein changes.
        /// </summary>
        public event EventHandler BeforeImageAcquisitionChanged;

        /// <summary>
        /// Called when [before ImageAcquisition changed].
        /// </summary>
        protected internal virtual void OnBeforeImageAcquisitionChanged()
        {
            // Order matters: playback stops and the sample-time handler and channel are detached
            // while ImageAcquisition still holds the old value.
            this.BeforeImageAcquisitionChanged?.Invoke(this, EventArgs.Empty);
            this.StopLivePlayback();
            this.RaisePropertyChanging("ImageAcquisition");
            this.ImageAcquisition.BaseSampleTimeChanged -= this.ImageAcquisition_BaseSampleTimeChanged;
            this.UnbindImageChannel();
            // The cached image of the old acquisition is dropped and listeners get a null image,
            // so no stale picture stays on screen.
            if (this.ValueDict.ContainsKey(this.ImageAcquisition))
            {
                this.ValueDict.Remove(this.ImageAcquisition);
                this.UpdateImage?.Invoke(this, null);
            }

            this.RefreshButtons();
        }

        /// <summary>
        /// Occurs if the ImageAcquisition value beein changes.
        /// </summary>
        public event EventHandler ImageAcquisitionChanged;

        /// <summary>
        /// Called when [after ImageAcquisition changed].
        /// </summary>
        protected internal virtual void OnImageAcquisitionChanged()
        {
            ImageAcquisitionChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ImageAcquisition", true);
            // The GUID is kept in step with the object. Setting it here goes through the GUID
            // setter and adds its own undo command.
            ImageAcquisitionGuid = ImageAcquisition == null ? Guid.Empty : ImageAcquisition.Guid;
            if (this.ImageAcquisition != null)
            {
                this.ImageAcquisition.BaseSampleTimeChanged += this.ImageAcquisition_BaseSampleTimeChanged;
                this.BindImageChannel();

                // Binding to the display groups only happens when the channel exists. Display
                // starts immediately only while recording.
                if (this.ImageDisplayGroup != null && this.ImageAcquisition.ScopeClientChannel != null)
                {
                    this.ImageDisplayGroup.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                    this.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                    this.ImageDisplayGroup.RefreshMarkerValues();
                    if (this.ScopeState == ScopeViewState.Record)
                    {
                        this.ImageDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
                        this.ImageDisplayGroup.StartDisplay();
                    }
                }

                if (this.ImageOverviewDisplayGroup != null && this.ImageAcquisition.ScopeClientChannel != null)
                {
                    this.ImageOverviewDisplayGroup.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                    this.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                    if (this.ScopeState == ScopeViewState.Record)
                    {
                        this.ImageOverviewDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
                        // In live mode the overview is not started, because live playback and the
                        // overview are kept exclusive.
                        if (!this.Live)
                        {
                            this.ImageOverviewDisplayGroup.StartDisplay();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the sample time changes, each group's single display width is set to the new sample
        /// time.
        /// </summary>
        private void ImageAcquisition_BaseSampleTimeChanged(object sender, EventArgs e)
        {
            if (this.ImageDisplayGroup != null)
            {
                this.ImageDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
            }

            if (this.ImageOverviewDisplayGroup != null)
            {
                this.ImageOverviewDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
            }
        }

        /// <summary>
        /// Gets or sets the image acquisition unique identifier.
        /// </summary>
        /// <value>
        /// The image acquisition unique identifier.
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("ImageMarker.ImageAcquisition")]
        [ResourceDescription("ImageMarker.ImageAcquisition")]
        [ResourceCategory("Picture")]
        [TypeConverter(typeof(ImageAcquisitionConverter))]
        public Guid ImageAcquisitionGuid
        {
            get
            {
                return this._ImageAcquisitionGuid;
            }

            set
            {
                if (this._ImageAcquisitionGuid != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand($"{this.Title}.ImageAcquisitionGuid <{value}->{this._ImageAcquisitionGuid}>", this.Namespace);
                    // A vetoed change leaves the GUID unchanged and adds no command.
                    if (this.OnImageAcquisitionGuidValidating(value))
                    {
                        cmd.PreValue = this._ImageAcquisitionGuid;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeImageAcquisitionGuidChanged();
                            this._ImageAcquisitionGuid = (Guid)preVal;
                            this.OnImageAcquisitionGuidChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeImageAcquisitionGuidChanged();
                            this._ImageAcquisitionGuid = (Guid)setVal;
                            this.OnImageAcquisitionGuidChanged();
                        };
                        this.OnBeforeImageAcquisitionGuidChanged();
                        this._ImageAcquisitionGuid = value;
                        this.OnImageAcquisitionGuidChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Called before ImageAcquisitionGuid value chenged and it can be interrupted.
        /// </summary>
        /// <param name="value">Changed ImageAcquisitionGuid value.</param>
        ///
        /// <returns>
        /// Returns false if the ImageAcquisitionGuid change should not break through
        /// </returns>
        protected internal virtual bool OnImageAcquisitionGuidValidating(Guid value)
        {
            var args = new ValidatingEventArgs(value);
            this.ImageAcquisitionGuidValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Occurs when ImageAcquisitionGuid checking.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ImageAcquisitionGuidValidating;

        /// <summary>
        /// Called when [before ImageAcquisitionGuid changed].
        /// </summary>
        protected internal virtual void OnBeforeImageAcquisitionGuidChanged()
        {
            this.RaisePropertyChanging("ImageAcquisitionGuid");
        }

        /// <summary>
        /// Occurs if the ImageAcquisitionGuid value beein changes.
        /// </summary>
        public event EventHandler ImageAcquisitionGuidChanged;

        /// <summary>
        /// Called when [after ImageAcquisitionGuid changed].
        /// </summary>
        protected internal virtual void OnImageAcquisitionGuidChanged()
        {
            this.ImageAcquisitionGuidChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ImageAcquisitionGuid");
        }

        /// <summary>
        /// Public for New picture data
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="timestamp">timestamp</param>
        internal void AddImageValue(object value, long timestamp)
        {
            // Values that are not a ByteImage are skipped, but the buttons are still refreshed.
            ByteImage image = value as ByteImage;
            if (image != null)
            {
                this.RefreshPictureData(image, timestamp);
            }

            this.RefreshButtons();
        }

        /// <summary>
        /// Clears the background image.
        /// </summary>
        internal void ClearBackgroundImage()
        {
            // The ContainsKey check avoids a missing-key case; listeners always get a null image
            // afterwards.
            if (this.ValueDict.ContainsKey(this.ImageAcquisition))
            {
                this.ValueDict.Remove(this.ImageAcquisition);
            }

            this.UpdateImage?.Invoke(this, null);
            this.RefreshButtons();
        }

        /// <summary>
        /// Gets the display groups.
        /// </summary>
        /// <returns>Whole display groups off markers</returns>
        internal IEnumerable<DisplayGroup> GetDisplayGroups()
        {
            // Only groups that exist are yielded, so the result may be empty when disconnected.
            if (this.ImageDisplayGroup != null)
            {
                yield return this.ImageDisplayGroup;
            }

            if (this.ImageOverviewDisplayGroup != null)
            {
                yield return this.ImageOverviewDisplayGroup;
            }
        }

        /// <summary>
        /// Refreshes the picture data.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="timestamp">The timestamp.</param>
        public void RefreshPictureData(ByteImage image, long timestamp)
        {
            try
            {
                // The same image object arriving again is ignored, so UpdateImage is not raised
                // twice for one frame.
                if (this.ValueDict.ContainsKey(this.ImageAcquisition) && this.ValueDict[this.ImageAcquisition] == image)
                {
                    return;
                }

                // Any exception thrown here, including on a null image, goes to Errorhandler
                // instead of reaching the display event.
                var data = image.ImageData[10];
                this.AddValue(this.ImageAcquisition, image);
                this.UpdateImage?.Invoke(this, new BitmapArgs(timestamp, image));
                // Copy to clipboard is enabled only once an image is stored for the current
                // acquisition.
                if (this.ValueDict != null && this.ImageAcquisition != null && this.ValueDict.ContainsKey(this.ImageAcquisition) && this.MenuStyle != null)
                {
                    this.MenuStyle.EnabledButtons |= ButtonsEnabled.CopyToClipboard;
                }
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
            }
        }

        /// <summary>
        /// The current image data
        /// </summary>
        /// <returns>Return the current image data</returns>
        public ByteImage GetCurrentImageData()
        {
            ByteImage image;
            if (this.ImageAcquisition != null && this.ValueDict.ContainsKey(this.ImageAcquisition))
            {
                image = this.ValueDict[this.ImageAcquisition] as ByteImage;
                if (image != null)
                {
                    return image;
                }
            }

            // When nothing is cached, the image is fetched from the display group at the marker
            // time. This only happens once the scope is at least online.
            if (this.ScopeState >= ScopeViewState.Connected)
            {
                Tuple<long, object> value = this.GetValue(this.TimePosition);
                if (value != null)
                {
                    image = value.Item2 as ByteImage;
                    if (image != null)
                    {
                        // The fetched image is cached, so the next call returns it from ValueDict
                        // without asking the group again.
                        this.ValueDict.Add(this.ImageAcquisition, image);
                        return image;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The current image
        /// </summary>
        /// <returns>Return the current image </returns>
        public Bitmap GetCurrentImage()
        {
            try
            {
                ByteImage image = this.GetCurrentImageData();
                if (image != null)
                {
                    return Helper.ConvertHelper.ConvertToBitmap(image.ImageData);
                }
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
            }

            return null;
        }

        /// <summary>
        /// Error handling of the values at execution
        /// </summary>
        /// <param name="err">Error object</param>
        public void Errorhandler(Exception err)
        {
            base.Errorhandler(err);
        }

        /// <summary>
        /// The display color has been changed.
        /// </summary>
        protected override void OnDisplayColorChanged()
        {
            base.OnDisplayColorChanged();

            if (this.ImageStreamStyle != null && this.DisplayColor != this.ImageStreamStyle.DisplayColor)
            {
                // When the stream style still has the Plum color, it takes the marker color
                // without a question. Any other color is overwritten only after a Yes answer, or
                // always when messages are suppressed.
                if (this.ImageStreamStyle.DisplayColor == Color.Plum)
                {
                    this.ImageStreamStyle.DisplayColor = this.DisplayColor;
                }
                else
                {
                    IAnswer answer = null;
                    if (!this.SuppressMessages)
                    {
                        answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(Resource.Message_ImageStreamStyle_MarkerColorToMagnifier_Title, Resource.Message_ImageStreamStyle_MarkerColorToMagnifier_Text, "LineColorToMarkColor", StandardAnswers.No));
                    }

                    // With messages suppressed, no question is asked and the color is copied as if
                    // the answer were Yes.
                    if (this.SuppressMessages || (answer is StandardAnswer && ((StandardAnswer)answer).Result == StandardAnswers.Yes))
                    {
                        this.ImageStreamStyle.DisplayColor = this.DisplayColor;
                    }
                }
            }
        }

        /// <summary>
        /// Indicate if this member is a valid child of this object.
        /// </summary>
        /// <param name="add">Proposed new member.</param>
        /// <exception cref="WrongChildTypeException">Cannot accept child of type {add.GetType().Name}</exception>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // Only a menu style and an image stream style are accepted as children; anything else
            // throws.
            if (!(add is ChartMenuStyle) && !(add is ImageStreamStyle))
            {
                throw new WrongChildTypeException(this, add);
            }

            base._AddMember(add);
        }

        /// <summary>
        /// Called when [time position changed].
        /// </summary>
        protected internal override void OnTimePositionChanged()
        {
            base.OnTimePositionChanged();
            // Each move of the marker reloads the image at the new time.
            this.RefreshValue();
        }

        /// <summary>
        /// Gets the value from the display group
        /// </summary>
        /// <remarks>
        /// <para>If data is available in the display guides for the specified timestamp, the image and the corresponding timestamp will be returned as tuples.
        /// The exact time of the delivered image can deviate from the marker time because, of course, a certain time has to be specified for the data request.</para>
        /// <para>If no data is available, the value null and therefore also no display of the marker image will be returned.</para>
        /// </remarks>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>Return the value</returns>
        public Tuple<long, object> GetValue(long timestamp)
        {
            // Null is returned unless the group exists and the acquisition's channel is bound to
            // it.
            if (this.ImageDisplayGroup != null && this.ImageAcquisition != null && this.ImageAcquisition.ScopeClientChannel != null && this.ImageDisplayGroup.IsBind(this.ImageAcquisition.ScopeClientChannel))
            {
                return this.ImageDisplayGroup.PickDataAndTime(timestamp, this.ImageAcquisition.ScopeClientChannel);
            }

            return null;
        }

        /// <summary>
        /// Gets a range of images from the display groups based on the the timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp where to start from.</param>
        /// <param name="includeTimestamp">Indicate if the timestamp should be included in the result.</param>
        /// <param name="elementShifts">The sample steps where to start to search from.</param>
        /// <returns>Returns a range of images.</returns>
        /// <seealso cref="TimeMarker.GetValue(long)"/>
        public List<Tuple<long, object>> GetImageRange(long timestamp, bool includeTimestamp, params int[] elementShifts)
        {
            // An empty list is returned when no group or channel is bound.
            List<Tuple<long, object>> imagesList = new List<Tuple<long, object>>();
            if (this.ImageDisplayGroup != null && this.ImageAcquisition != null && this.ImageAcquisition.ScopeClientChannel != null && this.ImageDisplayGroup.IsBind(this.ImageAcquisition.ScopeClientChannel))
            {
                // The frame at the timestamp is added here only when no shift of 0 is passed, so
                // it is never requested twice.
                if (includeTimestamp && !elementShifts.Contains(0))
                {
                    imagesList.Add(this.ImageDisplayGroup.PickDataAndTime(timestamp, this.ImageAcquisition.ScopeClientChannel));
                }

                foreach (int shift in elementShifts)
                {
                    long futureTimestamp = timestamp + (this.ImageAcquisition.SampleTime * shift);
                    // A shifted frame is kept only if its time, widened by one sample on each
                    // side, overlaps the recorded range. For example, with SampleTime 10,
                    // RecordStartTime 100 and shift -3 from timestamp 125, the shifted time is 95,
                    // and 95 + 10 >= 100, so that frame is still requested.
                    if ((futureTimestamp + this.ImageAcquisition.SampleTime) >= this.ImageDisplayGroup.RecordStartTime && (futureTimestamp - this.ImageAcquisition.SampleTime) <= this.ImageDisplayGroup.EndTime)
                    {
                        // The shift goes to the group as a sample count; the computed time above
                        // is used only for the range check.
                        imagesList.Add(this.ImageDisplayGroup.PickDataAndTime(timestamp, shift, this.ImageAcquisition.ScopeClientChannel));
                    }
                }
            }

            // PickDataAndTime may return null for a position without data. Those entries are
            // dropped before sorting, because sorting by Item1 would throw on them.
            imagesList.RemoveAll(x => x == null);
            // The result is sorted by time, whatever order the shifts were passed in.
            imagesList.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            return imagesList;
        }

        /// <summary>
        /// Sets the marker to create a copy of the original image
        /// </summary>
        /// <param name="org">The original marker for the copy</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            ImageMarker aMarker = org as ImageMarker;
            if (aMarker != null)
            {
                // Only the GUID is copied. The acquisition object is resolved later through
                // RefreshGUIDReferences.
                this.ImageAcquisitionGuid = aMarker.ImageAcquisitionGuid;
            }
        }

        /// <summary>
        /// Refreshes the GUID references
        /// </summary>
        /// <param name="keyValuePairs">Dictionary contain target guids with its object reference.</param>
        protected override void RefreshGUIDReferences(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferences(keyValuePairs);

            // A GUID with no entry in the map leaves the current acquisition as it is.
            if (keyValuePairs.ContainsKey(this.ImageAcquisitionGuid))
            {
                this.ImageAcquisition = (Acquisition)keyValuePairs[this.ImageAcquisitionGuid];
            }
        }

        /// <summary>
        /// Prepare the registration of the Drag&amp;Drop Elements
        /// </summary>
        /// <param name="element">Element for Drag &amp;Drop</param>
        /// <param name="keyState">Information about whether something was pressed during the drag and drop</param>
        /// <returns>Valid interaction</returns>
        protected override InteractionType _PrepaireInteraction(object element, uint keyState)
        {
            string targetBrowserXmlString = element as string;
            if (targetBrowserXmlString != null)
            {
                // Target browser XML is accepted only when it contains a vision type.
                if (InteractionHelper.GetStringType(targetBrowserXmlString) == StringType.TargetBrowserXML && InteractionHelper.ContainsTBStringVisionType(targetBrowserXmlString))
                {
                    return InteractionType.Copy;
                }
            }
            else
            {
                if (element is Acquisition)
                {
                    var acquisition = element as Acquisition;
                    // Only acquisitions with an image data type can be linked.
                    if (DataTypeConverter.IsImage(acquisition.DataType))
                    {
                        return InteractionType.Link;
                    }
                }
            }

            return base._PrepaireInteraction(element, keyState);
        }

        /// <summary>
        /// Process Link for the associated Drag &amp; Drop elements
        /// </summary>
        /// <param name="elements">associated elements</param>
        protected override void _Link(List<object> elements)
        {
            var list = InteractionHelper.RefreshGuidDropData(elements, this.Namespace).OfType<Acquisition>();
            // With several image acquisitions dropped, each one is assigned in turn, so the last
            // one stays bound.
            foreach (var acquisition in list.Where(x => DataTypeConverter.IsImage(x.DataType)))
            {
                this.ImageAcquisition = acquisition;
            }
        }

        /// <summary>
        /// Process Copy for the associated Drag &amp; Drop elements
        /// </summary>
        /// <param name="elements">associated elements</param>
        /// <param name="useOneParent">Indicator whether only an association is created</param>
        /// <param name="sortPriority">The order of the elements for which the order should be given</param>
        protected override void _Copy(List<object> elements, bool useOneParent, int sortPriority)
        {
            //// both, AdsAcquisition and MqttAcquisition have the same requirement and result with the image chart marker; so there is no need to differentiate between both
            foreach (object element in elements)
            {
                string targetBrowserXmlString = element as string;
                if (targetBrowserXmlString != null && InteractionHelper.GetStringType(targetBrowserXmlString) == StringType.TargetBrowserXML)
                {
                    var acquisitions = Acquisition.AcquisitionsFromXml(targetBrowserXmlString, false);
                    var acq = acquisitions.Where(x => DataTypeConverter.IsImage(x.DataType)).ToList();

                    ////Process specific ADS acquisitions.
                    var adsAcquisitions = acq.OfType<AdsAcquisition>();
                    foreach (AdsAcquisition aq in adsAcquisitions)
                    {
                        // A fresh copy is bound instead of the parsed object, and each assignment
                        // adds an undo step.
                        AdsAcquisition acquisition = new AdsAcquisition();
                        acquisition.SetCopy(aq);
                        this.ImageAcquisition = acquisition;
                    }

                    // MQTT acquisitions are processed after ADS ones, so an MQTT image wins when
                    // both are present.
                    var mqttAcquisitions = acq.OfType<MqttAcquisition>();
                    foreach (MqttAcquisition acq2 in mqttAcquisitions)
                    {
                        MqttAcquisition acquisition = new MqttAcquisition();
                        acquisition.SetCopy(acq2);
                        this.ImageAcquisition = acquisition;
                    }
                }
            }
        }

        /// <summary>
        /// Create the icon of the object
        /// </summary>
        protected override void CreateIcon()
        {
            this.Icon = Resource.ImageMarker;
        }

        /// <summary>
        /// Clears the values.
        /// </summary>
        /// <param name="onlyConnectableMember">remove only members which wich not connected to an real datapoint</param>
        internal override void ClearValues(bool onlyConnectableMember = true)
        {
            base.ClearValues(onlyConnectableMember);
            this.UpdateImage?.Invoke(this, null);
        }

        /// <summary>
        /// Clears the data values.
        /// </summary>
        public void ClearDataValues()
        {
            // The write lock is tried for at most 1000 ms. If it cannot be taken, no values are
            // removed, but the markers and the image view are still refreshed.
            if (this.valueDictLockObject.TryEnterWriteLock(1000))
            {
                try
                {
                    // Every stored value is removed except the one for the image acquisition, so
                    // the shown image survives.
                    var list = this.ValueDict.Keys.ToList();
                    if (list.Contains(this.ImageAcquisition))
                    {
                        list.Remove(this.ImageAcquisition);
                    }

                    foreach (var item in list)
                    {
                        this.ValueDict.Remove(item);
                    }
                }
                finally
                {
                    this.valueDictLockObject.ExitWriteLock();
                }
            }

            // Listeners are notified even when the lock timed out.
            base.RaiseNewMarkerValues();
            this.UpdateImage?.Invoke(this, null);
        }

        /// <summary>
        /// Updates the property attributes in the property grid depending on the current Live mode
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            this.SetBrowsable(false, new string[] { "Title" });
            // Position, attachment and locking are read-only while live, because
            // RefreshMarkerSettings controls them.
            this.SetReadOnly(this.Live, new string[] { "Position", "AttachToAxis", "Locked" });
        }

        /// <summary>
        /// Called when [project state changed].
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            this.OnPropertyAttributesChanged();
            this.RefreshButtons();
        }

        /// <summary>
        /// Returns all context menu commands of the current object
        /// </summary>
        /// <returns>Context menu commands</returns>
        public override MenuCommand[] GetCommands()
        {
            var overrideCommands = base.GetCommands().ToList();
            // The command is enabled only when an acquisition is set; its action does nothing.
            overrideCommands.Add(new MenuCommand("GoToAcquisition", (o) => { }, this.ImageAcquisition != null, true, false));
            return overrideCommands.ToArray();
        }

        /// <summary>
        /// Called when attach to axis changed.
        /// </summary>
        protected override void OnAttachToAxisChanged()
        {
            base.OnAttachToAxisChanged();
            // Attaching to the axis while the group is live stops live playback.
            if (this.ImageDisplayGroup != null && this.ImageDisplayGroup.Live && this.AttachToAxis)
            {
                this.ImageDisplayGroup?.StopDisplay();
            }
        }

        /// <summary>
        /// Image of the display group received
        /// </summary>
        /// <param name="sender">transmitter</param>
        /// <param name="e">received data</param>
        private void ImageDisplayGroup_DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            // Frames that only refresh the time carry no image to store.
            if (!e.RefreshTimeOnly)
            {
                try
                {
                    foreach (var channel in e.ChannelFrames)
                    {
                        if (this.ImageAcquisition != null && this.ImageAcquisition.ScopeClientChannel == channel.Channel && channel.Values != null && channel.Values.Count > 0)
                        {
                            // Only the newest value and time of the frame are used; older values
                            // in the same frame are skipped.
                            this.AddImageValue(channel.Values.LastOrDefault(), channel.Times.LastOrDefault());
                        }
                    }
                }
                catch (Exception)
                {
                    // do nothing: data cannot be written to chart
                }
            }
        }

        /// <summary>
        /// Overview images of the display group received
        /// </summary>
        /// <param name="sender">transmitter</param>
        /// <param name="e">received data</param>
        private void ImageOverviewDisplayGroup_DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            if (!e.RefreshTimeOnly)
            {
                try
                {
                    foreach (var channel in e.ChannelFrames)
                    {
                        if (this.ImageAcquisition != null && this.ImageAcquisition.ScopeClientChannel == channel.Channel && channel.Values != null && channel.Values.Count > 0)
                        {
                            // The overview image bypasses ValueDict and is only forwarded to
                            // listeners.
                            this.UpdateOverviewImage?.Invoke(this, new BitmapArgs(channel.Times.LastOrDefault(), channel.Values.LastOrDefault() as ByteImage));
                        }
                    }
                }
                catch (Exception)
                {
                    // do nothing: data cannot be written to chart
                }
            }
        }

        /// <summary>
        /// Sent when the live mode of the display group changes
        /// </summary>
        /// <param name="sender">transmitter</param>
        /// <param name="e">received data</param>
        private void ImageDisplayGroup_LiveEvent(object sender, DisplayLiveEventArgs e)
        {
            // The marker's Live flag follows the display group, so starting or stopping the group
            // also records an undo step and refreshes the buttons.
            this.Live = this.ImageDisplayGroup.Live;
        }

        /// <summary>
        /// Acquisitions the GUID.
        /// </summary>
        Guid IAcquisitionContainer.AcquisitionGUID
        {
            get
            {
                return this.ImageAcquisitionGuid;
            }

            set
            {
                this.ImageAcquisitionGuid = value;
            }
        }

        /// <summary>
        /// Gets and sets the acquisition.
        /// </summary>
        Acquisition IAcquisitionContainer.Acquisition
        {
            get
            {
                return this.ImageAcquisition;
            }

            set
            {
                this.ImageAcquisition = value;
            }
        }

        /// <summary>
        /// Connect marker to display group
        /// </summary>
        internal void BindMarker()
        {
            lock (this.LockUpdateData)
            {
                // Client markers are created once and reused until UnbindMarker clears them.
                if (this.ClientMarker == null)
                {
                    this.ClientMarker = new DisplayGroupMarker
                    {
                        Position = this.Position,
                        IsAbsolutePosition = this.AttachToAxis
                    };
                }

                if (this.clientOverviewMarker == null)
                {
                    // The overview marker sits at relative position 1, independent of the user's
                    // marker.
                    this.clientOverviewMarker = new DisplayGroupMarker
                    {
                        Position = 1,
                        IsAbsolutePosition = false
                    };
                }

                // Binding is skipped when the marker is already bound, so calling this twice is
                // harmless.
                if (this.ImageDisplayGroup != null && !this.ImageDisplayGroup.IsBind(this.ClientMarker))
                {
                    this.ImageDisplayGroup.BindMarker(this.ClientMarker);
                }

                if (this.ImageOverviewDisplayGroup != null && !this.ImageOverviewDisplayGroup.IsBind(this.clientOverviewMarker))
                {
                    this.ImageOverviewDisplayGroup.BindMarker(this.clientOverviewMarker);
                }
            }
        }

        /// <summary>
        /// Disconnecting marker to display group
        /// </summary>
        internal void UnbindMarker()
        {
            lock (this.LockUpdateData)
            {
                if (this.ImageDisplayGroup != null && this.ClientMarker != null && this.ImageDisplayGroup.IsBind(this.ClientMarker))
                {
                    this.ImageDisplayGroup.UnbindMarker(this.ClientMarker);
                    // The reference is cleared only after a successful unbind. A marker that was
                    // never bound is kept and reused.
                    this.ClientMarker = null;
                }

                if (this.ImageOverviewDisplayGroup != null && this.clientOverviewMarker != null && this.ImageOverviewDisplayGroup.IsBind(this.clientOverviewMarker))
                {
                    this.ImageOverviewDisplayGroup.UnbindMarker(this.clientOverviewMarker);
                    this.clientOverviewMarker = null;
                }
            }
        }

        /// <summary>
        /// Connecting Image channel to display group
        /// </summary>
        internal void BindImageChannel()
        {
            lock (this.LockUpdateData)
            {
                // Nothing is bound until the acquisition has a client channel.
                if (this.ImageAcquisition?.ScopeClientChannel != null)
                {
                    this.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                    if (this.ImageDisplayGroup != null)
                    {
                        this.ImageDisplayGroup.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                        this.ImageDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
                    }

                    if (this.ImageOverviewDisplayGroup != null)
                    {
                        this.ImageOverviewDisplayGroup.BindChannel(this.ImageAcquisition.ScopeClientChannel);
                        this.ImageOverviewDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnecting Image channel to display group
        /// </summary>
        internal void UnbindImageChannel()
        {
            lock (this.LockUpdateData)
            {
                if (this.ImageAcquisition != null)
                {
                    this.UnbindChannel(this.ImageAcquisition.ScopeClientChannel);
                    if (this.ImageDisplayGroup != null)
                    {
                        this.ImageDisplayGroup.UnbindChannel(this.ImageAcquisition.ScopeClientChannel);
                    }

                    if (this.ImageOverviewDisplayGroup != null)
                    {
                        this.ImageOverviewDisplayGroup.UnbindChannel(this.ImageAcquisition.ScopeClientChannel);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnecting all display groups to all client markers and Image channels.
        /// </summary>
        internal void FullUnBind()
        {
            // Channels are unbound before the markers, in the reverse order of FullBind.
            this.UnbindImageChannel();
            this.UnbindMarker();
        }

        /// <summary>
        /// Connecting all display groups to all client markers and Image channels.
        /// </summary>
        internal void FullBind()
        {
            this.BindMarker();
            this.BindImageChannel();
        }

        /// <summary>
        /// Connect to scope server
        /// </summary>
        /// <param name="client">Used scope client</param>
        internal void Connect(TcAdsScopeClient client)
        {
            // Existing groups are kept, so repeated connects do not create extra groups.
            if (this.ImageDisplayGroup == null)
            {
                this.ImageDisplayGroup = client.CreateGroup();
                if (this.ImageAcquisition != null)
                {
                    this.ImageDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
                }
            }

            if (this.ImageOverviewDisplayGroup == null)
            {
                this.ImageOverviewDisplayGroup = client.CreateGroup();
                if (this.ImageAcquisition != null)
                {
                    this.ImageOverviewDisplayGroup.SetSingleDisplayWidth(this.ImageAcquisition.SampleTime);
                }
            }
        }

        /// <summary>
        /// Disconnect from scope server
        /// </summary>
        /// <param name="client">Used scope client</param>
        internal void DisConnect(TcAdsScopeClient client)
        {
            if (this.ImageDisplayGroup != null)
            {
                lock (this.LockUpdateData)
                {
                    // The group is removed from the client before it is disposed; a null client
                    // skips only the removal.
                    client?.RemoveGroup(this.ImageDisplayGroup.ClientHandle);
                    this.ImageDisplayGroup.Dispose();
                    // Setting the property to null unsubscribes the group's event handlers through
                    // the setter.
                    this.ImageDisplayGroup = null;
                }
            }

            if (this.ImageOverviewDisplayGroup != null)
            {
                lock (this.LockUpdateData)
                {
                    client?.RemoveGroup(this.ImageOverviewDisplayGroup.ClientHandle);
                    this.ImageOverviewDisplayGroup.Dispose();
                    this.ImageOverviewDisplayGroup = null;
                }
            }
        }

        /// <summary>
        /// Refreshes the value.
        /// </summary>
        internal void RefreshValue()
        {
            lock (this.LockUpdateData)
            {
                // Reloading is only done while the group is not live, since a live group positions
                // itself.
                if (this.ImageDisplayGroup != null && !this.ImageDisplayGroup.Live && this.ImageAcquisition != null)
                {
                    try
                    {
                        // SinglePosition 0 makes Goto select the frame at the marker time rather
                        // than the newest one.
                        this.ImageDisplayGroup.SinglePosition = 0;
                        this.ImageDisplayGroup.Goto(this.TimePosition, false);
                        this.ImageDisplayGroup.GetDisplay();
                    }
                    catch
                    {
                        // A failure is reported as a warning and the previous image stays in
                        // place.
                        this.RaiseMessage(Resource.ImageMarker_RefreshValue_Could_not_update_the_images_, MessageEventArgs.MessageType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Stops live playback
        /// </summary>
        public void StopLivePlayback()
        {
            if (this.ImageDisplayGroup != null)
            {
                this.ImageDisplayGroup.StopDisplay();
                this.RefreshValue();
                this.RefreshMarkerSettings();
            }

            // The overview restarts only when ShowLiveOverview agrees.
            this.StartOverview(false);
        }

        /// <summary>
        /// Starts live playback
        /// </summary>
        public void StartLivePlayback()
        {
            lock (this.lockStartup)
            {
                // Live playback needs a bound client marker. Without one, only the overview is
                // stopped.
                if (this.ImageDisplayGroup != null && this.ImageAcquisition != null && this.ClientMarker != null && this.ImageDisplayGroup.IsBind(this.ClientMarker))
                {
                    this.RefreshValue();
                    this.ImageDisplayGroup.StartDisplay();
                    this.RefreshMarkerSettings();
                }

                this.StopOverview();
            }
        }

        public void StartOverview(bool forceStart = false)
        {
            lock (this.lockStartup)
            {
                // Starting the live overview:
                if (!this.Live && this.ImageOverviewDisplayGroup != null && !this.ImageOverviewDisplayGroup.Live && this.ImageAcquisition != null && this.clientOverviewMarker != null && this.ImageOverviewDisplayGroup.IsBind(this.clientOverviewMarker))
                {
                    // Without a ShowLiveOverview delegate, the overview starts only when
                    // forceStart is true.
                    if (forceStart || (this.ShowLiveOverview != null && this.ShowLiveOverview.Invoke()))
                    {
                        this.ImageOverviewDisplayGroup.StartDisplay();
                    }
                }
            }
        }

        public void StopOverview()
        {
            // Stopping the live overview:
            if (this.ImageOverviewDisplayGroup != null && this.ImageOverviewDisplayGroup.Live)
            {
                this.ImageOverviewDisplayGroup.StopDisplay();
            }
        }

        /// <summary>
        /// Attaches to end the marker.
        /// </summary>
        public void AttachToEnd()
        {
            this.AttachToAxis = false;
            // Position 100 with a relative position places the marker at the end. Locking keeps it
            // there.
            this.Position = 100;
            this.Locked = true;
        }

        /// <summary>
        /// Adjustment of the Navigation menu is displayed
        /// </summary>
        internal void RefreshButtons()
        {
            if (this.MenuStyle != null)
            {
                // Offline, every button except the timeline is disabled.
                if (this.ScopeState > ScopeViewState.Offline)
                {
                    if (this.Live)
                    {
                        // In live mode only pause is offered; navigation, run and the rest are
                        // cleared.
                        this.MenuStyle.EnabledButtons = ButtonsEnabled.PauseButton;
                    }
                    else
                    {
                        this.MenuStyle.EnabledButtons = ButtonsEnabled.ScrollBackBig | ButtonsEnabled.ScrollBackSmall | ButtonsEnabled.ScrollForwardSmall | ButtonsEnabled.ScrollForwardBig | ButtonsEnabled.PositionTextBox;
                        if (this.ScopeState == ScopeViewState.Record)
                        {
                            this.MenuStyle.EnabledButtons |= ButtonsEnabled.RunButton;
                        }
                    }

                    if (this.ValueDict != null && this.ImageAcquisition != null && this.ValueDict.ContainsKey(this.ImageAcquisition))
                    {
                        this.MenuStyle.EnabledButtons |= ButtonsEnabled.CopyToClipboard;
                    }
                }
                else
                {
                    this.MenuStyle.EnabledButtons = ButtonsEnabled.None;
                }

                // The timeline button is always enabled, in every state.
                this.MenuStyle.EnabledButtons |= ButtonsEnabled.TimelineButton;
            }
        }

        /// <summary>
        /// Marker settings refresh
        /// </summary>
        private void RefreshMarkerSettings()
        {
            if (this.ImageDisplayGroup != null)
            {
                if (this.Live)
                {
                    // In live mode the group follows its most recent position, while offline it
                    // shows the frame at the marker's own time.
                    this.ImageDisplayGroup.SinglePosition = 1;
                }
                else
                {
                    // Leaving live mode re-attaches the marker to the axis, unlocks it and moves
                    // it to the group's end time, so a paused view starts at the newest recorded
                    // frame.
                    this.AttachToAxis = true;
                    this.Locked = false;
                    this.ImageDisplayGroup.SinglePosition = 0;
                    this.TimePosition = this.ImageDisplayGroup.EndTime;
                }
            }
        }
    }
}
