/*
 * Labels what a string's content is: XML or JSON variants, or file and directory paths that exist
 * or not.
 */
using System;

namespace TwinCAT.Measurement.Scope.API
{
    [Serializable]
    public enum StringType
    {
        None,
        XML,
        JSON,
        ExistingFilePath,
        NotExistingFilePath,
        TargetBrowserXML,
        EventViewXML,
        ExistingDirectoryPath,
        NotExistingDirectoryPath,
        MemberBaseXML,
    }
    
}
