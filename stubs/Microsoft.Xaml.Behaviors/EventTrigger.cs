// Stand-in for the XAML behaviors library (Microsoft.Xaml.Behaviors.Wpf, not served here): the drive
// manager's views create an EventTrigger only to tie themselves to the library that their XAML names.
namespace Microsoft.Xaml.Behaviors
{
    /// <summary>A trigger that fires on the event named by <see cref="EventName"/>.</summary>
    public class EventTrigger
    {
        public EventTrigger() { }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; set; }
    }
}
