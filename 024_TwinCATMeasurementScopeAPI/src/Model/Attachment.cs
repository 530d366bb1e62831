namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// This class is used to keep information
    /// about a files that should be attached later.
    /// </summary>
    public class Attachment
    {
        /// <summary>
        /// Only the constructor assigns these fields, so an instance keeps the path and flag it was
        /// created with.
        /// </summary>
        private string _filePath=string.Empty;
        private bool _isTemporary;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="file"><see cref="FilePath"/></param>
        /// <param name="temporary"><see cref="IsTemporary"/></param>
        public Attachment(string file, bool temporary)
        {
            // The path is stored as given, so a null argument replaces the empty default with
            // null.
            _filePath = file;
            _isTemporary = temporary;
        }

        /// <summary>
        /// The full path qualified file name (path+filename)
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// If this attribute is false, then the file is not
        /// supported temporary.
        /// </summary>
        public bool IsTemporary
        {
            get { return _isTemporary; }
        }


    }
}
