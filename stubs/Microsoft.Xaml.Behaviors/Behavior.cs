// Stand-in for the WPF behaviours library (Microsoft.Xaml.Behaviors.Wpf, not served here): the base of a
// behaviour that is attached to one element of type T.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element the behaviour is attached to.</summary>
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
