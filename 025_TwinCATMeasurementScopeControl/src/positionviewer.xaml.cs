using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for PositionViewer.xaml
    /// </summary>
    public partial class PositionViewer : UserControl
    {
        internal const int PICTURE_AMOUNT = 9; //field for amount of pictures displayed at same time

        private bool insideSelectedImage;

        public PositionViewer()
        {
            InitializeComponent();

            this.DataContextChanged += PositionViewer_DataContextChanged;
        }

        /// <summary>
        /// Only a new view model gets subscribed; the handler is never removed from the old one, so
        /// a view model that was swapped out keeps raising slides into this control.
        /// </summary>
        private void PositionViewer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) //DataContext changed
        {
            if (e.NewValue != null)
                if (e.NewValue is PositionViewerVM newVM)
                    newVM.SlideImages += PositionViewerVM_SlideImages;
        }

        private void PositionViewerVM_SlideImages(object sender, SlideEventArgs e) //ask if to slide images (event from viewmodel)
        {
            if (this.DataContext is PositionViewerVM posVM) // only when viewmodel is working
            {
                if (posVM.InvertedView)
                {
                    // In the inverted view the strip runs the other way, so a slide the view model
                    // asks for to the left is played to the right, and a slide to the right is
                    // played to the left.
                    switch (e.direction) // go in the other direction when view mode is inverted
                    {
                        case API.Direction.Reverse: SlideToRight(e.speed, e.amount);break;
                        case API.Direction.Forward: SlideToLeft(e.speed, e.amount);break;
                    }
                }
                else
                    switch (e.direction)
                    {
                        case API.Direction.Reverse: SlideToLeft(e.speed, e.amount); break;
                        case API.Direction.Forward: SlideToRight(e.speed, e.amount); break;
                    }
            }
        }

        /// <summary>
        /// Call animation with changing the margin to make a sliding movement to the right side
        /// </summary>
        /// <param name="animationSpeed">speed for the animation</param>
        /// <param name="amount">amount of images to slide</param>
        private void SlideToRight(Speed animationSpeed, int amount)
        {
            if (this.DataContext is PositionViewerVM posVM)
            {
                // One picture slot is ActualWidth / VisiblePictures wide, and each step moves two
                // of them. For example, 900 px over 9 pictures with amount 1 gives a right margin
                // of -200.
                Thickness newMargin = new Thickness(0, 0, -(ImageBorder.ActualWidth / posVM.VisiblePictures * 2 * amount), 0);

                Storyboard storyBoard = _createStoryboard(animationSpeed, newMargin);

                // When the slide finishes, the margin returns to zero and the view model trims its
                // lists, so the strip always sits at its rest position between slides.
                storyBoard.Completed += Storyboard_Completed;
                storyBoard.Begin();
            }
        }

        /// <summary>
        /// Call animation with changing the margin to make a sliding movement to the Left side
        /// </summary>
        /// <param name="animationSpeed">speed for the animation</param>
        /// <param name="amount">amount of images to slide</param>
        private void SlideToLeft(Speed animationSpeed, int amount)
        {
            if (this.DataContext is PositionViewerVM posVM)
            {
                Storyboard storyBoard = _createStoryboard(animationSpeed, new Thickness(-(ImageBorder.ActualWidth / posVM.VisiblePictures * 2 * amount), 0, 0, 0));

                storyBoard.Completed += Storyboard_Completed;
                storyBoard.Begin();
            }
        }

        /// <summary>
        /// This snaps the margin back to zero with a zero-length key frame. The slide has just
        /// ended, so the next slide can start again from the rest position.
        /// </summary>
        private void JumpToDefault()
        {
            Storyboard storyBoard = _createStoryboard(Speed.Fast, new Thickness(0, 0, 0, 0));
            storyBoard.Begin();
        }

        private void Storyboard_Completed(object sender, EventArgs e) // after finishing the animation
        {
            JumpToDefault();

            // Each slide makes a fresh storyboard, and unhooking the handler here lets the
            // finished one be dropped.
            var temp = sender as Storyboard;
            if (temp != null)
                temp.Completed -= Storyboard_Completed;

            // CleanUpLists runs after the reset to zero, so the new image order and the rest
            // position change together.
            if (this.DataContext is PositionViewerVM posVM)
                posVM.CleanUpLists();
        }

        /// <summary>
        /// Create the storyboard animation with given parameters
        /// </summary>
        /// <param name="animationSpeed">speed for the animation</param>
        /// <param name="newPosition">new position for the margin</param>
        /// <returns>created storyboard</returns>
        private Storyboard _createStoryboard(Speed animationSpeed, Thickness newPosition)
        {
            // The first key frame always starts at Thickness(0), whatever margin is there now. A
            // slide that starts while another one is still running jumps back to zero.
            var animation = new ThicknessAnimationUsingKeyFrames
            {
                BeginTime = TimeSpan.Zero
            };

            Storyboard.SetTarget(animation, ItemsControlC);
            Storyboard.SetTargetProperty(animation,
                new PropertyPath(FrameworkElement.MarginProperty));

            var story = new Storyboard();
            animation.KeyFrames.Add(
                new SplineThicknessKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.Zero),
                    Value = new Thickness(0)
                });
            // At Normal speed the slide takes 300 ms. At any other speed it takes 0 ms, so the
            // margin jumps straight to its end value.
            animation.KeyFrames.Add(
                new SplineThicknessKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(animationSpeed == Speed.Normal ? 300 : 0)),
                    Value = newPosition
                });

            story.Children.Add(animation);
            return story;
        }

        private void Img_MouseEnter(object sender, MouseEventArgs e)
        {
            // A drag may start inside the strip only over the selected image. Entering an image
            // records whether it is the selected one.
            this.insideSelectedImage = ((sender as System.Windows.Controls.Image)?.DataContext as ImageModel)?.IsSelected ?? false;
        }

        private void Img_MouseLeave(object sender, MouseEventArgs e)
        {
            this.insideSelectedImage = false;
        }

        /// <summary>
        /// This is false only while the mouse is over the inner strip but not over the selected
        /// image. Everywhere else, including the outer border and the indicator, a drag may start.
        /// </summary>
        public bool CanMovePositionViewer()
        {
            if (this.InternBorder.IsMouseOver && !this.insideSelectedImage)
                return false;

            return true;
        }
    }
}
