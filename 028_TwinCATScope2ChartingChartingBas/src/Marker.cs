/*
 * Keeps a chart marker's position and its Cursor in step, and adds mouse dragging, tooltips, a
 * header context menu and lock icons. Position is a fraction of the chart; the Position setter
 * raises PositionChanged and pushes the value to the Cursor, mapped through 1 − value when
 * Inverted. Cursor moves and clicks flow back the other way through Cursor_PositionChanged and
 * Cursor_MouseClick. RaiseMouseDown records where a press started, and RaiseMouseMove turns each
 * later pixel delta into a fraction of the canvas size. The Locked and ShowLockedInHeader settings
 * decide whether the lock image viewers get created, shown and laid out by the layout overrides.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase.Properties;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Line to visualize points of Interest in charts
    /// must be directly in one Chart ChartElement
    /// </summary>
    public class Marker : CursorElement
	{
        /// <summary>
        /// The method is used to override the internal value calculation of the marker's value. 
        /// </summary>
        /// <returns>The value which should be used as content in the axis label instead of calculating the position by the used axis.</returns>
        public delegate string GetMarkerValues();
        /// <summary>
        /// When set and returning a non-empty string, the tooltip's Position text uses this result
        /// instead of the value computed from the parent axis.
        /// </summary>
        public delegate string GetPositionValue();
      
        //was the mouse moved after the button was clicked
        private bool mouseMoved = false;
        /// <summary>
        /// Set on mouse down when the cursor is outside the charting area; a vertical drag then
        /// waits until the pointer enters the canvas before it moves the marker.
        /// </summary>
        private bool clickedOnOutsideMarker = false;
        // Lock Image
        internal ImageViewer lockImageOverlay;
        /// <summary>
        /// Two viewers, both created in InitLockedIcons: lockImage is a 16-pixel icon used when the
        /// header has no picture, and lockImageOverlay is a 10-pixel icon drawn over the header
        /// picture.
        /// </summary>
        internal ImageViewer lockImage;
        
        private bool _Inverted = false;
        private GetMarkerValues _MarkerValues;
        
        /// <summary>
        /// Fraction of the chart. The drag code treats a value below 0 or above 1 as lying off the
        /// canvas.
        /// </summary>
        private double position = 0;
        private bool lockedCursor = false;
        private bool _ShowLockedInHeader = false;

        /// <summary>
        /// Copied into Cursor.BorderWidth whenever it changes and a Cursor exists.
        /// </summary>
        private double bandwidth;

        private bool _ShowAlways;

        /// <summary>
        /// Pointer location from the previous press or move; each move event measures its delta
        /// from here.
        /// </summary>
        private Point lastMousePosition;

        /// <summary>
        /// instance a new Marker in ChartingBase
        /// </summary>
        public Marker()
        {
            // The field starts false, so this assignment runs OnLockedChanged, which creates the
            // lock viewers and invalidates the layout. The other constructor leaves Locked false.
            this.Locked = true;
            this.Name = string.Format("Marker(id:{0})", elementNumber);
            ShowAlways = false;
        }

		/// <summary>
		/// instance a new Marker in ChartingBase
		/// </summary>
		public Marker(
			Chart parent,
			string name,
			Brush color,
			float lineWidth,
			float position,
			System.Drawing.Drawing2D.DashStyle dashStyle = System.Drawing.Drawing2D.DashStyle.Solid)
			: base(parent, name, color, lineWidth, dashStyle)
		{
            // The float argument is widened to double. Setting it raises PositionChanged and
            // updates the Cursor if the base constructor has already created one.
            Position = position;
            this.Name = string.Format("Marker(id:{0})", elementNumber);
            ShowAlways = false;
        }

		public bool Inverted
		{
			get { return _Inverted; }
			set
			{
				if (_Inverted != value)
				{
					_Inverted = value;
                    OnInvertedChanged();
				}
			}
		}

        private void OnInvertedChanged()
        {
            // Re-maps the stored position onto the Cursor, so the marker flips to the mirrored
            // place on the chart.
            updateCursorPosition();
        }

        /// <summary>
        /// Determines if the marker is clicked by a keyboard device
        /// </summary>
        public bool IsKeyboardClicked
        {
            get
            {
                if (this.Cursor == null)
                    return false;

                // Returns false while no Cursor exists.
                return this.Cursor.IsKeyDown;
            }
        }

        public GetPositionValue GetPosition { get; set; }

		/// <summary>
		/// Marker values delegate
		/// </summary>
		public GetMarkerValues MarkerValues
		{
			get { return _MarkerValues; }
			set
			{
				if (_MarkerValues != value)
				{
					_MarkerValues = value;
				}
			}
		}

		/// <summary>
		/// percentage position between 0 and 1
		/// </summary>
		public double Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					position = value;
					OnPositionChanged();
				}
				// Layout is invalidated even when the value is unchanged; the event and the cursor
				// update fire only on a real change.
				InvalidateLayout();
			}
		}

		public event EventHandler PositionChanged;

		protected internal virtual void OnPositionChanged()
		{
            // Subscribers are told first, then the Cursor is moved to match.
            PositionChanged?.Invoke(this, EventArgs.Empty);

            updateCursorPosition();
        }

		/// <summary>
		/// if true the user is not able to move the cursor
		/// </summary>
		public bool Locked
		{
			get { return lockedCursor; }
			set
			{
				if (lockedCursor != value)
				{
					lockedCursor = value;
					OnLockedChanged();
				}
			}
		}

		public event EventHandler LockedChanged;

		protected internal virtual void OnLockedChanged()
		{
			LockedChanged?.Invoke(this, EventArgs.Empty);

            if(this.Cursor != null)
            {
                // A locked cursor is disabled for moving but stays selectable, and RaiseMouseMove
                // then starts a drag-and-drop instead of a move.
                this.Cursor.Enabled = !Locked;
                this.Cursor.Selectable = true;
            }
            // InitLockedIcons only creates the viewers once; RefreshVisibility decides whether
            // they are shown.
            InitLockedIcons();
            InvalidateLayout();
        }

        /// <summary>
        /// Show the locked flag on the marker instead of LOCKED_TEXT
        /// </summary>
        public bool ShowLockedInHeader
        {
            get { return _ShowLockedInHeader; }
            set
            {
                if (_ShowLockedInHeader != value)
                {
                    _ShowLockedInHeader = value;
                    OnShowLockedInHeaderChanged();
                }
            }
        }

        public event EventHandler ShowLockedInHeaderChanged;
        protected internal virtual void OnShowLockedInHeaderChanged()
        {
            ShowLockedInHeaderChanged?.Invoke(this, EventArgs.Empty);
            InitLockedIcons();
            InvalidateLayout();
        }
        
        /// <summary>
        /// the width of the line in value units
        /// </summary>
        public double Bandwidth 
        {
            get { return bandwidth; }
            set
            {
                if (bandwidth != value)
                {
                    bandwidth = value;
                    OnBandwidthChanged();
                }
            }
        }

        public event EventHandler BandwidthChanged;
        protected internal virtual void OnBandwidthChanged()
        {
            // The border width is applied only once the cursor exists.
            if (this.Cursor != null)
                this.Cursor.BorderWidth = this.bandwidth;
            BandwidthChanged?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// a flag for triggering InsideVisibleareay condition
        /// </summary>
        public bool ShowAlways
        {
            get { return _ShowAlways; }
            set
            {
                if (_ShowAlways != value)
                    _ShowAlways = value;
            }
        }
        
        /// <summary>
        /// determines if the element should be shown, if it is inside the visible area in the parent axis
        /// </summary>
        public override bool InsideVisibleArea
        {
            // ShowAlways forces the marker to count as visible even when its position is outside
            // the axis' visible range.
            get { return base.InsideVisibleArea || ShowAlways; }
        }

		/// <summary>
		/// clean Marker up, mainly remove from parent axis
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// axis removal
			if (Parent != null)
			{
				// The marker is only unregistered when its parent is an Axis; other parents are
				// left alone before the base dispose runs.
				if (Parent as Axis != null)
				{
					(Parent as Axis).RemoveAxesMarker(this);
				}
			}

			base.Dispose(disposing);
		}

        private void updateCursorPosition()
        {
            if (this.Cursor != null)
                this.Cursor.Position = Inverted ? (1f - (float)position) : ((float)position);
        }

        protected internal override void Cursor_MouseClick(object sender, MouseEventArgs e)
        {
            // The inverted mapping undoes itself (1 − (1 − p) = p), so reading the cursor back
            // through it gives the marker's own scale.
            this.Position = Inverted ? 1f - this.Cursor.Position : this.Cursor.Position;

            base.Cursor_MouseClick(sender, e);
        }

        string _GenerateToolTipString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine(this.Name);
            // The tooltip has the marker name, then a Position line, then a Value line only when
            // MarkerValues returns a non-empty string.
            sb.AppendFormat("Position: {0}", _GenerateToolTipString_Position());

            if (MarkerValues != null)
            {
                string s2 = MarkerValues();

                if (string.IsNullOrEmpty(s2) == false)
                {
                    sb.AppendLine();
                    sb.AppendFormat("Value: {0}", s2);
                }
            }

            return sb.ToString();
        }

        string _GenerateToolTipString_Position()
        {
            if (GetPosition != null)
            {
                string s = GetPosition();
                if (string.IsNullOrEmpty(s) == false)
                {
                    return s;
                }
            }

            var axis = Parent as Axis;
            if (axis != null)
            {
                // Maps the fraction onto the axis' display range. Example: Min 10 and Difference
                // 90 at position 0.5 give 55.
                double rangeDiff = axis.DisplayRange.Difference * position + axis.DisplayRange.Min.ExplicitDouble;

                // On a logarithmic axis the range value is treated as an exponent. Example: Min 0
                // and Difference 3 at 0.5 give 1.5, shown as 10^1.5 ≈ 31.62.
                if (axis.Logarithmic)
                    return Math.Pow(10d, rangeDiff).ToString();

                return rangeDiff.ToString();
            }

            // With no Axis parent, the raw fraction is shown.
            return position.ToString();
        }

        ///<inherited/>
		internal override bool RaiseMouseClick(MouseEventArgs e)
		{
            bool result = base.RaiseMouseClick(e);

            // Header clicks only count when no drag happened since the press. A right click opens
            // the context menu and reports the click as handled; any other button shows the
            // tooltip.
            if (mouseMoved == false && IsPointInsideHeader(e.Location))
            {
                // This AddItemsToContextMenu is the event declared below with new, which hides the
                // base class event. The menu opens only when someone subscribes to it and a
                // ParentControl exists.
                if (e.Button == MouseButtons.Right && ParentControl != null && AddItemsToContextMenu != null)
                {
                    ContextMenuStrip cms = ContextMenuHelper.CreateMenuStrip();
                    var p = new Point(e.Location.X, e.Location.Y);
                    cms.Items.AddRange(ContextMenuHelper.BuildContextMenu(this.OnAddItemsToContextMenu(), null).ToArray());
                    cms.Show(ParentControl, p);
                    return true;
                }
                else
                {
                    this.ShowToolTip(this._GenerateToolTipString());
                }
            }

            return result;

        }

        /// <summary>
        /// Gets fired if the text of the TextBox is changed
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Renames the marker to whatever the sending TextBox holds; other senders are ignored.
            var textBox = sender as System.Windows.Forms.TextBox;
            if (textBox != null)
            {
                Name = textBox.Text;
            }
        }

        public new event EventHandler<ContextMenuEventArgs> AddItemsToContextMenu;

        protected virtual List<IContextMenuItem> OnAddItemsToContextMenu()
        {
            // Subscribers fill MenuContextItems on the shared args, and that list becomes the
            // menu. Converting Position to long truncates it toward zero.
            var contextMenuEventArgs = new SymbolRelatedContextMenuEventArgs(Name, (long)Position);

            this.AddItemsToContextMenu?.Invoke(this, contextMenuEventArgs);

            return contextMenuEventArgs.MenuContextItems;
        }

#region MouseEvents

		///<inherited/>
		internal override bool RaiseMouseMove(MouseEventArgs e, Keys modifierKeys)
		{
			// from base class
			bool result = base.RaiseMouseMove(e, modifierKeys);

            // Only left-button moves after a press on the marker (IsMouseClicked) are treated as
            // drags, and they are always reported as handled.
            if (e.Button == MouseButtons.Left)
            {
                if (IsMouseClicked)
                {
                    //it is moved (not mouse click only)
                    mouseMoved = true;

                    //return true, if the move-event is handled
                    result = true;

                    if (Cursor != null)
                    {
                        // A locked marker, or Alt held with a ParentControl present, starts a
                        // drag-and-drop of the Cursor. When that blocking call returns,
                        // stopMouseClick resets the press state.
                        if (Locked || ((modifierKeys & Keys.Alt) == Keys.Alt && ParentControl != null))
                        {
                            // init Drag and Drop

                            // This call is blocking. The method will later return when the drag is finished.
                            ParentControl.StartDrag(Cursor);
                            stopMouseClick(e.Location);
                        }
                        else
                        {
                            if (!Locked && Cursor.ParentChart != null && Cursor.ParentChart.Canvas != null)
                            {
                                int differenceX = 0;

                                switch (Orientation)
                                {
                                    case CursorDirection.Horizontal:
                                        // Screen Y grows downward, so the delta is subtracted for
                                        // a normal marker. Example: canvas height 200 and a
                                        // 20-pixel move down lower Position by 0.1; Inverted
                                        // raises it by 0.1 instead.
                                        int differenceY = e.Y - lastMousePosition.Y;

                                        if (differenceY != 0)
                                        {
                                            // inverted
                                            if (Inverted)
                                            {
                                                this.Position = this.Position + differenceY / (double)Cursor.ParentChart.Canvas.Bounds.Height;
                                            }
                                            else
                                            {
                                                this.Position = this.Position - differenceY / (double)Cursor.ParentChart.Canvas.Bounds.Height;
                                            }
                                        }
                                        break;
                                    case CursorDirection.Vertical:
                                        // Example: canvas width 400 and a 40-pixel move right
                                        // raise Position by 0.1, or lower it by 0.1 when Inverted.
                                        differenceX = e.X - lastMousePosition.X;

                                        if (differenceX != 0)
                                        {
                                            if (clickedOnOutsideMarker && !Cursor.IsInsideCharting)
                                            {
                                                // The flag clears once the pointer is horizontally
                                                // inside the canvas. The marker only snaps to the
                                                // pointer if it lies past the left edge and the
                                                // pointer moves right, or past the right edge and
                                                // the pointer moves left. Example: canvas X 50,
                                                // width 400 and pointer X 150 give 0.25.
                                                if (e.X > Cursor.ParentChart.Canvas.Location.X && e.X < Cursor.ParentChart.Canvas.Location.X + Cursor.ParentChart.Canvas.Size.Width)
                                                {
                                                    clickedOnOutsideMarker = false;

                                                    if ((Position < 0 && differenceX > 0) || (Position > 1 && differenceX < 0))
                                                    {
                                                        Position = (e.X - Cursor.ParentChart.Canvas.Location.X) / (double)Cursor.ParentChart.Canvas.Bounds.Width;
                                                    }
                                                }
                                            }
                                            else if (Inverted)
                                            {
                                                this.Position = this.Position - differenceX / (double)Cursor.ParentChart.Canvas.Bounds.Width;
                                            }
                                            else
                                            {
                                                this.Position = this.Position + differenceX / (double)Cursor.ParentChart.Canvas.Bounds.Width;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    // Updated after every handled move, so each delta covers only the step since
                    // the last event.
                    lastMousePosition = e.Location;
                }
            }
			return result;
		}

        protected override void stopMouseClick(Point mouseLocation)
        {
            // Clearing mouseMoved lets the next click on the header count as a click again.
            mouseMoved = false;
            lastMousePosition = mouseLocation;
            base.stopMouseClick(mouseLocation);
        }

        ///<inherited/>
        internal override bool RaiseMouseDown(MouseEventArgs e)
		{
			// from base class
			bool result = base.RaiseMouseDown(e);

            // Presses outside the client rectangle keep the base result. Inside, the press state
            // is recorded and the press is reported as handled.
            if (ClientRectangle.Contains(e.Location))
            {
                // Cursor is dereferenced here without a null check, so this branch expects a
                // Cursor to exist.
                clickedOnOutsideMarker = !Cursor.IsInsideCharting;
                mouseMoved = false;
                lastMousePosition = e.Location;
                result = true;
            }
            return result;
		}
#endregion
#region Cursor events
		protected override void Cursor_PositionChanged(object sender, EventArgs e)
		{
			// The Position setter writes the same mapped value back to the Cursor. If the cursor
			// raises this event again, the unchanged value stops the setter from calling
			// OnPositionChanged a second time.
			Position = Inverted ? 1f - (sender as Cursor).Position : (sender as Cursor).Position;
			base.Cursor_PositionChanged(sender, e);
		}

		public void Highlight()
		{
			Cursor?.Highlight();
		}
#endregion
		public override TooltipInformation GetToolTipText(Point location)
        {
            if (IsPointInsideHeader(location))
            {
                // The tooltip is anchored at the right edge of the marker's header; clicks outside
                // the header give no tooltip.
                return new TooltipInformation(_GenerateToolTipString(), new Point(Location.X + Size.Width, Location.Y));
            }

            return null;
        }

        #region locked marker

        /// <summary>
        /// Runs on every change to Locked or ShowLockedInHeader but creates each viewer only once.
        /// It adds each viewer to SubElements with this marker as parent.
        /// </summary>
        private void InitLockedIcons()
        {
            if (lockImageOverlay == null)
            {
                lockImageOverlay = new ImageViewer(this);
                SubElements.Add(lockImageOverlay);
                lockImageOverlay.Parent = this;
                lockImageOverlay.PictureSize = 10;
                lockImageOverlay.Image = Resource1.LockOverlay;
            }

            if (lockImage == null)
            {
                lockImage = new ImageViewer(this);
                SubElements.Add(lockImage);
                lockImage.Parent = this;
                lockImage.PictureSize = 16;
                lockImage.Image = Resource1.Lock;
            }
        }

		/// <summary>
		/// At most one lock viewer shows: the overlay when the header type includes Picture, the
		/// plain icon otherwise, and both only when ShowLockIcon is true.
		/// </summary>
		protected override void RefreshVisibility()
		{
			base.RefreshVisibility();
			if (lockImage != null)
				lockImage.Visible = ShowLockIcon() && (HeaderType & HeaderType.Picture) != HeaderType.Picture;
			if (lockImageOverlay != null)
				lockImageOverlay.Visible = ShowLockIcon() && (HeaderType & HeaderType.Picture) == HeaderType.Picture;
		}

		/// <summary>
		/// A locked marker with ShowLockedInHeader set has a header even if the base has none,
		/// which gives the lock icon a place to be drawn.
		/// </summary>
		internal override bool hasVisibleHeader
		{
			get
			{
				if (base.hasVisibleHeader)
					return true;
				if (Locked && ShowLockedInHeader)
					return true;

				return false;
			}
		}

        /// <summary>
        /// With showMarkerOutsideCanvas the check uses InsideVisibleArea, which ShowAlways can
        /// force true; otherwise the cursor must be inside the charting area.
        /// </summary>
        internal virtual bool IsHeaderCurrentlyVisible(bool showMarkerOutsideCanvas)
        {
            if (!Visible)
                return false;

            if (!this.hasVisibleHeader)
                return false;

            if (Cursor == null)
                return false;

            if (showMarkerOutsideCanvas)
            {
                if (!InsideVisibleArea)
                    return false;
            }
            else if (!Cursor.IsInsideCharting)
                return false;

            return true;
        }

        /// <summary>
        /// In a vertical title the lock icon sits beside the text, so its width adds to the size
        /// and the height becomes the larger of the two.
        /// </summary>
        internal override Size GetPreferredSize_VerticalTitle()
		{
			Size s =  base.GetPreferredSize_VerticalTitle();

			if (ShowLockIcon() && lockImage != null)
			{
				s.Width += lockImage.PreferredSize.Width;
				s.Height = Math.Max(s.Height, lockImage.Size.Height);
			}

			return s;
		}

		/// <summary>
		/// With no header, the size becomes the lock icon square: height is its PictureSize and
		/// width is at least that.
		/// </summary>
		internal override Size GetPreferredSize_VerticalNoHeader()
		{
			Size s = base.GetPreferredSize_VerticalNoHeader();

			if (ShowLockIcon() && lockImage != null)
			{
				s.Width = Math.Max(s.Width, lockImage.PictureSize);
				s.Height = lockImage.PictureSize;
			}

			return s;
		}

		/// <summary>
		/// In a horizontal title the icon is stacked on the text, so heights add and width becomes
		/// the larger of the two.
		/// </summary>
		internal override Size GetPreferredSize_HorizontalTitle()
		{
			Size s = base.GetPreferredSize_HorizontalTitle();

			if (ShowLockIcon() && lockImage != null)
			{
				s.Width = Math.Max(s.Width, lockImage.Size.Width);
				s.Height += lockImage.Size.Height;
			}

			return s;
		}

		/// <summary>
		/// The horizontal counterpart of the vertical no-header case, with width and height
		/// swapped.
		/// </summary>
		internal override Size GetPreferredSize_HorizontalNoHeader()
		{
			Size s = base.GetPreferredSize_HorizontalNoHeader();

			if (ShowLockIcon() && lockImage != null)
			{
				s.Height = Math.Max(s.Height, lockImage.PictureSize);
				s.Width = lockImage.PictureSize;
			}

			return s;
		}

		/// <summary>
		/// The lock icon takes the place of the header picture in the picture-and-title layout.
		/// </summary>
		protected override void SetLayout_VerticalTitel()
		{
			if (ShowLockIcon())
			{
				CalcLayout_VerticalPictureTitel(lockImage);
			}
			else
				base.SetLayout_VerticalTitel();
		}

		protected override void SetLayout_VerticalPicture()
		{
			base.SetLayout_VerticalPicture();

			if (ShowLockIcon())
			{
				// the lock overlay should be bound to the bottom of the image and centered to the right
				// shown over the text
				int xLoc = Location.X + Image.Size.Width - lockImageOverlay.PictureSize;
				int yLoc = Location.Y + Image.Size.Height - lockImageOverlay.PictureSize;

				// An image smaller than the overlay in one dimension gives the overlay a size of
				// zero in that dimension.
				var size_x = Image.Size.Width >= lockImageOverlay.PictureSize ? lockImageOverlay.PictureSize : 0;
				var size_y = Image.Size.Height >= lockImageOverlay.PictureSize ? lockImageOverlay.PictureSize : 0;
				lockImageOverlay?.SetRegion(new Point(xLoc, yLoc), new Size(size_x, size_y));
			}
		}

		protected override void SetLayout_VerticalPictureTitel()
		{
			if (ShowLockIcon())
			{
				CalcLayout_VerticalPictureTitel(Image);
				
				if (lockImageOverlay != null)
				{
					// the lock overlay should be bound to the bottom of the image and centered to the right
					// shown over the text
					int xLoc = Location.X + Image.PreferredSize.Width - lockImageOverlay.PictureSize;
					int yLoc = Location.Y + Image.PreferredSize.Height - lockImageOverlay.PictureSize;
					Point overlayLocation = new Point(xLoc, yLoc);

					// When the header picture is wider than the marker, the overlay keeps its
					// height but gets zero width.
					if (Image.PictureSize <= Size.Width)
					{
						lockImageOverlay.SetRegion(overlayLocation, new Size(lockImageOverlay.PictureSize, lockImageOverlay.PictureSize));
					}
					else
					{
						lockImageOverlay.SetRegion(overlayLocation, new Size(0, lockImageOverlay.PictureSize));
					}
				}
					
			}
			else
				base.SetLayout_VerticalPictureTitel();
		}

		protected override void SetLayout_VerticalNoHeader()
		{
			if (ShowLockIcon())
			{
				// Outside minimal header mode the header is centred on CenterPoint. Example:
				// CenterPoint 200 and width 16 give X 192.
				if (!UseMinimalHeaderMode)
				{
					//Set Location to Value-Position
					Location = new Point((CenterPoint - Size.Width / 2), Location.Y);
				}

				lockImage.SetRegion(Location, base.Size);
			}
			else
				base.SetLayout_VerticalNoHeader();
		}

		protected override void SetLayout_HorizontalTitel()
		{
			if (ShowLockIcon())
			{
				CalculateLayout_HorizontalPictureTitel(lockImage);
			}
			else
				base.SetLayout_HorizontalTitel();
		}

		protected override void SetLayout_HorizontalPicture()
		{
			base.SetLayout_HorizontalPicture();

			if (ShowLockIcon())
			{
				if (lockImageOverlay != null) 
				{
					// the lock overlay should be bound to the bottom of the image and centered to the right
					// shown over the text
					lockImageOverlay.Rotation = 1;

					var size_x = Image.Size.Width >= lockImageOverlay.PictureSize ? lockImageOverlay.PictureSize : 0;
					var size_y = Image.Size.Height >= lockImageOverlay.PictureSize ? lockImageOverlay.PictureSize : 0;

					lockImageOverlay.SetRegion(new Point(Location.X, Location.Y + Image.Size.Height - lockImageOverlay.PictureSize), new Size(size_x, size_y));
				}
			}
		}

		protected override void SetLayout_HorizontalPictureTitel()
		{
			if (ShowLockIcon())
			{
				CalculateLayout_HorizontalPictureTitel(Image);

				// the lock overlay should be bound to the bottom of the image and centered to the right
				// shown over the text
				int yLoc = Location.Y + Image.PreferredSize.Height - lockImageOverlay.PictureSize;
				Point overlayLocation = new Point(Image.Location.X, yLoc);

				if (Image.PictureSize <= Size.Width)
				{
					if (lockImageOverlay != null)
					{
						lockImageOverlay.Rotation = 1;
						lockImageOverlay.SetRegion(overlayLocation, new Size(lockImageOverlay.PictureSize, lockImageOverlay.PictureSize));
					}
				}
				else
					lockImageOverlay?.SetRegion(overlayLocation, new Size(lockImageOverlay.PictureSize, 0));
				
			}
			else	
				base.SetLayout_HorizontalPictureTitel();
		}

		protected override void SetLayout_HorizontalNoHeader()
		{
			if (ShowLockIcon())
			{
				if (!UseMinimalHeaderMode)
				{
					//Set Location to Value-Position
					Location = new Point(Location.X, CenterPoint - Image.Size.Height / 2);
				}

				lockImage.Rotation = 1; // Convention that rotated Elements are rotated right
				lockImage.SetRegion(new Point(Location.X, CenterPoint - Image.Size.Height / 2), base.Size);
			}
			else
				base.SetLayout_HorizontalNoHeader();
		}

		protected bool ShowLockIcon()
		{
			// The lock icon appears only when both Locked and ShowLockedInHeader are set.
			return Locked && ShowLockedInHeader;
		}
		#endregion // locked marker
	}
}
