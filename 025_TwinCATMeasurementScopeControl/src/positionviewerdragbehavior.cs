/*
 * Lets the user drag a PositionViewer sideways with the left mouse button. A drag first moves the
 * viewer's InnerPosition toward the centre value 50. Only the rest of the drag moves the whole
 * control, through a shared TranslateTransform that is clamped to the timeline's base line. Any
 * drag the clamp holds back pushes InnerPosition further, toward 0 or 100. Inverted views mirror
 * InnerPosition as 100 minus the value, so one left-to-right calculation serves both. Button down
 * captures the mouse and remembers the start, each move recomputes from that start, and button up
 * may turn the final place into a percent for TimeLineVM.MoveToPosition before resetting the
 * offset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;

namespace TwinCAT.Measurement.Scope.Control
{
    public class PositionViewerDragBehavior : Behavior<PositionViewer>
    {
        /// <summary>
        /// Offset applied as the viewer's RenderTransform during a drag; mouse move sets X from the
        /// drag distance and mouse up always sets it back to 0.
        /// </summary>
        readonly TranslateTransform transform = new TranslateTransform();
        /// <summary>
        /// Mouse X relative to the main window at button down; each move measures the whole drag
        /// from here rather than from the previous event.
        /// </summary>
        private double mouseStartXPosition;

        /// <summary>
        /// Main window of the running application, used as the fixed frame for mouse coordinates;
        /// null when there is no current Application, in which case drag distances stay 0.
        /// </summary>
        private Window parent
        {
            get
            {
                if (Application.Current != null)
                {
                    return Application.Current.MainWindow;
                }

                return null;
            }
        }

        /// <summary>
        /// Grid that directly contains the viewer, or null; its width bounds the drag and its name
        /// scope is searched for the timeline parts.
        /// </summary>
        private Grid ParentGrid
        {
            get
            {
                if (AssociatedObject != null && AssociatedObject.Parent is Grid parentgrid)
                {
                    return parentgrid;
                }

                return null;
            }
        }

        private Grid TimeLineGrid
        {
            get
            {
                if (ParentGrid != null)
                {
                    // Looked up by name on every access, so the result follows the current tree
                    // rather than a cached element.
                    return ParentGrid.FindName("TimeLineGrid") as Grid;
                }

                return null;
            }
        }

        private Rectangle RelatedWidthRectangle
        {
            get
            {
                if (TimeLineGrid != null)
                {
                    // BaseLine's width is the span that button-up positions are mapped onto as
                    // percent, and its centring gap bounds the drag.
                    return TimeLineGrid.FindName("BaseLine") as Rectangle;
                }

                return null;
            }
        }

        protected override void OnAttached()
        {
            // The viewer is moved by this transform instead of its Margin, so Margin keeps the
            // resting place that the bound checks and the button-up calculation add X to.
            AssociatedObject.RenderTransform = this.transform;

            // InnerPosition at button down in left-to-right terms, shared by the three handlers
            // through the closure; it keeps its last value if the DataContext is not a
            // PositionViewerVM.
            int oldInnerPosition = 50;

            //OnMouseLeftButtonDown
            AssociatedObject.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
            {
                // A drag starts only when CanMovePositionViewer allows it, which PositionViewer
                // refuses while the mouse is over its inner border but not over a selected image.
                if (AssociatedObject != null)
                    if (AssociatedObject.CanMovePositionViewer())
                    {
                        if (this.parent != null)
                        {
                            this.mouseStartXPosition = e.GetPosition(this.parent).X;
                        }

                        if (AssociatedObject.DataContext is PositionViewerVM posVM)
                        {
                            if (posVM.InvertedView == true) // in inverted mode the new calculation is right to front
                            {
                                // Mirrored so that larger values mean further right on screen; for
                                // example an InnerPosition of 30 in an inverted view is kept as
                                // 70.
                                oldInnerPosition = 100 - posVM.InnerPosition;
                            }
                            else
                            {
                                oldInnerPosition = posVM.InnerPosition;
                            }
                        }
                        // Capture keeps move and up events arriving after the pointer leaves the
                        // control, and mouse move does nothing unless capture is held.
                        AssociatedObject.CaptureMouse();
                    }
            };

            //OnMouseLeftButtonUp
            AssociatedObject.MouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {

                // Only a release with no selected image, or with the middle image of Images
                // selected (index Count/2, e.g. 4 of 9), moves the timeline.
                if (AssociatedObject.DataContext is PositionViewerVM posVM && posVM.MovingBlocked == false)
                {
                    if (posVM.SelectedImage == posVM.Images.Count / 2 || posVM.SelectedImage == -1)
                    {
                        if (AssociatedObject.IsMouseCaptureWithin)
                        {
                            if ((AssociatedObject.Parent as Panel)?.DataContext is TimeLineVM tlVM)
                            {
                                var BorderMiddlePosition = (ParentGrid.ActualWidth - RelatedWidthRectangle.ActualWidth) / 2;
                                double imgBorderMargin = AssociatedObject.Margin.Left;
                                double imgBorderX = this.transform.X;
                                if (tlVM.PosViewerVM.InvertedView)
                                {
                                    imgBorderMargin = AssociatedObject.Margin.Right;
                                    imgBorderX = -this.transform.X;
                                }
                                var leftPosition = imgBorderMargin + imgBorderX - BorderMiddlePosition + 25;
                                leftPosition += posVM.InnerPosition >= 50 ? 2 : 0;
                                leftPosition += (AssociatedObject.ActualWidth - 50) * (posVM.InnerPosition / 100.0);
                                
                                var newPos = ((100 / RelatedWidthRectangle.ActualWidth) * leftPosition);
                                
                                //new position or selected middle image or no selected image
                                tlVM.MoveToPosition(newPos);
                            }
                        }
                    }
                }

                // Runs on every release, even when the timeline is not moved, so the viewer snaps
                // back to its Margin-defined place.
                this.transform.X = 0;
                AssociatedObject.ReleaseMouseCapture();
            };

            //OnMouseMove
            AssociatedObject.MouseMove += delegate (object sender, MouseEventArgs e)
            {
                // Total horizontal drag in pixels since button down; it stays 0 without a main
                // window.
                double moveXOrigin = 0;
                if (this.parent != null)
                {
                    moveXOrigin = e.GetPosition(this.parent).X - this.mouseStartXPosition;
                }

                if (AssociatedObject.IsMouseCaptured)
                {
                    if (AssociatedObject.DataContext is PositionViewerVM posVM && posVM.MovingBlocked == false)
                    {
                        int innerPosition;

                        // Pixels per InnerPosition unit: the viewer width minus both bottom corner
                        // radii, split into 100. Example: width 250 with radii 25 and 25 gives 2
                        // px per unit.
                        var differenceDistanceRectangle = (AssociatedObject.ActualWidth - (AssociatedObject.ImageBorder.CornerRadius.BottomLeft + AssociatedObject.ImageBorder.CornerRadius.BottomRight)) / 100.0;
                        int rectMoveAmount = 0;

                        if (posVM.InvertedView == true) // in inverted mode the new calculation is right to front
                        {
                            innerPosition = 100 - posVM.InnerPosition;
                        }
                        else
                        {
                            innerPosition = posVM.InnerPosition;
                        }

                        // The drag first moves InnerPosition toward 50 and only the rest moves the
                        // viewer. Example at 2 px per unit: from 30, a 50 px drag right gives 25
                        // units, 55 is capped at 50, and the 5 extra units return 10 px to
                        // moveXOrigin.
                        if (moveXOrigin > 0) // move right
                        {
                            if (innerPosition < 50) 
                            {
                                rectMoveAmount = (int)(Math.Abs(moveXOrigin) / differenceDistanceRectangle); //move the inner rectangle

                                moveXOrigin = 0;
                                innerPosition = oldInnerPosition + rectMoveAmount;

                                if (innerPosition > 50)
                                {
                                    moveXOrigin +=  (innerPosition - 50) * differenceDistanceRectangle;
                                    innerPosition = 50;
                                }
                            }
                            else if (oldInnerPosition < 50)
                            {
                                // InnerPosition already reached 50 during this drag, so the pixels
                                // that carried it there from its start value are taken off the
                                // viewer's move.
                                moveXOrigin -= (50 - oldInnerPosition) * differenceDistanceRectangle;
                            }
                        }

                        // Mirror of the right-hand case, pulling InnerPosition down toward 50 from
                        // above and passing any excess on as a negative offset.
                        if (moveXOrigin < 0) // move left
                        {
                            if (innerPosition > 50)
                            {
                                rectMoveAmount = (int)(Math.Abs(moveXOrigin) / differenceDistanceRectangle); //move the inner rectangle 

                                moveXOrigin = 0;
                                innerPosition = oldInnerPosition - rectMoveAmount;

                                if (innerPosition < 50)
                                {
                                    moveXOrigin += -(50 - innerPosition) * differenceDistanceRectangle;
                                    innerPosition = 50;
                                }
                            }
                            else if (oldInnerPosition > 50)
                            {
                                moveXOrigin += (oldInnerPosition - 50) * differenceDistanceRectangle;
                            }
                        }

                        // Written back before the viewer moves, mirrored again in an inverted
                        // view.
                        if (posVM.InvertedView == true) // in inverted mode the new calculation is right to front
                        {
                            posVM.InnerPosition = 100 - innerPosition;
                        }
                        else
                        {
                            posVM.InnerPosition = innerPosition;
                        }

                        // The remaining drag becomes the viewer's offset, then is clamped so the
                        // viewer stays within its panel or the base line.
                        this.transform.X = moveXOrigin;
                        //Validate X - Position

                        if (posVM.InvertedView)
                        {
                            // In an inverted view the right margin is the reference: X may not
                            // exceed it, and the far end may not pass the panel's width.
                            if (AssociatedObject.Margin.Right - transform.X < 0)
                            {
                                this.transform.X = AssociatedObject.Margin.Right;
                            }
                            else if (AssociatedObject.Margin.Right + AssociatedObject.Width - transform.X > (AssociatedObject.Parent as Panel)?.ActualWidth)
                            {
                                this.transform.X = -(((Panel)AssociatedObject.Parent).ActualWidth - AssociatedObject.Width - AssociatedObject.Margin.Right);
                            }
                        }
                        else
                        {
                            // eX is the gap on each side of the base line inside TimeLineGrid, 0
                            // if BaseLine is missing; the checks keep the points 25 px inside each
                            // end of the viewer (plus 2 px on the right) between those gaps.
                            var eX = 0.0;
                            if (RelatedWidthRectangle != null)
                                eX = (TimeLineGrid.ActualWidth - RelatedWidthRectangle.Width) / 2;

                            var rightX = AssociatedObject.Margin.Left + AssociatedObject.Width + 2 - 25;//2 for separator line
                            var leftX = AssociatedObject.Margin.Left + 25;
                            var changedLeftX = leftX + this.transform.X;

                            if ((rightX + moveXOrigin) > (ParentGrid.ActualWidth - eX))
                            {
                                this.transform.X = ParentGrid.ActualWidth - rightX - eX;
                            }
                            else if (changedLeftX < eX)
                            {
                                this.transform.X = -leftX + eX;
                            }
                        }

                        //Calculate new images with new InnerPosition
                        moveXOrigin -= this.transform.X;

                        // moveXOrigin now holds the drag that the clamp held back; it becomes
                        // further InnerPosition, so the inner rectangle keeps moving once the
                        // viewer hits an end.
                        if (posVM.InvertedView == true) // in inverted mode the new calculation is right to front
                        {
                            innerPosition = 100 - posVM.InnerPosition;
                        }
                        else
                        {
                            innerPosition = posVM.InnerPosition;
                        }

                        if (moveXOrigin > 0)
                        {
                            rectMoveAmount = (int)(Math.Abs(moveXOrigin) / differenceDistanceRectangle);

                            // A drag that began left of centre has already spent its part up to
                            // 50, so counting starts at 50; the result is capped at 100.
                            if (oldInnerPosition < 50)
                            {
                                innerPosition = 50 + rectMoveAmount;
                            }
                            else
                            {
                                innerPosition = oldInnerPosition + rectMoveAmount;
                            }

                            if (innerPosition > 100)
                            {
                                innerPosition = 100;
                            }

                        }
                        else if (moveXOrigin < 0)
                        {
                            rectMoveAmount = (int)(Math.Abs(moveXOrigin) / differenceDistanceRectangle);

                            // Mirror for a held-back leftward drag: counting starts at 50 when the
                            // drag began right of centre, and the result does not fall below 0.
                            if (oldInnerPosition > 50)
                            {
                                innerPosition = 50 - rectMoveAmount;
                            }
                            else
                            {
                                innerPosition = oldInnerPosition - rectMoveAmount;
                            }

                            if (innerPosition < 0)
                            {
                                innerPosition = 0;
                            }
                        }

                        // Stored in the view model's own orientation, mirrored back in an inverted
                        // view.
                        if (posVM.InvertedView == true) // in inverted mode the new calculation is right to front
                        {
                            posVM.InnerPosition = 100 - innerPosition;
                        }
                        else
                        {
                            posVM.InnerPosition = innerPosition;
                        }
                    }
                }
            };
        }
    }
}
