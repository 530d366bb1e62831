using System;
using System.IO;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Helper for file related processes
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// try to create a free file name with the given pattern <see cref="string.Format(string, Object, Object, Object)"/>
        /// </summary>
        /// <remarks>the check for an existing file is not threadsafe</remarks>
        /// <param name="DirectoryPath">path to the directory where the free name should get created</param>
        /// <param name="Name">name pattern</param>
        /// <param name="Extension">extension incl. . </param>
        /// <param name="Trys">Amount tries there should be made</param>
        /// <returns>free name inside the directory with in <paramref name="Trys"/></returns>
        /// <exception cref="InvalidOperationException">no free file name could be found</exception>
        public static string GetFreeFilePath(string DirectoryPath, string Name, string Extension, int Trys = 100)
        {
            //this check is not threadsafe; it should be generally threadsafe because adding signals could not be made concurrently
            string FilePath = System.IO.Path.Combine(DirectoryPath, Name + Extension);
            // Candidates are Name, then Name_1 up to Name_Trys; the first one not existing on disk
            // wins.
            int Try = 0;
            while (File.Exists(FilePath) && Try < Trys)
            {
                //could not make +1 inside parameter usage
                FilePath = System.IO.Path.Combine(DirectoryPath, string.Format("{0}_{1}{2}", Name, ++Try, Extension));
            }

            // After all tries the last candidate is checked again; if it still exists no free name
            // was found.
            if (File.Exists(FilePath))
            {
                throw new InvalidOperationException(string.Format(Resource.FileHelper_CouldNotFindFreeFilePath, Trys)); //file path get removed
            }

            return FilePath;
        }
    }
}
