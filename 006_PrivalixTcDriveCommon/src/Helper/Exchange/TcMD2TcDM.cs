using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Helper.Exchange
{
    /// <summary>
    /// Root of an exchange file from the sizing tool to the drive manager: a project name and its
    /// DC links with their supply modules, drives and axes. Read and written by XmlSerializer.
    /// </summary>
    [Serializable]
    public class TcMD2TcDM
    {
        public TcMD2TcDM()
        {
            DcLinks = new List<DcLink>();
        }

        public string Name { get; set; }

        public List<DcLink> DcLinks { get; set; }
    }
}
