/*
 * Shows the channels of one axis group as a grid of tiles inside a scrolling panel, and turns the
 * group's changes, clicks and drops into updates or events. Assigning AxisGroup subscribes to the
 * group, builds one tile per channel and triggers a layout. Content changes add or dispose tiles,
 * and precision, visibility, order and size changes all lead back to Rearrange. Rearrange moves
 * enabled tiles in and out of the flow panel, orders them by OrderPosition and sizes every tile so
 * the grid fills the scroller. Clicks on a tile or on empty space are raised as Member_Clicked,
 * and drag data is passed to the group for checking and copying.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control
{
    internal class Area : UserControl
    {
        /// <summary>
        /// Holds one tile per channel, enabled or not. After Rearrange only the enabled ones sit in
        /// view.Controls, and each tile stays subscribed to four of this control's handlers until
        /// it is removed.
        /// </summary>
        private List<Tile> _tiles;
        /// <summary>
        /// Offset of view inside scroller. Rearrange also subtracts it twice from the scroller
        /// width and height as a border, so 5 takes 10 pixels off each axis.
        /// </summary>
        private Point _viewLocation;
        private AxisGroup _axisGroup;
        private bool _isEnabled;
        /// <summary>
        /// False keeps the column count within what fits across and adds rows; true keeps the row
        /// count within what fits down and adds columns.
        /// </summary>
        private bool _orientation;
        /// <summary>
        /// Smallest tile size used by Rearrange; CalculateMinSize replaces only its width and keeps
        /// the height.
        /// </summary>
        private Size _minSize;
        private IContainer components;
        private FlowLayoutPanel view;
        private Panel scroller;

        public Area(AxisGroup axis)
        {
            // _tiles and the controls from InitializeComponent must exist before AxisGroup is
            // assigned, because assigning it builds tiles and runs Rearrange, which reads both.
            _tiles = new List<Tile>();
            _viewLocation = new Point(5, 5);
            // The height set here is what CalculateMinSize later divides by three to derive the
            // width.
            MinSize = new Size(200, 100);

            InitializeComponent();

            // Keeps the view's position in step with _viewLocation, which Rearrange uses for its
            // border math.
            view.Location = _viewLocation;

            AxisGroup = axis;
        }

        /// <summary>
        /// Event is called by <see cref="Tile_Clicked(object, MeasurementMemberBase)"/>
        /// and <see cref="Area_Click(object, EventArgs)"/>. The sender is the
        /// <see cref="Area"/> or <see cref="Tile"/> who calls the event.
        /// The event argument is the clicked element in the tile or the <see cref="AxisGroup"/>
        /// of the <see cref="Area"/>.
        /// </summary>
        public event EventHandler<MeasurementMemberBase> Member_Clicked;

        #region Properties 
        public AxisGroup AxisGroup
        {
            get { return _axisGroup; }
            set
            {
                // Assigning the same group again does nothing, so no tiles are rebuilt.
                if (value != _axisGroup)
                {
                    OnBeforeAxisGroupChanged();
                    _axisGroup = value;
                    OnAxisGroupChanged();
                }
            }
        }

        /// <summary>
        /// Detaches from the outgoing group and tears down every tile: each is taken out of the
        /// view, unsubscribed and disposed, so the list is empty before the new group's tiles are
        /// built.
        /// </summary>
        protected virtual void OnBeforeAxisGroupChanged()
        {
            if (_axisGroup != null)
            {
                _axisGroup.MemberContentChanged -= Axis_MemberContentChanged;
                _axisGroup.PropertyChanged -= AxisGroup_PropertyChanged;
            }

            foreach (Tile item in _tiles)
            {
                if (view.Controls.Contains(item))
                {
                    view.Controls.Remove(item);
                }
                item.PrecisionChanged -= Channel_PrecisionChanged;
                item.IsEnabledChanged -= SingleTile_VisibleChanged;
                item.OrderPositionChanged -= SingleTile_OrderPositionChanged;
                item.Member_Clicked -= Tile_Clicked;
                item.Dispose();
            }
            _tiles.Clear();
        }

        /// <summary>
        /// With a null group nothing is rebuilt, and IsEnabled and BackColor keep their last
        /// values. Only Channel submembers get tiles, and tiles are not put into view here;
        /// Rearrange adds the enabled ones.
        /// </summary>
        protected virtual void OnAxisGroupChanged()
        {
            if (_axisGroup != null)
            {
                _axisGroup.MemberContentChanged += Axis_MemberContentChanged;
                _axisGroup.PropertyChanged += AxisGroup_PropertyChanged;
                IsEnabled = _axisGroup.Enabled;
                this.BackColor = _axisGroup.DisplayColor;
                foreach (var item in _axisGroup.SubMember.OfType<Channel>())
                {
                    Tile singelChannel = new Tile(item);
                    _tiles.Add(singelChannel);
                    singelChannel.PrecisionChanged += Channel_PrecisionChanged;
                    singelChannel.IsEnabledChanged += SingleTile_VisibleChanged;
                    singelChannel.OrderPositionChanged += SingleTile_OrderPositionChanged;
                    singelChannel.Member_Clicked += Tile_Clicked;
                }
                // CalculateMinSize calls Rearrange only when the width changes, so Rearrange is
                // called here as well to show the new tiles.
                CalculateMinSize();
                Rearrange();
            }
        }

        /// <summary>
        /// Mirrors the group's Enabled flag and only raises IsEnabledChanged; it does not change
        /// the layout.
        /// </summary>
        internal bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnIsEnabledChanged();
                }
            }
        }
        internal event EventHandler IsEnabledChanged;

        protected internal virtual void OnIsEnabledChanged()
        {
            IsEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        internal bool Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnOrientationChanged();
                }
            }
        }
        internal event EventHandler OrientationChanged;

        /// <summary>
        /// The layout is redone before OrientationChanged is raised, so listeners see the new grid.
        /// </summary>
        protected internal virtual void OnOrientationChanged()
        {
            Rearrange();
            OrientationChanged?.Invoke(this, EventArgs.Empty);
        }

        internal Size MinSize
        {
            get { return _minSize; }
            set
            {
                if (_minSize != value)
                {
                    _minSize = value;
                    OnMinSizeChanged();
                }
            }
        }
        internal event EventHandler MinSizeChanged;

        protected virtual void OnMinSizeChanged()
        {
            MinSizeChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion


        #region Methods

        /// <summary>
        /// Square pattern. 
        /// This function calculates the arrangement of the 
        /// <see cref="Tile"/>, taking into account the <see cref="MinSize"/>, the 
        /// size of the scroller panel<see cref="scroller"/> and the size of the form
        /// <see cref="Size"/>.
        /// </summary>
        private void Rearrange()
        {
            // Average below throws on an empty sequence, and this return guarantees at least one
            // tile exists past it. The 1×1 view keeps any tile still inside it out of sight.
            if (_tiles.Where(x => x.IsEnabled).Count() <= 0)
            {
                view.Size = new Size(1, 1);
                return;
            }

            // Layout is suspended so that adding, removing, reordering and resizing tiles produce
            // one layout pass when resumed.
            scroller.SuspendLayout();
            view.SuspendLayout();
            foreach (var item in _tiles)
            {
                if (!view.Controls.Contains(item) && item.IsEnabled)
                {
                    view.Controls.Add(item);
                }
                if (view.Controls.Contains(item) && !item.IsEnabled)
                {
                    view.Controls.Remove(item);
                }
            }
            // FlowLayoutPanel places children in collection order, so setting each child index to
            // OrderPosition decides the flow order.
            foreach (var item in view.Controls.OfType<Tile>())
            {
                view.Controls.SetChildIndex(item, item.OrderPosition);
            }
            // Margins are averaged over all tiles, disabled ones included, and the cast drops the
            // fractional part.
            int averageX = (int)_tiles.Average(x => x.Margin.Horizontal);
            int averageY = (int)_tiles.Average(x => x.Margin.Vertical);

            // Compares how many min-size tiles fit across with how many fit down,
            // (W/minW)/(H/minH). For example, a usable area of 400×200 with a minimum of 200×100
            // gives (400·0.5)/200 = 1.
            double ratioMinSize = (scroller.Width - (_viewLocation.X * 2)) * ((double)_minSize.Height / _minSize.Width) / (scroller.Height - (_viewLocation.Y * 2));

            // div counts rows and sqr counts columns; the loop grows them one step at a time until
            // div·sqr holds all enabled tiles.
            int div = 1;
            int sqr = 1;

            if (!_orientation)
            {
                // Number of columns of min width plus margin that fit across. When it is 0, every
                // step adds a row and sqr stays 1.
                int nbVertical = (int)Math.Floor((scroller.Width - (_viewLocation.X * 2)) / (double)(_minSize.Width + averageX));

                do
                {
                    // A column is added while sqr ≤ div·ratioMinSize, otherwise a row, which keeps
                    // the grid close to the scroller's shape measured in min tiles. With ratio 1
                    // and five tiles, rows×columns go 1×1, 1×2, 2×2, 2×3, which holds six and
                    // stops.
                    if ((div * sqr) < _tiles.Where(x => x.IsEnabled).Count())
                    {
                        if (sqr >= nbVertical)
                        {
                            div++;
                        }
                        else if (sqr / (double)ratioMinSize <= div)
                        {
                            sqr++;
                        }
                        else
                        {
                            div++;
                        }
                    }
                    else
                    {
                        // Once the grid is big enough, one row or one column is dropped (whichever
                        // count is larger, rows on a tie) if the smaller grid still holds every
                        // enabled tile, and only that single step is tried. For 2×3 with five
                        // tiles, 2×2 = 4 is too small, so nothing changes.
                        if (div >= sqr)
                        {
                            if ((div - 1) * sqr >= _tiles.Where(x => x.IsEnabled).Count())
                            {
                                div--;
                            }
                        }
                        else
                        {
                            if ((sqr - 1) * div >= _tiles.Where(x => x.IsEnabled).Count())
                            {
                                sqr--;
                            }
                        }
                        break;
                    }
                }
                while (true);
            }
            else
            {
                // Number of rows that fit down. Once div reaches it, only columns are added, so
                // the grid grows sideways.
                int nbHorizontal = (int)Math.Floor((scroller.Height - (_viewLocation.Y * 2)) / (double)(_minSize.Height + averageY));

                do
                {
                    if ((div * sqr) < _tiles.Where(x => x.IsEnabled).Count())
                    {
                        if (div >= nbHorizontal)
                        {
                            sqr++;
                        }
                        else if (sqr / (double)ratioMinSize <= div)
                        {
                            sqr++;
                        }
                        else
                        {
                            div++;
                        }
                    }
                    else
                    {
                        if (div >= sqr)
                        {
                            if ((div - 1) * sqr >= _tiles.Where(x => x.IsEnabled).Count())
                            {
                                div--;
                            }
                        }
                        else
                        {
                            if ((sqr - 1) * div >= _tiles.Where(x => x.IsEnabled).Count())
                            {
                                sqr--;
                            }
                        }
                        break;
                    }
                }
                while (true);
            }


            // Each tile gets an equal share of the usable height minus the margin, but never less
            // than the minimum. For example, usable 190 over 2 rows with margin 6 gives 89, which
            // is raised to 100 when the minimum height is 100.
            int newMinHeight = ((scroller.Height - (_viewLocation.Y * 2)) / div) - averageY;
            if (newMinHeight < _minSize.Height)
            {
                newMinHeight = _minSize.Height;
            }

            int newMinWidth = ((scroller.Width - (_viewLocation.X * 2)) / sqr) - averageX;
            if (newMinWidth < _minSize.Width)
            {
                newMinWidth = _minSize.Width;
            }

            // Compares the full grid size with the scroller size minus one offset to decide which
            // scroll bars will appear.
            bool horizontalScrollbar = scroller.Width - _viewLocation.X < ((newMinWidth + averageX) * sqr);
            bool verticalScrollbar = scroller.Height - _viewLocation.Y < ((newMinHeight + averageY) * div);
            // A scroll bar's thickness is split across the columns or rows and rounded up, so a
            // 17-pixel bar over 3 columns takes 6 from each tile width.
            newMinWidth -= verticalScrollbar ? (int)Math.Ceiling(SystemInformation.VerticalScrollBarWidth / (double)sqr): 0;
            newMinHeight -= horizontalScrollbar ? (int)Math.Ceiling(SystemInformation.HorizontalScrollBarHeight / (double)div) : 0;
            // Every tile is resized, disabled ones included.
            foreach (var item in _tiles)
            {
                item.Size = new Size(newMinWidth, newMinHeight);
            }
            if (horizontalScrollbar || verticalScrollbar)
            {
               scroller.AutoScroll = true;
            }
            else
            {
               scroller.AutoScroll = false;
            }
            // The view is sized to the whole grid, so the flow panel wraps after sqr tiles and the
            // scroller gets the extent it scrolls over.
            view.Size = new Size(sqr * (newMinWidth + averageX), div * (newMinHeight + averageY));
            scroller.ResumeLayout();
            view.ResumeLayout();
        }

        /// <summary>
        /// Calculate the minimum width from precision and without axis labels.
        /// </summary>
        internal void CalculateMinSize()
        {
            // The width is (largest precision + 2) times a truncated third of the min height.
            // Precision 3 with height 100 gives 5·33 = 165; with no tiles, or only precisions of 0
            // or below, it is 2·33 = 66.
            int minWidth = 0;
            int maxPrecision = 0;
            foreach (var item in _tiles)
            {
                if (item.Precision > maxPrecision)
                {
                    maxPrecision = item.Precision;
                }
            }
            maxPrecision += 2;
            minWidth = maxPrecision * (int)(_minSize.Height / 3.0);

            // Rearrange runs only when the width actually changes, and the MinSize setter raises
            // MinSizeChanged before it.
            if (minWidth != _minSize.Width)
            {
                MinSize = new Size(minWidth, _minSize.Height);
                Rearrange();
            }
        }

        public void ClearChannels()
        {
            // Calls Clear on every tile, disabled ones included; the tiles themselves stay in
            // place.
            _tiles.ForEach(x => x.Clear());
        }


        #endregion

        #region Events


        /// <summary>
        /// This methode is called if the <see cref="AxisGroup"/> changed his content.<br/> 
        /// i.e. Member.MemberContentChanged was called
        /// </summary>
        private void Axis_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added!=null)
            {
                foreach (var addedItem in e.Added)
                {
                    // New tiles get the same four subscriptions as in OnAxisGroupChanged, and
                    // non-channel members are skipped.
                    if (addedItem is Channel)
                    {
                        Tile singelChannel = new Tile(addedItem as Channel);
                        _tiles.Add(singelChannel);
                        singelChannel.PrecisionChanged += Channel_PrecisionChanged;
                        singelChannel.IsEnabledChanged += SingleTile_VisibleChanged;
                        singelChannel.OrderPositionChanged += SingleTile_OrderPositionChanged;
                        singelChannel.Member_Clicked += Tile_Clicked;
                    }
                }
            }
            if (e.Removed!=null)
            {
                // Matches are gathered first because removing from _tiles while enumerating it
                // would throw.
                var removeTiles=new List<Tile>();
                foreach (var removedItem in e.Removed)
                {
                    if (removedItem is Channel)
                    {
                        foreach (var tile in _tiles)
                        {
                            if (tile.Channel==(removedItem as Channel))
                            {
                                removeTiles.Add(tile);
                            }
                        }
                    }
                }
                foreach (var removedTile in removeTiles)
                {
                    _tiles.Remove(removedTile);
                    if (view.Controls.Contains(removedTile))
                    {
                        view.Controls.Remove(removedTile);
                    }
                    removedTile.PrecisionChanged -= Channel_PrecisionChanged;
                    removedTile.IsEnabledChanged -= SingleTile_VisibleChanged;
                    removedTile.OrderPositionChanged -= SingleTile_OrderPositionChanged;
                    removedTile.Member_Clicked -= Tile_Clicked;
                    removedTile.Dispose();
                }
            }
            // CalculateMinSize rearranges only on a width change, so Rearrange follows to show the
            // added or removed tiles.
            CalculateMinSize();
            Rearrange();
        }

        /// <summary>
        /// This methode is called if a property of the <see cref="AxisGroup"/> changed.
        /// </summary>
        private void AxisGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_axisGroup != null)
            {
                // Only Enabled and DisplayColor are handled; any other property name is ignored.
                switch (e.PropertyName)
                {
                    case "Enabled":
                        IsEnabled = _axisGroup.Enabled;
                        break;
                    case "DisplayColor":
                        this.BackColor = _axisGroup.DisplayColor;
                        break;
                }
            }
        }

        /// <summary>
        /// This methode is called if a channel of the AxisGroup changed its IsVisible 
        /// Property.
        /// </summary>
        private void SingleTile_VisibleChanged(object sender, EventArgs e)
        {
            // Rearrange moves the sending tile into or out of view according to its IsEnabled.
            Rearrange();
        }

        /// <summary>
        /// This methode is called if the size of the scroller changed.
        /// </summary>
        private void Scroller_SizeChanged(object sender, EventArgs e)
        {
            // Scroller is docked to fill the control, so resizing the control re-tiles the grid.
            Rearrange();
        }

        /// <summary>
        /// This methode is called ech Tile changed its min size due to a new precision.
        /// </summary>
        private void Channel_PrecisionChanged(object sender, EventArgs e)
        {
            // The layout changes only if the largest precision alters the min width.
            CalculateMinSize();
        }

        /// <summary>
        /// This methode is called if the OrderPosition changed.
        /// </summary>
        private void SingleTile_OrderPositionChanged(object sender, EventArgs e)
        {
            // Only the order is updated here; tile sizes stay as they are.
            foreach (var item in view.Controls.OfType<Tile>())
            {
                view.Controls.SetChildIndex(item, item.OrderPosition);
            }
        }

        /// <summary>
        /// This methode is called if a tile clicked. The event is propagated by
        /// <see cref="Member_Clicked"/>.
        /// </summary>
        /// <param name="sender">Sender <see cref="Tile"/> of the Event.</param>
        /// <param name="e">Clicked <see cref="MeasurementMemberBase"/> in the tile.</param>
        private void Tile_Clicked(object sender, MeasurementMemberBase e)
        {
            // The tile, not this control, is passed on as the sender.
            Member_Clicked?.Invoke(sender, e);
        }

        /// <summary>
        /// This methode is called if the Area clicked. The event is propagated by
        /// <see cref="Member_Clicked"/>.
        /// </summary>
        private void Area_Click(object sender, EventArgs e)
        {
            // Wired to the control, scroller and view, so a click anywhere outside a tile reports
            // the whole group.
            Member_Clicked?.Invoke(this, AxisGroup);
        }

        private void Area_DragOver(object sender, DragEventArgs e)
        {
            // Three data formats are tried in turn: Unicode text, a single Guid, and a Guid array
            // named GUIDS. The group decides which interaction, if any, the data and key state
            // allow.
            InteractionType interaction = InteractionType.None;
            if (e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                string item = (string)e.Data.GetData(DataFormats.UnicodeText);
                interaction = AxisGroup.PrepaireInteraction(new List<object>() { item }, (uint)e.KeyState);

            }
            else if (e.Data.GetDataPresent("System.Guid"))
            {
                var item = (Guid)e.Data.GetData("System.Guid");
                interaction = AxisGroup.PrepaireInteraction(new List<object>() { item }, (uint)e.KeyState);
            }
            else if (e.Data.GetDataPresent("GUIDS"))
            {
                var item = e.Data.GetData("GUIDS") as Guid[];
                if (item!=null)
                {
                    interaction = AxisGroup.PrepaireInteraction(item.Cast<object>().ToList(), (uint)e.KeyState);
                }
            }
            if (interaction != InteractionType.None)
            {
                // The cast carries the InteractionType value over numerically; with None the
                // effect is left as it arrived.
                e.Effect = (DragDropEffects)interaction;
            }
        }

        private void Area_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Effect != DragDropEffects.None)
            {
                // Text is copied only when the group still reports Copy for it; otherwise the Guid
                // formats are tried next.
                string item = e.Data.GetData(DataFormats.UnicodeText) as string;
                if ((item != null) && (AxisGroup.PrepaireInteraction(new List<object>() { item }, (uint)e.KeyState) == InteractionType.Copy))
                {
                    var items = new List<object>() { item };
                    if (e.Effect == DragDropEffects.Copy)
                    {
                        // Bit 32 of KeyState is the Alt key, and its state is passed on as a flag.
                        AxisGroup.Copy(items, (e.KeyState & 32) == 32, -1);
                    }
                } 
                else if (e.Data.GetDataPresent("System.Guid"))
                {
                    var item2 = (Guid)e.Data.GetData("System.Guid");
                    if (e.Effect == DragDropEffects.Copy)
                    {
                        AxisGroup.Copy(new List<object>() { item2 }, (e.KeyState & 32) == 32, -1);
                    }
                }
                else if (e.Data.GetDataPresent("GUIDS"))
                {
                    var item2 = e.Data.GetData("GUIDS") as Guid[];
                    if ((item2 != null) && (e.Effect == DragDropEffects.Copy))
                    {
                        AxisGroup.Copy(item2.Cast<object>().ToList(), (e.KeyState & 32) == 32, -1);
                    }
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_axisGroup != null)
                {
                    // Going through the property detaches the group's handlers and removes,
                    // unsubscribes and disposes every tile.
                    AxisGroup = null;
                }
                if (_tiles != null)
                {
                    foreach (Tile item in _tiles)
                    {
                        item.PrecisionChanged -= Channel_PrecisionChanged;
                        item.IsEnabledChanged -= SingleTile_VisibleChanged;
                    }
                }
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks scroller to fill the control with view inside it. Scroller's SizeChanged drives
        /// Rearrange, and AllowDrop lets the drag handlers receive events.
        /// </summary>
        private void InitializeComponent()
        {
            this.view = new System.Windows.Forms.FlowLayoutPanel();
            this.scroller = new System.Windows.Forms.Panel();
            this.scroller.SuspendLayout();
            this.SuspendLayout();
            // 
            // view
            // 
            this.view.Location = new System.Drawing.Point(5, 5);
            this.view.Name = "view";
            this.view.Size = new System.Drawing.Size(0, 0);
            this.view.TabIndex = 0;
            this.view.Click += new System.EventHandler(this.Area_Click);
            // 
            // scroller
            // 
            this.scroller.Controls.Add(this.view);
            this.scroller.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scroller.Location = new System.Drawing.Point(0, 0);
            this.scroller.Name = "scroller";
            this.scroller.Size = new System.Drawing.Size(286, 200);
            this.scroller.TabIndex = 0;
            this.scroller.SizeChanged += new System.EventHandler(this.Scroller_SizeChanged);
            this.scroller.Click += new System.EventHandler(this.Area_Click);
            // 
            // Area
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.scroller);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Area";
            this.Size = new System.Drawing.Size(286, 200);
            this.Click += new System.EventHandler(this.Area_Click);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Area_DragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.Area_DragOver);
            this.scroller.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
