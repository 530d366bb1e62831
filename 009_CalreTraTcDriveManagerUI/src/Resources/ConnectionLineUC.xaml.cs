using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Resources
{

    /// <summary>
    /// This control draw a line between two other controls.
    /// </summary>
    public class ConnectionLineUC : UserControl
    {
        /// <summary>
        /// The reference of the parent of the two other controls
        /// </summary>
        public static readonly DependencyProperty ParentObjectProperty =
            DependencyProperty.Register("ParentObject", typeof(Panel), typeof(ConnectionLineUC),
                new FrameworkPropertyMetadata(null, dependencyPropertyChanged));

        /// <summary>
        /// The first control child of the parent.
        /// </summary>
        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register("SourceObject", typeof(Control), typeof(ConnectionLineUC),
                new FrameworkPropertyMetadata(null, dependencyPropertyChanged));

        /// <summary>
        /// The second control child of the parent.
        /// </summary>
        public static readonly DependencyProperty DestinationObjectProperty =
            DependencyProperty.Register("DestinationObject", typeof(Control), typeof(ConnectionLineUC),
                new FrameworkPropertyMetadata(null, dependencyPropertyChanged));

        /// <summary>
        /// The position of the point on the first Control.
        /// </summary>
        public static readonly DependencyProperty SourcePositionProperty =
            DependencyProperty.Register("SourcePosition", typeof(LinePosition), typeof(ConnectionLineUC),
                new FrameworkPropertyMetadata(LinePosition.Left, dependencyPropertyChanged));

        /// <summary>
        /// The position of the point on the second Control.
        /// </summary>
        public static readonly DependencyProperty DestinationPositionProperty =
            DependencyProperty.Register("DestinationPosition", typeof(LinePosition), typeof(ConnectionLineUC),
                new FrameworkPropertyMetadata(LinePosition.Left, dependencyPropertyChanged));

        /// <summary>
        /// The list of object to cross
        /// </summary>
        public static readonly DependencyProperty PositionToCrossProperty =
            DependencyProperty.Register("PositionToCross", typeof(IList), typeof(ConnectionLineUC),
                new PropertyMetadata(new List<Point>()));
        /// <summary>
        /// Pixel of buffer between the destination control and the drawing of the line. It's used to properly draw lines
        /// </summary>
        public static readonly DependencyProperty DestinationLineBufferProperty =
        DependencyProperty.Register("DestinationLineBuffer", typeof(int), typeof(ConnectionLineUC),
            new FrameworkPropertyMetadata(8, dependencyPropertyChanged));
        /// <summary>
        /// Pixel of buffer between the source control and the drawing of the line. It's used to properly draw lines
        /// </summary>
        public static readonly DependencyProperty SourceLineBufferProperty =
            DependencyProperty.Register("SourceLineBuffer", typeof(int), typeof(ConnectionLineUC),
                new FrameworkPropertyMetadata(8, dependencyPropertyChanged));
        /// <summary>
        /// The type of lines to draw :
        ///     - Horizontal : draw horizontal line first
        ///     - Vertical : draw vertical line first
        ///     - HorizontalWithTwoRightAngle : draw only one line
        ///     - Automatic : choose the best plan between Horizontal and Vertical to avoid crisscross
        /// </summary>
        public static readonly DependencyProperty AdvancedLineProperty =
            DependencyProperty.Register("AdvancedLine", typeof(AdvancedLine), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(AdvancedLine.Horizontal, dependencyPropertyChanged));
        /// <summary>
        /// Stopping the path at a defined position. The range column is as much as the ListPosition
        /// </summary>
        public static readonly DependencyProperty PathToLifeProperty =
            DependencyProperty.Register("PathToLife", typeof(int), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(-1, dependencyPropertyChanged));
        /// <summary>
        /// Offset X from the start point
        /// </summary>
        public static readonly DependencyProperty SourceXOffsetProperty =
            DependencyProperty.Register("SourceXOffset", typeof(int), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(0, dependencyPropertyChanged));
        /// <summary>
        /// Offset Y from the start point
        /// </summary>
        public static readonly DependencyProperty SourceYOffsetProperty =
            DependencyProperty.Register("SourceYOffset", typeof(int), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(0, dependencyPropertyChanged));
        /// <summary>
        /// Offset X from the destination point point
        /// </summary>
        public static readonly DependencyProperty DestinationXOffsetProperty =
        DependencyProperty.Register("DestinationXOffset", typeof(int), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(0, dependencyPropertyChanged));
        /// <summary>
        /// Offset Y from the destination point point
        /// </summary>
        public static readonly DependencyProperty DestinationYOffsetProperty =
            DependencyProperty.Register("DestinationYOffset", typeof(int), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(0, dependencyPropertyChanged));
        /// <summary>
        /// Flag to align the source point on the destination point.
        /// </summary>
        public static readonly DependencyProperty SourceAutoOffsetProperty =
        DependencyProperty.Register("SourceAutoOffset", typeof(bool), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(false, dependencyPropertyChanged));
        /// <summary>
        /// Flag to align the destination point on the source point.
        /// </summary>
        public static readonly DependencyProperty DestinationAutoOffsetProperty =
        DependencyProperty.Register("DestinationAutoOffset", typeof(bool), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(false, dependencyPropertyChanged));
        /// <summary>
        /// Flag to ignore the validation of some property during the AutoOffset
        /// </summary>
        public static readonly DependencyProperty IgnoringAutoOffsetValidationProperty =
            DependencyProperty.Register("IgnoringAutoOffsetValidation", typeof(bool), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(false, dependencyPropertyChanged));
        /// <summary>
        /// The Shape to display on extremity of the Source element
        /// </summary>
        public static readonly DependencyProperty SourceShapeProperty =
        DependencyProperty.Register("SourceShape", typeof(Shape), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(Shape.Empty, dependencyPropertyChanged));
        /// <summary>
        /// The Shape to display on extremity of the Destination element
        /// </summary>
        public static readonly DependencyProperty DestinationShapeProperty =
        DependencyProperty.Register("DestinationShape", typeof(Shape), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(Shape.Empty, dependencyPropertyChanged));
        /// <summary>
        /// The Dash to display on the object.
        /// </summary>
        public static readonly DependencyProperty StrokeDashProperty =
        DependencyProperty.Register("StrokeDash", typeof(DoubleCollection), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(null, dependencyPropertyChanged));
        /// <summary>
        /// Brush / color of the line.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
        DependencyProperty.Register("Stroke", typeof(Brush), typeof(ConnectionLineUC), new FrameworkPropertyMetadata(null, dependencyPropertyChanged));
        /// <summary>
        /// Start position on the source Control.
        /// </summary>
        private Point source;
        /// <summary>
        /// End position on the Destination Control.
        /// </summary>
        private Point destination;
        /// <summary>
        /// The reference of the parent command. Need to know if parent is already set or not
        /// </summary>
        public Panel ParentObject
        {
            get { return (Panel)GetValue(ParentObjectProperty); }
            set { SetValue(ParentObjectProperty, value); }
        }
        /// <summary>
        /// The first control child of the ParentObject.
        /// </summary>
        public Control SourceObject
        {
            get { return (Control)GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }
        /// <summary>
        /// The second control child of the ParentObject.
        /// </summary>
        public Control DestinationObject
        {
            get { return (Control)GetValue(DestinationObjectProperty); }
            set { SetValue(DestinationObjectProperty, value); }
        }
        /// <summary>
        /// The position of the point on the first Control.
        /// </summary>
        public LinePosition SourcePosition
        {
            get { return (LinePosition)GetValue(SourcePositionProperty); }
            set { SetValue(SourcePositionProperty, value); }
        }
        /// <summary>
        /// The position of the point on the second Control.
        /// </summary>
        public LinePosition DestinationPosition
        {
            get { return (LinePosition)GetValue(DestinationPositionProperty); }
            set { SetValue(DestinationPositionProperty, value); }
        }
        /// <summary>
        /// The list of object to cross
        /// </summary>
        public IList PositionToCross
        {
            get { return (IList)GetValue(PositionToCrossProperty); }
            set { SetValue(PositionToCrossProperty, value); }
        }
        /// <summary>
        /// Pixel of buffer between the destination control and the drawing of the line. It's used to properly draw lines
        /// </summary>
        public int DestinationLineBuffer
        {
            get { return (int)GetValue(DestinationLineBufferProperty); }
            set { SetValue(DestinationLineBufferProperty, value); }
        }
        /// <summary>
        /// Pixel of buffer between the source control and the drawing of the line. It's used to properly draw lines
        /// </summary>
        public int SourceLineBuffer
        {
            get { return (int)GetValue(SourceLineBufferProperty); }
            set { SetValue(SourceLineBufferProperty, value); }
        }
        /// <summary>
        /// The way of drawing the line :
        ///     - Horizontal : draw horizontal line first
        ///     - Vertical : draw vertical line first
        ///     - HorizontalWithTwoRightAngle : draw only one line
        ///     - Automatic : choose the best plan between Horizontal and Vertical to avoid crisscross
        /// </summary>
        public AdvancedLine AdvancedLine
        {
            get { return (AdvancedLine)GetValue(AdvancedLineProperty); }
            set { SetValue(AdvancedLineProperty, value); }
        }
        /// <summary>
        /// Stopping the path at a defined position. The range column is as much as the ListPosition
        /// </summary>
        public int PathToLife
        {
            get { return (int)GetValue(PathToLifeProperty); }
            set { SetValue(PathToLifeProperty, value); }
        }
        /// <summary>
        /// Offset X from the source point
        /// </summary>
        public int SourceXOffset
        {
            get { return (int)GetValue(SourceXOffsetProperty); }
            set { SetValue(SourceXOffsetProperty, value); }
        }
        /// <summary>
        /// Offset Y from the source point
        /// </summary>
        public int SourceYOffset
        {
            get { return (int)GetValue(SourceYOffsetProperty); }
            set { SetValue(SourceYOffsetProperty, value); }
        }
        /// <summary>
        /// Offset X from the destination point
        /// </summary>
        public int DestinationXOffset
        {
            get { return (int)GetValue(DestinationXOffsetProperty); }
            set { SetValue(DestinationXOffsetProperty, value); }
        }
        /// <summary>
        /// Offset Y from the destination point
        /// </summary>
        public int DestinationYOffset
        {
            get { return (int)GetValue(DestinationYOffsetProperty); }
            set { SetValue(DestinationYOffsetProperty, value); }
        }
        /// <summary>
        /// Flag to align the source point on the destination point.
        /// </summary>
        public bool SourceAutoOffset
        {
            get { return (bool)GetValue(SourceAutoOffsetProperty); }
            set { SetValue(SourceAutoOffsetProperty, value); }
        }
        /// <summary>
        /// Flag to align the destination point on the source point.
        /// </summary>
        public bool DestinationAutoOffset
        {
            get { return (bool)GetValue(DestinationAutoOffsetProperty); }
            set { SetValue(DestinationAutoOffsetProperty, value); }
        }
        /// <summary>
        /// Flag to ignore the validation of property
        /// </summary>
        public bool IgnoringAutoOffsetValidation
        {
            get { return (bool)GetValue(IgnoringAutoOffsetValidationProperty); }
            set { SetValue(IgnoringAutoOffsetValidationProperty, value); }
        }
        /// <summary>
        /// The Shape to display on extremity of the source element
        /// </summary>
        public Shape SourceShape
        {
            get { return (Shape)GetValue(SourceShapeProperty); }
            set { SetValue(SourceShapeProperty, value); }
        }
        /// <summary>
        /// The Shape to display on extremity of the destination element
        /// </summary>
        public Shape DestinationShape
        {
            get { return (Shape)GetValue(DestinationShapeProperty); }
            set { SetValue(DestinationShapeProperty, value); }
        }
        /// <summary>
        /// The Dash to display on the object.
        /// </summary>
        public DoubleCollection StrokeDash
        {
            get { return (DoubleCollection)GetValue(StrokeDashProperty); }
            set { SetValue(StrokeDashProperty, value); }
        }
        /// <summary>
        /// Brush / color of the line.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
        /// <summary>
        /// Event of size changing to resize the control
        /// </summary>
        private void parentObject_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            updateProperty();
        }
        /// <summary>
        /// Event of dependency property changed.
        /// </summary>
        private static void dependencyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so the sender is cast back to find which line to
            // redraw.
            ConnectionLineUC connectionLine = sender as ConnectionLineUC;
            if (connectionLine != null)
            {
                connectionLine.updateProperty();
            }
        }
        public ConnectionLineUC()
        {
            Loaded += new RoutedEventHandler(OnLoaded);
            // Each instance gets its own list here. The shared default in the property metadata
            // would otherwise be used by every line.
            PositionToCross = new List<Point>();
            // Snapping keeps the one-pixel stroke sharp on device pixels.
            SnapsToDevicePixels = true;
        }
        /// <summary>
        /// Event of loaded control
        /// </summary>
        private void OnLoaded(Object sender, System.EventArgs args)
        {
            // This overwrites any ParentObject set in XAML with the logical parent. It is null
            // when the parent is not a Panel.
            ParentObject = Parent as Panel;

            if (ParentObject != null)
            {
                // The handler is attached on every Loaded, with no matching removal. If the
                // control is loaded again, the update runs once per attachment.
                ParentObject.SizeChanged += new SizeChangedEventHandler(parentObject_SizeChanged);
            }
        }
        /// <summary>
        /// Update the display of the line connection if properties are modified.
        /// </summary>
        public void updateProperty()
        {
            // Property callbacks fire while XAML is still setting values, so the method returns
            // until the parent and both controls are known.
            if (ParentObject == null || SourceObject == null || DestinationObject == null)
            {
                return;
            }
            // Hidden or collapsed lines are not computed. OnPropertyChanged redraws them once
            // Visibility becomes Visible again.
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            // positioning must run first, because drawing reads the source and destination fields
            // that it sets.
            positioning();
            drawing();
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == UIElement.VisibilityProperty)
            {
                updateProperty();
            }
        }
        /// <summary>
        /// Calculate the position of the source and destination point
        /// </summary>
        private void positioning()
        {
            // determining start and end point and their position
            Point sourceOrigin = getCenterPosition(SourceObject, SourcePosition, SourceXOffset, SourceYOffset);
            Point destinationCenter = getCenterPosition(DestinationObject, DestinationPosition, DestinationXOffset, DestinationYOffset);


            if (SourceAutoOffset)
            {
                // The shifted point is kept only if it still lies on the source control's edge.
                // IgnoringAutoOffsetValidation lets the point leave the control.
                Point autoOffset = calculateAutoOffset(sourceOrigin, SourcePosition, destinationCenter, DestinationPosition);
                if (checkForAutoOffset(SourceObject, SourcePosition, autoOffset) || IgnoringAutoOffsetValidation)
                {
                    sourceOrigin = autoOffset;
                }
            }
            else if (DestinationAutoOffset)
            {
                // The arguments are swapped against the source branch, so the destination point
                // moves to line up with the source point. This branch only runs when
                // SourceAutoOffset is false, so the source flag wins when both are set.
                Point autoOffset = calculateAutoOffset(destinationCenter, DestinationPosition, sourceOrigin, SourcePosition);
                if (checkForAutoOffset(DestinationObject, DestinationPosition, autoOffset) || IgnoringAutoOffsetValidation)
                {
                    destinationCenter = autoOffset;
                }
            }
            source = sourceOrigin;
            destination = destinationCenter;

        }
        /// <summary>
        /// Drawing the Path for display
        /// </summary>
        private void drawing()
        {
            var connectionGeometryBuilder = new ConnectionGeometry.ConnectionGeometryBuilder();
            var connectionGeometry = connectionGeometryBuilder
                .setSourcePosition(SourcePosition)
                .setSourcePoint(source)
                .setDestinationPosition(DestinationPosition)
                .setDestinationPoint(destination)
                .setManualGeometry(PositionToCross)
                .setAdvancedLine(AdvancedLine)
                .setSourceLineBuffer(SourceLineBuffer)
                .setDestinationLineBuffer(DestinationLineBuffer)
                .setSourceShape(SourceShape)
                .setDestinationShape(DestinationShape)
                .build();

            // The builder receives the panel size after build, before getPositions is called.
            connectionGeometry.WindowHeight = ParentObject.ActualHeight;
            connectionGeometry.WindowWidth = ParentObject.ActualWidth;
            var geometryPositions = connectionGeometry.getPositions();

            if (PathToLife > 0 && PathToLife < geometryPositions.Count)
            {
                // PathToLife counts segments after the start point, so the range keeps PathToLife
                // + 1 points. For example, 2 keeps the start point and the next two positions. A
                // value above the number of positions minus one keeps the whole path. Zero and the
                // default of -1 both keep the whole path.
                geometryPositions = geometryPositions.GetRange(0, PathToLife + 1);
            }
            var geometry = connectionGeometry.drawing(geometryPositions);
            // An empty dash collection is treated like null, so the line is drawn solid.
            var strokeDash = (StrokeDash != null && StrokeDash.Count > 0) ? StrokeDash : null;
            // When no Stroke is set, the line falls back to black. The same brush fills the Path,
            // so the end shapes are drawn solid.
            var strokeColor = (Stroke != null) ? Stroke : Brushes.Black;
            // A new Path replaces Content on every update, so no geometry from an earlier drawing
            // is kept.
            Content = new System.Windows.Shapes.Path()
            {
                Data = geometry,
                StrokeDashArray = strokeDash,
                Fill = strokeColor,
                StrokeThickness = 1,
                Stroke = strokeColor
            };

        }
        private bool checkForAutoOffset(Control control, LinePosition position, Point autoOffset)
        {
            Point sourcePosition = getAbsolutePosition(control);
            // The && operators bind tighter than ||, so this reads as two checks. A Left or Right
            // point must have a Y within the control's height. A Top or Bottom point must have an
            // X within its width. Both bounds are inclusive.
            if ((position == LinePosition.Right || position == LinePosition.Left) &&
                (autoOffset.Y < sourcePosition.Y || autoOffset.Y > sourcePosition.Y + control.ActualHeight) ||
                (position == LinePosition.Top || position == LinePosition.Bottom) &&
                (autoOffset.X < sourcePosition.X || autoOffset.X > sourcePosition.X + control.ActualWidth))
            {
                return false;
            }
            return true;
        }
        private Point calculateAutoOffset(Point from, LinePosition fromPosition, Point to, LinePosition toPosition)
        {
            if ((fromPosition == LinePosition.Left && toPosition == LinePosition.Right) ||
                (fromPosition == LinePosition.Right && toPosition == LinePosition.Left))
            {
                // Left and Right faces meet with a horizontal line, so only Y is copied from the
                // other end. For example, from (100, 40) to (300, 70) gives (100, 70).
                from = new Point(from.X, to.Y);
            }
            else if ((fromPosition == LinePosition.Top && toPosition == LinePosition.Bottom) ||
                     (fromPosition == LinePosition.Bottom && toPosition == LinePosition.Top))
            {
                // Top and Bottom faces meet with a vertical line, so only X is copied from the
                // other end.
                from = new Point(to.X, from.Y);
            }
            // Any other pair of positions, such as Left to Left, leaves the point unchanged.
            return from;
        }
        /// <summary>
        /// Get the point to use for starting or ending the drawing
        /// </summary>
        /// <param name="control">The control writed for setting the Position</param>
        /// <param name="position">The position onto the control where the point should be set</param>
        /// <returns>The point of the start or the end</returns>
        private Point getCenterPosition(Control control, LinePosition position, double xOffset = 0, double yOffset = 0)
        {
            // An unhandled LinePosition leaves the point at the control's top-left corner.
            Point result = new Point(0, 0);
            if (ParentObject == null || control == null)
            {
                return result;
            }

            switch (position)
            {
                case LinePosition.Left:
                    {
                        result.Y = control.ActualHeight / 2;
                        break;
                    }
                case LinePosition.Right:
                    {
                        result.Y = control.ActualHeight / 2;
                        result.X = control.ActualWidth;
                        break;
                    }
                case LinePosition.Top:
                    {
                        result.X = control.ActualWidth / 2;
                        break;
                    }
                case LinePosition.Bottom:
                    {
                        result.X = control.ActualWidth / 2;
                        result.Y = control.ActualHeight;
                        break;
                    }
            }

            // TransformToAncestor throws when the control is not a descendant of ParentObject. In
            // that case the error is swallowed and the point stays in the control's own
            // coordinates with no offsets applied.
            try
            {
                // The point is turned into panel coordinates, so both ends share one space. The
                // offsets are subtracted after the transform. For example, a SourceXOffset of 5
                // moves the point 5 pixels left, not right.
                result = control.TransformToAncestor(ParentObject).Transform(result);
                result.X -= xOffset;
                result.Y -= yOffset;
            }
            catch (System.Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Get the point acoording on the parent control from a control corresponding on the parent.
        /// </summary>
        /// <param name="control">The control corresponding to the parent.</param>
        private Point getAbsolutePosition(Control control)
        {
            Point result = new Point(0, 0);
            if (ParentObject == null || control == null)
            {
                return result;
            }
            try
            { 
                // This gives the control's top-left corner in panel coordinates. If the transform
                // fails, (0, 0) is returned instead.
                result = control.TransformToAncestor(ParentObject).Transform(result);
            }
            catch (System.Exception)
            {
            }
            return result;
        }
    }

}
