using System.Windows.Media;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// A row of the remote file dialog's file list: name, type column and icon.
    /// </summary>
    internal class FileData
    {
        public string Name { get; set; }
        public string FileType { get; set; }
        public ImageSource Source { get; set; }
    }
}
