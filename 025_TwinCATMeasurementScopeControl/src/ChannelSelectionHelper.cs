/*
 * Classifies a path string by what exists on disk. An existing file is typed by its extension, and
 * an existing directory counts only if it directly holds at least one .tas file. Anything else,
 * including empty input or a path whose inspection throws, yields PathType.None.
 */
using System;
using System.Linq;

namespace TwinCAT.Measurement.Scope.Control
{
    public static class ChannelSelectionHelper
    {
        public static PathType GetPathType(string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(value);
                    if (fileInfo.Exists)
                    {
                        // The match is case-sensitive and includes the dot, so "a.CSV" matches no
                        // case and falls through to the directory check.
                        switch (fileInfo.Extension)
                        {
                            case ".svdx":
                                return PathType.SVDX;
                            case ".tas":
                                return PathType.AlyFile;
                            case ".csv":
                                return PathType.CSV;
                        }
                    }

                    System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(value);
                    if (directoryInfo.Exists)
                    {
                        // EnumerateFiles looks only at the top level, so .tas files in subfolders
                        // do not count.
                        if (directoryInfo.EnumerateFiles().Any(x => x.Extension == ".tas"))
                        {
                            return PathType.AlyFileDirectory;
                        }
                    }
                }
            }
            catch (Exception) { }

            return PathType.None;
        }
    }
}
