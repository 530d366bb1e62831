namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>The function key of a manual run button: its virtual-key code and label.</summary>
    public class HotKey
    {
        public int KeyCode { get; set; }
        public string Text { get; set; }
    }
}
