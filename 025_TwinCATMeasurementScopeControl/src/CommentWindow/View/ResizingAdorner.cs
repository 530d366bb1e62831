using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    /// <summary>
    /// Lets an image of a comment be resized: a thumb at its bottom right corner changes its width
    /// and height (keeping at least 10 pixels); the comment's text box is told of the change so
    /// that the comment is saved.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        private readonly Thumb _corner;
        private readonly VisualCollection _visuals;
        private readonly RichTextBox _richTextBox;

        public ResizingAdorner(UIElement adornedElement, ref RichTextBox richTextBox)
            : base(adornedElement)
        {
            _richTextBox = richTextBox;
            _visuals = new VisualCollection(this);
            _corner = new Thumb { Width = 8, Height = 8, Cursor = Cursors.SizeNWSE, Background = Brushes.Gray };
            _corner.DragDelta += Corner_DragDelta;
            _corner.DragCompleted += (s, e) => _richTextBox?.RaiseEvent(new TextChangedEventArgs(TextBoxBase.TextChangedEvent, UndoAction.None));
            _visuals.Add(_corner);
        }

        private void Corner_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (AdornedElement is FrameworkElement element)
            {
                element.Width = Math.Max(10, (double.IsNaN(element.Width) ? element.ActualWidth : element.Width) + e.HorizontalChange);
                element.Height = Math.Max(10, (double.IsNaN(element.Height) ? element.ActualHeight : element.Height) + e.VerticalChange);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = AdornedElement.RenderSize;
            _corner.Arrange(new Rect(size.Width - _corner.Width / 2, size.Height - _corner.Height / 2, _corner.Width, _corner.Height));
            return finalSize;
        }

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];
    }
}
