/*
 * Lets derived models tell subscribers, such as data bindings, that a property changed, by raising
 * PropertyChanged with the name the caller passes in.
 */
namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    using System.ComponentModel;

    public class ModelBase : INotifyPropertyChanged
    {
        public ModelBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string v)
        {
            // With no handler subscribed, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }
    }
}
