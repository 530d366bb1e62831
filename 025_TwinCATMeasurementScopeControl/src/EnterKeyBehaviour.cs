/*
 * Attached to a TextBox, this behaviour turns the Return key into a move of focus to the next
 * element, much like Tab. A binding that updates on lost focus therefore takes the typed text when
 * Enter is pressed.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TwinCAT.Measurement.Scope.Control
{
    public class EnterKeyBehaviour : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            }
        }

        protected override void OnDetaching()
        {
            // The handler is removed before base.OnDetaching, while AssociatedObject is still set.
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            }
            base.OnDetaching();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if ((AssociatedObject != null) && e.Key == Key.Return)
            {
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
