// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the drag-and-drop data and arguments that the track editor's row view models of 025 take
// (a dragged track, data element or target browser text). A data object keeps its data by format name.
using System.Collections.Generic;

namespace System.Windows
{
    public interface IDataObject
    {
        object GetData(string format);
        object GetData(Type format);
        bool GetDataPresent(string format);
        bool GetDataPresent(Type format);
        void SetData(string format, object data);
        void SetData(Type format, object data);
    }

    public sealed class DataObject : IDataObject
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public object GetData(string format) => _data.TryGetValue(format, out object data) ? data : null;
        public object GetData(Type format) => GetData(format.FullName);
        public bool GetDataPresent(string format) => _data.ContainsKey(format);
        public bool GetDataPresent(Type format) => GetDataPresent(format.FullName);
        public void SetData(string format, object data) => _data[format] = data;
        public void SetData(Type format, object data) => SetData(format.FullName, data);
    }

    [Flags]
    public enum DragDropEffects { None = 0, Copy = 1, Move = 2, Link = 4, Scroll = int.MinValue, All = Copy | Move | Scroll }

    [Flags]
    public enum DragDropKeyStates { None = 0, LeftMouseButton = 1, RightMouseButton = 2, ShiftKey = 4, ControlKey = 8, MiddleMouseButton = 16, AltKey = 32 }

    public sealed class DragEventArgs : EventArgs
    {
        public DragEventArgs(IDataObject data, DragDropKeyStates keyStates, DragDropEffects allowedEffects)
        {
            Data = data;
            KeyStates = keyStates;
            AllowedEffects = allowedEffects;
        }

        public IDataObject Data { get; }
        public DragDropKeyStates KeyStates { get; }
        public DragDropEffects AllowedEffects { get; }
        public DragDropEffects Effects { get; set; }
        public bool Handled { get; set; }
    }
}
