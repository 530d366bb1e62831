namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// One entry of a remote folder as MDPCommunication.FileSystemObject lists it.
    /// </summary>
    internal struct ST_DirInfo
    {
        public string Name;
        public bool isDirectory;
    }
}
