namespace TwinCAT.Measurement.Scope.API;

using System;
/// <summary>
/// This '<seealso cref="Exception"/>' is thrown, when a file exists but it could not be read, because the file is corrupt.
/// </summary>
public class InvalidFileException : Exception
{
    /// <inheritdoc />
    public InvalidFileException(string filePath)
        :base($@"'{filePath}' could not be opened, because the file is corrupt. An error might be occured while the file was created.")
        => this.FilePath = filePath;
        /// <summary>
        /// Points to the file, that is corrupt.
        /// </summary>
    public string FilePath { get; }
}
