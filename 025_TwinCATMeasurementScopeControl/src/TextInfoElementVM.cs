using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// One line of an export job's information: a description and its text, highlighted for
    /// lines that need attention (an error).
    /// </summary>
    public class TextInfoElementVM : ModelBase
    {
        private string _text;

        public TextInfoElementVM(string description, string text, bool highlighted = false)
        {
            Description = description;
            _text = text;
            Highlighted = highlighted;
        }

        public string Description { get; }

        public bool Highlighted { get; }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }
    }
}
