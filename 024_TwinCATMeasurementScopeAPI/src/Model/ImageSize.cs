using System;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Class ImageSize
    /// </summary>
    /// <seealso cref="ScopeMemberBase" />
    public class ImageSize : ScopeMemberBase
    {
        #region Members

        /// <summary>
        /// Member variable _ImageWidth
        /// </summary>
        private uint _ImageWidth = 0;

        /// <summary>
        /// Member variable _ImageHeight
        /// </summary>
        private uint _ImageHeight = 0;

        /// <summary>
        /// Member variable _DataSize
        /// </summary>
        private ulong _dataSize = 0;

        /// <summary>
        /// Member variable _Channels
        /// </summary>
        private int _channels = 0;

        /// <summary>
        /// Member variable _ElementType
        /// </summary>
        private int _elementType = 0;

        #endregion Members

        #region Class constructors
        /// <summary>
        /// Constructor of ImageSize.
        /// </summary>
        public ImageSize()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowCaptionChildActiveInactiveMoveable;
            // Sets the file suffix used for this member. It is set only in the default
            // constructor; the copy constructor leaves it to the base copy.
            Suffix = ".vaa";
        }
        /// <summary>
        /// Copy constructor of ImageSize.
        /// </summary>
        public ImageSize(ImageSize ImageSize) : base(ImageSize) { }
        #endregion Class constructors

        #region Properties

        /// <summary>
        /// Implementation of a property "ImageWidth". 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [ResourceDisplayName("ImageSize.ImageWidth")]
        [ResourceDescription("ImageSize.ImageWidth")]
        [ResourceCategory("Category.Image")]
        public uint ImageWidth
        {
            // Read-only in the property grid, so the image dimensions are expected to be set from
            // code or by copying rather than by the user.
            get { return _ImageWidth; }
            set
            {
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_ImageWidth != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ImageWidth <{1}->{2}>", Title, value, _ImageWidth), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnImageWidthValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnImageWidthValidating(value))
                    {
                        // The old and new values are boxed into the command and cast back with
                        // (uint) on undo and redo. Storing any other type would throw
                        // InvalidCastException.
                        command.PreValue = _ImageWidth;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeImageWidthChanged();
                            _ImageWidth = (uint)preVal;
                            OnImageWidthChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeImageWidthChanged();
                            _ImageWidth = (uint)setVal;
                            OnImageWidthChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeImageWidthChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _ImageWidth = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnImageWidthChanged();
                        // The command is appended only after the value and its notifications are
                        // applied, so a rejected value leaves the undo stack unchanged.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        #region OnImageWidth

        /// <summary>
        /// The OnImageWidthValidating method can be overwritten from the sub-class or registered to the
        /// OnImageWidthValidating "event" to allow to reject a setting of an invalid value.
        /// </summary>
        protected internal virtual bool OnImageWidthValidating(uint value)
        {
            // There is no built-in range check, so any uint, including 0, is accepted unless a
            // subscriber sets Cancel.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            var imageWidthValidating = ImageWidthValidating;
            if (imageWidthValidating != null)
                imageWidthValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// The "ImageWidthValidating" event is called (by the OnImageWidthValidating method) to
        /// inform registered clients before a new ImageWidth value will be assigned.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ImageWidthValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("ImageWidth");" to
        /// raise the "ImageWidthChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeImageWidthChanged()
        {
            // Also raised from the undo and redo actions, so listeners see the same Changing and
            // Changed pair however the value changes.
            RaisePropertyChanging("ImageWidth");
        }
        /// <summary>
        /// The "ImageWidthChanged" event is called (by the OnImageWidthChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler ImageWidthChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("ImageWidth");" to
        /// raise the "ImageWidthChanged"-event.
        /// </summary>
        protected internal virtual void OnImageWidthChanged()
        {
            var imageWidthChanged = ImageWidthChanged;
            if (imageWidthChanged != null)
                imageWidthChanged(this, EventArgs.Empty);
            // Passes true as the second argument, the same way TimeRangeId and Records do in the
            // acquisition class.
            RaisePropertyChanged("ImageWidth",true);
        }

        #endregion OnImageWidth

        /// <summary>
        /// Implementation of a property "ImageHeight". 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [ResourceDisplayName("ImageSize.ImageHeight")]
        [ResourceDescription("ImageSize.ImageHeight")]
        [ResourceCategory("Category.Image")]
        public uint ImageHeight
        {
            // Together with ImageWidth, this value forms the "width:height" text returned by
            // ToString.
            get { return _ImageHeight; }
            set
            {
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_ImageHeight != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ImageHeight <{1}->{2}>", Title, value, _ImageHeight), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnImageHeightValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnImageHeightValidating(value))
                    {
                        // The value is stored boxed and cast back with (uint). Undo and redo
                        // depend on that type staying the same.
                        command.PreValue = _ImageHeight;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeImageHeightChanged();
                            _ImageHeight = (uint)preVal;
                            OnImageHeightChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeImageHeightChanged();
                            _ImageHeight = (uint)setVal;
                            OnImageHeightChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeImageHeightChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _ImageHeight = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnImageHeightChanged();
                        // Appended last, so only accepted values can be undone.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        #region OnImageHeight

        /// <summary>
        /// The OnImageHeightValidating method can be overwritten from the sub-class or registered to the
        /// OnImageHeightValidating "event" to allow to reject a setting of an invalid value.
        /// </summary>
        protected internal virtual bool OnImageHeightValidating(uint value)
        {
            // No built-in range check; a height of 0 is accepted unless a subscriber cancels.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            var imageHeightValidating = ImageHeightValidating;
            if (imageHeightValidating != null)
                imageHeightValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// The "ImageHeightValidating" event is called (by the OnImageHeightValidating method) to
        /// inform registered clients before a new ImageHeight value will be assigned.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ImageHeightValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("ImageHeight");" to
        /// raise the "ImageHeightChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeImageHeightChanged()
        {
            RaisePropertyChanging("ImageHeight");
        }
        /// <summary>
        /// The "ImageHeightChanged" event is called (by the OnImageHeightChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler ImageHeightChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("ImageHeight");" to
        /// raise the "ImageHeightChanged"-event.
        /// </summary>
        protected internal virtual void OnImageHeightChanged()
        {
            var imageHeightChanged = ImageHeightChanged;
            if (imageHeightChanged != null)
                imageHeightChanged(this, EventArgs.Empty);
            RaisePropertyChanged("ImageHeight",true);
        }
        #endregion OnImageHeight

		/// <summary>
		/// Gets or sets the data size.
		/// </summary>
		/// <value>The data size.</value>
		[ReadOnly(false), Browsable(false)]
		public ulong DataSize
		{
			// Hidden from the property grid but still writable in it. DataSize is stored
			// independently and is never derived from width, height or channels.
			get { return _dataSize; }
			set
			{
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_dataSize != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.DataSize <{1}->{2}>", Title, value, _dataSize), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnDataSizeValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnDataSizeValidating(value))
                    {
                        // Boxed as ulong. The (ulong) cast on undo and redo fails if the stored
                        // value's type is changed.
                        command.PreValue = _dataSize;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeDataSizeChanged();
                            _dataSize = (ulong)preVal;
                            OnDataSizeChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeDataSizeChanged();
                            _dataSize = (ulong)setVal;
                            OnDataSizeChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeDataSizeChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _dataSize = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnDataSizeChanged();
                        // Appended only after validation and notification have succeeded.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
		}
		#region OnDataSize
		/// <summary>
		/// The OnDataSizeValidating method can be overwritten from the sub-class or registered to the
		/// OnDataSizeValidating "event" to allow to reject a setting of an invalid value.
		/// </summary>
		protected internal virtual bool OnDataSizeValidating(ulong value)
		{
			// No built-in check ties this value to the image dimensions. Any ulong passes unless a
			// subscriber cancels.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			var dataSizeValidating = DataSizeValidating;
			if (dataSizeValidating != null)
				dataSizeValidating(this, e);
			return !e.Cancel;
		}
		/// <summary>
		/// The "DataSizeValidating" event is called (by the OnDataSizeValidating method) to
		/// inform registered clients before a new DataSize value will be assigned.
		/// </summary>
		public event EventHandler<ValidatingEventArgs> DataSizeValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("DataSize");" to
        /// raise the "DataSizeChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeDataSizeChanged()
        {
            RaisePropertyChanging("DataSize");
        }
        /// <summary>
        /// The "DataSizeChanged" event is called (by the OnDataSizeChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler DataSizeChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("DataSize");" to
        /// raise the "DataSizeChanged"-event.
        /// </summary>
        protected internal virtual void OnDataSizeChanged()
        {
            var dataSizeChanged = DataSizeChanged;
            if (dataSizeChanged != null)
                dataSizeChanged(this, EventArgs.Empty);
            RaisePropertyChanged("DataSize",true);
        }
        #endregion OnDataSize

		/// <summary>
		/// Gets or sets the channels.
		/// </summary>
		/// <value>The channels.</value>
		[ReadOnly(false), Browsable(false)]
		public int Channels
		{
			// A signed int with no built-in range check, so negative values are accepted unless a
			// subscriber cancels.
			get { return _channels; }
			set
            {
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_channels != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.Channels <{1}->{2}>", Title, value, _channels), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnChannelsValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnChannelsValidating(value))
                    {
                        // Boxed as int and cast back with (int) on undo and redo.
                        command.PreValue = _channels;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeChannelsChanged();
                            _channels = (int)preVal;
                            OnChannelsChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeChannelsChanged();
                            _channels = (int)setVal;
                            OnChannelsChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeChannelsChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _channels = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnChannelsChanged();
                        // Appended after the value and its notifications are applied.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
		}
		#region OnChannels
		/// <summary>
		/// The OnChannelsValidating method can be overwritten from the sub-class or registered to the
		/// OnChannelsValidating "event" to allow to reject a setting of an invalid value.
		/// </summary>
		protected internal virtual bool OnChannelsValidating(int value)
		{
			// Only the event subscribers can reject a value here.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			var channelsValidating = ChannelsValidating;
			if (channelsValidating != null)
				channelsValidating(this, e);
			return !e.Cancel;
		}
		/// <summary>
		/// The "ChannelsValidating" event is called (by the OnChannelsValidating method) to
		/// inform registered clients before a new Channels value will be assigned.
		/// </summary>
		public event EventHandler<ValidatingEventArgs> ChannelsValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("Channels");" to 
        /// raise the "ChannelsChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeChannelsChanged()
        {
            RaisePropertyChanging("Channels");
        }
        /// <summary>
        /// The "ChannelsChanged" event is called (by the OnChannelsChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler ChannelsChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("Channels");" to 
        /// raise the "ChannelsChanged"-event.
        /// </summary>
        protected internal virtual void OnChannelsChanged()
        {
            var channelsChanged = ChannelsChanged;
            if (channelsChanged != null)
                channelsChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Channels",true);
        }
        #endregion OnChannels

		/// <summary>
		/// Gets or sets the type of the element.
		/// </summary>
		/// <value>The type of the element.</value>
		[ReadOnly(false), Browsable(false)]
		public int ElementType
		{
			// Stored as a plain int with no built-in validation. Its meaning is up to the code
			// that reads it.
			get { return _elementType; }
			set
            {
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_elementType != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ElementType <{1}->{2}>", Title, value, _elementType), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnElementTypeValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnElementTypeValidating(value))
                    {
                        // Boxed as int and cast back with (int) on undo and redo.
                        command.PreValue = _elementType;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeElementTypeChanged();
                            _elementType = (int)preVal;
                            OnElementTypeChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeElementTypeChanged();
                            _elementType = (int)setVal;
                            OnElementTypeChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeElementTypeChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _elementType = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnElementTypeChanged();
                        // Appended only after the change has been accepted and applied.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
		}
		#region OnElementType
		/// <summary>
		/// The OnElementTypeValidating method can be overwritten from the sub-class or registered to the
		/// OnElementTypeValidating "event" to allow to reject a setting of an invalid value.
		/// </summary>
		protected internal virtual bool OnElementTypeValidating(int value)
		{
			// Only subscribers can refuse a new element type.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			var elementTypeValidating = ElementTypeValidating;
			if (elementTypeValidating != null)
				elementTypeValidating(this, e);
			return !e.Cancel;
		}
		/// <summary>
		/// The "ElementTypeValidating" event is called (by the OnElementTypeValidating method) to
		/// inform registered clients before a new ElementType value will be assigned.
		/// </summary>
		public event EventHandler<ValidatingEventArgs> ElementTypeValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("ElementType");" to 
        /// raise the "ElementTypeChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeElementTypeChanged()
        {
            RaisePropertyChanging("ElementType");
        }
        /// <summary>
        /// The "ElementTypeChanged" event is called (by the OnElementTypeChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler ElementTypeChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("ElementType");" to 
        /// raise the "ElementTypeChanged"-event.
        /// </summary>
        protected internal virtual void OnElementTypeChanged()
        {
            var elementTypeChanged = ElementTypeChanged;
            if (elementTypeChanged != null)
                elementTypeChanged(this, EventArgs.Empty);
            RaisePropertyChanged("ElementType",true);
        }
        #endregion OnElementType

        #endregion Properties

        #region Helper Methods
        /// <summary>
        /// Called when [project state changed].
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            // Property attributes are refreshed before the base handler runs, so anything that
            // reacts inside the base handler sees the updated attributes.
            OnPropertyAttributesChanged();
            base.OnProjectStateChanged();
        }

        /// <summary>
        /// Copies the members.
        /// </summary>
        /// <param name="org">The org.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The base copy runs first. The image fields are then copied through their setters, so
            // each differing value raises events and adds an undo command.
            base._SetCopy(org);
            ImageSize original = org as ImageSize;
            if (original != null)
            {
                // Each field is copied separately, so a copy can stop part-way if a validating
                // subscriber rejects one value while the others are still taken.
                ImageHeight = original.ImageHeight;
                ImageWidth = original.ImageWidth;
                DataSize = original.DataSize;
                Channels = original.Channels;
                ElementType = original.ElementType;
            }
        }
        #endregion

        #region Overrideable methodes

        #region Provide for the tool tip activation
        /// <summary>
        /// Updates the property attributes.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // DisplayColor is hidden again after every base update, so it never shows for this
            // member.
            SetBrowsable(false, "DisplayColor");
        }
		#endregion

		/// <summary>
		/// Gets a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
			// Only width and height are shown; for example, a 640 by 480 image prints "640:480".
			// Data size, channels and element type are left out.
			return string.Format("{0}:{1}", _ImageWidth, _ImageHeight);
		}
		#endregion Overrideable methods
	}
}
