/*
 * Resolves file and directory paths taken from configuration into absolute paths, and turns
 * arbitrary text into a usable file name. Both public resolvers first run the input through
 * ReplaceSpecialFolderNames, which expands a leading %name% token using the settings' additional
 * symbols, an environment variable or a special folder. A relative path is then tried against the
 * current directory and after that against the folder of the first command-line argument. File
 * results go through CheckFilePath, which returns the path, creates the file, returns the missing
 * path, throws a StatusException or returns null, depending on FilePathSettings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Helper functions for resolving file paths.
    /// </summary>
    public static class FilePathUtils
    {

        #region Public Methods

        /// <summary>
        /// Returns a valid file name.
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            // Null or empty input becomes "_", so callers still get a non-empty name.
            if (String.IsNullOrEmpty(name))
            {
                return "_";
            }

            // check for invalid characters.
            const string injalidChars = "\\/:*?\"<>|";

            // Fast path: the input is returned unchanged when it contains none of the nine
            // characters listed above.
            if (name.IndexOfAny(injalidChars.ToCharArray()) < 0)
            {
                return name;
            }

            StringBuilder buffer = new StringBuilder();

            // Each invalid character is swapped one-for-one with '+', so the length is kept; for
            // example "a:b?c" becomes "a+b+c".
            for (int ii = 0; ii < name.Length; ii++)
            {
                if (injalidChars.IndexOf(name[ii]) != -1)
                {
                    buffer.Append("+");
                }
                else
                {
                    buffer.Append(name[ii]);
                }
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Resolves a file path specified in an application configuration file.
        /// </summary>
        public static string GetAbsoluteFilePath(string filePath)
        {
            return GetAbsoluteFilePath(filePath, null);
        }

        /// <summary>
        /// Resolves a file path specified in an application configuration file.
        /// </summary>
        public static string GetAbsoluteFilePath(string filePath, FilePathSettings settings)
        {
            // A null argument means default settings, with every flag false, so a missing file
            // throws.
            if (settings == null)
            {
                settings = new FilePathSettings();
            }

            // replace special characters.
            filePath = ReplaceSpecialFolderNames(filePath, settings);

            // check if nothing to do.
            if (String.IsNullOrEmpty(filePath))
            {
                // An input that is empty after expansion yields null without throwing, whatever
                // SuppressExceptions says.
                return null;
            }

            // FileInfo resolves a relative path against the process's current directory, so
            // file.Exists below already probes that directory.
            FileInfo file = new FileInfo(filePath);

            // check for absolute path.
            bool isAbsolute = Path.IsPathRooted(filePath);

            // absolute path means no checking to do.
            if (isAbsolute)
            {
                // Path.IsPathRooted also counts "\dir\file" and "C:file" as rooted, so these skip
                // the directory search.
                return CheckFilePath(file, settings);
            }

            // relative paths are relative to the current directory.
            if (!isAbsolute)
            {
                // check for file in current directory.
                if (!settings.DoNotCheckCurrentDirectory)
                {
                    if (!file.Exists)
                    {
                        // The path is joined with a hard-coded backslash rather than Path.Combine.
                        file = new FileInfo(Environment.CurrentDirectory + "\\" + filePath);
                    }

                    // With default settings a missing file throws here. The application-directory
                    // fallback is reached only when CheckFilePath returns null (exceptions
                    // suppressed, no create or return-missing flag) or when
                    // DoNotCheckCurrentDirectory is set.
                    filePath = CheckFilePath(file, settings);

                    if (filePath != null)
                    {
                        return filePath;
                    }
                }

                // check for file in application directory.
                if (!file.Exists)
                {
                    // Element 0 of the command-line arguments is used as the executable path. If
                    // that file does not exist, the earlier candidate is passed to CheckFilePath
                    // unchanged.
                    string executableFilePath = Environment.GetCommandLineArgs()[0];

                    FileInfo executableFile = new FileInfo(executableFilePath);

                    if (executableFile.Exists)
                    {
                        file = new FileInfo(executableFile.DirectoryName + "\\" + filePath);
                    }

                    return CheckFilePath(file, settings);
                }
            }

            // Reached only when DoNotCheckCurrentDirectory is set and the relative path already
            // exists under the current directory. The result is then null.
            return null;
        }

        /// <summary>
        /// Returns the directory path. Creates it if in does not exist and CreateAlways is true.
        /// Always throws an exception if the directory does not exist and ReturnValidButMissing is FALSE.
        /// </summary>
        public static string GetAbsoluteDirectoryPath(string dirPath)
        {
            return GetAbsoluteDirectoryPath(dirPath, null);
        }

        /// <summary>
        /// Returns the directory path. Creates it if in does not exist and CreateAlways is true.
        /// Always throws an exception if the directory does not exist and ReturnValidButMissing is FALSE.
        /// </summary>
        public static string GetAbsoluteDirectoryPath(string dirPath, FilePathSettings settings)
        {
            if (settings == null)
            {
                settings = new FilePathSettings();
            }

            // The unexpanded text is kept for the error message thrown at the end.
            string originalDirPath = dirPath;

            // replace special characters.
            dirPath = ReplaceSpecialFolderNames(dirPath, settings);

            // check if nothing to do.
            if (String.IsNullOrEmpty(dirPath))
            {
                return null;
            }

            DirectoryInfo dir = new DirectoryInfo(dirPath);

            // check for absolute path.
            bool isAbsolute = dirPath.StartsWith(@"\\", StringComparison.Ordinal) || dirPath.IndexOf(':') == 1;

            if (isAbsolute)
            {
                if (dir.Exists)
                {
                    // An existing absolute directory is returned as given, not normalised through
                    // FullName.
                    return dirPath;
                }

                if (settings.CreateAlways)
                {
                    if (!dir.Exists)
                    {
                        // If neither CreateAlways nor ReturnValidButMissing is set, a missing
                        // absolute directory falls through to the exception at the end.
                        dir = Directory.CreateDirectory(dirPath);
                        return dir.FullName;
                    }
                }
                else if (settings.ReturnValidButMissing)
                {
                    return dir.FullName;
                }
            }

            // relative directory paths are relative to the current directory.
            if (!isAbsolute)
            {
                // check for directory in current directory.
                if (!settings.DoNotCheckCurrentDirectory)
                {
                    // Unlike the file resolver, this step does not return early.
                    // DoNotCheckCurrentDirectory only skips re-rooting onto
                    // Environment.CurrentDirectory.
                    if (!dir.Exists)
                    {
                        dir = new DirectoryInfo(Environment.CurrentDirectory + "\\" + dirPath);
                    }
                }

                // check for file in application directory.
                if (!dir.Exists)
                {
                    string executableFilePath = Environment.GetCommandLineArgs()[0];

                    FileInfo executableFile = new FileInfo(executableFilePath);

                    if (executableFile.Exists)
                    {
                        dir = new DirectoryInfo(executableFile.DirectoryName + "\\" + dirPath);
                    }
                }

                if (dir.Exists)
                {
                    return dir.FullName;
                }

                if (settings.CreateAlways)
                {
                    if (!dir.Exists)
                    {
                        // CreateDirectory resolves the relative dirPath against the current
                        // directory. The created folder can therefore differ from the
                        // application-directory candidate held in dir.
                        dir = Directory.CreateDirectory(dirPath);
                        return dir.FullName;
                    }
                }
                else if (settings.ReturnValidButMissing)
                {
                    // Returns the full path of the last candidate probed, even though it does not
                    // exist.
                    return dir.FullName;
                }
            }

            if (!settings.SuppressExceptions)
            {
                // Every path that did not return earlier ends here, unless exceptions are
                // suppressed.
                throw new StatusException(StatusCodes.BadConfigurationError, "Directory does not exist: {0}\r\nCurrent directory is: {1}", originalDirPath, Environment.CurrentDirectory);
            }
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replaces a folder name with an absolute path.
        /// </summary>
        private static string ReplaceSpecialFolderNames(string input, FilePathSettings settings)
        {
            if (String.IsNullOrEmpty(input))
            {
                // Empty input maps to null, which the callers treat as "nothing to do".
                return null;
            }

            if (input.Length > 1)
            {
                // UNC and drive-letter paths are returned untouched before any '%' handling.
                if ((input[0] == '\\' && input[1] == '\\') || input[1] == ':')
                {
                    return input;
                }
            }

            if (input[0] != '%')
            {
                return input;
            }

            string folder = null;
            string remainder = null;

            // The closing '%' is searched from index 1. For example,
            // "%LocalApplicationData%\Logs\a.txt" gives folder "LocalApplicationData" and
            // remainder "\Logs\a.txt". Without a closing '%', the whole tail is the folder and the
            // remainder is empty.
            int index = input.IndexOf('%', 1);
            if (index == -1)
            {
                folder = input.Substring(1);
                remainder = String.Empty;
            }
            else
            {
                folder = input.Substring(1, index - 1);
                remainder = input.Substring(index + 1);
            }

            StringBuilder output = new StringBuilder();
            bool additionalSymbolFound = false;

            // The AdditionalSymbols getter creates the dictionary lazily, so this check always
            // passes.
            if (settings.AdditionalSymbols != null)
            {
                foreach (KeyValuePair<string, string> additional in settings.AdditionalSymbols)
                {
                    // Keys match case-insensitively, and the first match ends the loop.
                    if (String.Compare(folder, additional.Key, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // A null value stops the search, and the original folder name is then
                        // looked up as an environment variable or special folder.
                        if (additional.Value == null)
                        {
                            break;
                        }

                        // A value without a leading '%' is inserted literally. Otherwise it
                        // replaces the name used for the lookup below.
                        if (additional.Value[0] != '%')
                        {
                            output.Append(additional.Value);
                            additionalSymbolFound = true;
                            break;
                        }

                        folder = additional.Value;
                        break;
                    }
                }
            }

            if (!additionalSymbolFound)
            {
                string environmentFolder = null;

                try
                {
                    // An environment variable takes priority. If it is unset or empty, the name is
                    // parsed case-insensitively as an Environment.SpecialFolder.
                    environmentFolder = Environment.GetEnvironmentVariable(folder);

                    if (String.IsNullOrEmpty(environmentFolder))
                    {
                        Environment.SpecialFolder specialFolder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), folder, true);
                        environmentFolder = Environment.GetFolderPath(specialFolder);
                    }
                }
                catch (Exception)
                {
                }

                // An unknown name makes Enum.Parse throw, which is swallowed, and appending null
                // adds nothing. So "%Unknown%\a.txt" yields just "\a.txt".
                output.Append(environmentFolder);
            }

            if (output.Length > 0)
            {
                // A separator is added only after non-empty expanded text that lacks one; for
                // example, "C:\Users\x" plus "Logs" becomes "C:\Users\x\Logs".
                if (output[output.Length - 1] != Path.DirectorySeparatorChar && output[output.Length - 1] != Path.AltDirectorySeparatorChar)
                {
                    output.Append(Path.DirectorySeparatorChar);
                }
            }

            output.Append(remainder);

            return output.ToString();
        }

        /// <summary>
        /// Creates a file.
        /// </summary>
        private static bool CreateFile(FileInfo file, bool suppressExceptions)
        {
            try
            {
                // Missing parent folders are created first so that opening the file can succeed.
                if (!file.Directory.Exists)
                {
                    Directory.CreateDirectory(file.DirectoryName);
                }

                // CreateNew fails if the file already exists. The stream only creates an empty
                // file and is closed at once by the using block.
                using (Stream ostrm = file.Open(FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Every failure is traced before it is rethrown or turned into false.
                TraceBase<TraceStackModuleInfo>.System(e, "Could not create file: {0}", file.FullName);

                if (!suppressExceptions)
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks in order: an existing file returns its full path, then CreateAlways takes
        /// precedence over ReturnValidButMissing, then the method either throws or returns null
        /// depending on SuppressExceptions.
        /// </summary>
        private static string CheckFilePath(FileInfo file, FilePathSettings settings)
        {
            if (file.Exists)
            {
                return file.FullName;
            }
            if (!settings.CreateAlways)
            {
                if (settings.ReturnValidButMissing)
                {
                    return file.FullName;
                }
                if (!settings.SuppressExceptions)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, "File does not exist: {0}\r\nCurrent directory is: {1}", file.FullName, Environment.CurrentDirectory);
                }

                return null;
            }

            // CreateFile rethrows unless exceptions are suppressed, so null here only signals a
            // suppressed creation failure.
            if (!CreateFile(file, settings.SuppressExceptions))
            {
                return null;
            }

            return file.FullName;
        }
        #endregion
    }
}
