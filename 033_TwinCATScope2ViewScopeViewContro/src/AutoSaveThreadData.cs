namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using TwinCAT.Scope2.Communications;

    // Autosave thread code
    struct AutoSaveThreadData
    {
        public TwinCAT.Scope2.ScopeClient.TcAdsScopeClient client;
        public DataConfigFileHeader fileheader;
        public string autoSavePath;
        public string fileNameMask;
    }
}
