namespace CalreTra.TcDriveManagerUI.Helper
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Collections.Generic;

    /// <summary>
    /// Class, which is creating the tree line connection.
    /// </summary>
    public class TreeGridLineBuilder : IValueConverter
    {
        #region enumeration

        /// <summary>
        /// Enumeration type for the lines.
        /// </summary>
        private enum LineType
        {
            /// <summary>
            /// Vertical last node line.
            /// </summary>
            VerticalLastLine = 0,

            /// <summary>
            /// Vertical forward node line.
            /// </summary>
            VerticalMiddleLine = 1,

            /// <summary>
            /// Horizontal node line.
            /// </summary>
            HorizontalLine = 2,
        }
        #endregion

        #region structures

        /// <summary>
        /// CustomRectangle structure which will can be used to create lines.
        /// </summary>
        private struct CustomRectangle
        {
            #region private fields

            /// <summary>
            /// Rectangle member variable.
            /// </summary>
            private Rectangle rectangle;
            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the CustomRectangle struct.
            /// </summary>
            /// <param name="v">Rectangle type.</param>
            public CustomRectangle(LineType v)
            {
                this.rectangle = new Rectangle();
                this.rectangle.HorizontalAlignment = HorizontalAlignment.Left;
                this.rectangle.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#8888");
                // The negative top and bottom margins let lines overlap the neighbouring rows so
                // the connectors join without gaps.
                this.rectangle.Margin = new Thickness(5d, -2d, 0d, -2d);
                rectangle.SnapsToDevicePixels = true;
                // The last-line variant is 12 high and top-aligned so it stops at the horizontal
                // branch; the middle variant is 24 high and centred so it runs through the full
                // row.
                if (v == LineType.VerticalLastLine)
                {
                    this.rectangle.Width = 1;
                    this.rectangle.Height = 12;
                    this.rectangle.VerticalAlignment = VerticalAlignment.Top;
                }
                else if (v == LineType.VerticalMiddleLine)
                {
                    this.rectangle.Width = 1;
                    this.rectangle.Height = 24;
                    this.rectangle.VerticalAlignment = VerticalAlignment.Center;
                }
                else
                {
                    // The horizontal stub has no vertical alignment set, so it stretches-centres
                    // in the row and meets the vertical line at mid-height.
                    this.rectangle.Width = 8;
                    this.rectangle.Height = 1;
                }
            }
            #endregion

            /// <summary>
            /// Gets a rectangle.
            /// </summary>
            public Rectangle Rectangle
            {
                get
                {
                    return this.rectangle;
                }
            }
        }
        #endregion

        /// <summary>
        /// Convert method is creating a grid with lines. The converter is applied to a TreeNode. The converter is going upwards with the grid column creation until before or equal the first node.
        /// The grid items are getting all lines depending on nextnodes and how many children are expanded.
        /// If the node is the last node of the branch  (no nextnodes available or the node has no visible children in the list) it's lines will be the last line of the list.
        /// A count is creating depending an the expanded items count to know which line need to be created at which column.
        /// </summary>
        /// <param name="value">Given TreeNode.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Optional parameter.</param>
        /// <param name="culture">Assign culture.</param>
        /// <returns>Resulting grid.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One column of 19 units is added per ancestor with Level above -1, so a node at depth
            // three gets three columns with the current node's own column last.
            Grid grid = new Grid();

            List<Rectangle> gridLines = new List<Rectangle>();

            // count nodes until root node is found
            for (TreeNode node = value as TreeNode; node != null; node = node.Parent)
            {
                if (node.Level > -1)
                {
                    grid.ColumnDefinitions.Add(this.createColumn(19));
                    Rectangle gridLine = null;

                    // The lastnode per branch need to have the last rectangle
                    if (node.NextNode == null)
                    {
                        // A last sibling only draws its short top line in its own column or when
                        // its children are not expanded; for ancestors with visible children the
                        // column stays empty because that branch has ended.
                        if (node.VisibleChildrenCount == 0 || gridLines.Count == 0)
                        {
                            gridLine = new CustomRectangle(LineType.VerticalLastLine).Rectangle;
                        }
                    }
                    else
                    {
                        gridLine = new CustomRectangle(LineType.VerticalMiddleLine).Rectangle;
                    }

                    // node item added
                    gridLines.Insert(0, gridLine);
                }
            }

            // add all required lines in grid
            for (int i = 0; i < gridLines.Count; i++)
            {
                // Null entries mark columns where no vertical line is drawn.
                if (gridLines[i] != null)
                {
                    // Set the grid Column.
                    Grid.SetColumn(gridLines[i], i);

                    // Add rectangle to the grid.
                    grid.Children.Add(gridLines[i]);
                }
            }

            // Create a horizontal line for the current node.
            var rectangle = new CustomRectangle(LineType.HorizontalLine).Rectangle;

            // Set the grid column.
            Grid.SetColumn(rectangle, Math.Max(0, gridLines.Count - 1));

            // Set the minimum height for the rectangle
            grid.MinHeight = 20;

            // Add rectangle to the grid.
            grid.Children.Add(rectangle);

            // Inserting the created grid in an item control to get a useable type for the TreeGridListItem.
            var itemControl = new ItemsControl();
            // The items collection of an ItemsControl is returned instead of the grid itself.
            itemControl.Items.Add(grid);
            return itemControl.Items;
        }

        /// <summary>
        /// creates a column.
        /// </summary>
        /// <param name="size">size of the columns width.</param>
        /// <returns>returns a column.</returns>
        private ColumnDefinition createColumn(double size)
        {
            return new ColumnDefinition() { Width = new GridLength(size) };            
        }

        /// <summary>
        /// Having no function. Needed for inheritance from IValueConverter.
        /// </summary>
        /// <param name="o">Throwing away parameter.</param>
        /// <param name="type">Throwing  away type. </param>
        /// <param name="parameter">Throwing away parameter. </param>
        /// <param name="culture">Throwing away parameter. </param>
        /// <returns>Exception will be thrown.</returns>
        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            // The converter is one-way; binding it TwoWay raises this exception on write-back.
            throw new NotSupportedException();
        }
    }
}
