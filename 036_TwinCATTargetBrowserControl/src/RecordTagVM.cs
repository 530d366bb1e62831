namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// A tag of a record as the record list shows it.
    /// </summary>
    internal class RecordTagVM
    {
        public RecordTagVM(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
