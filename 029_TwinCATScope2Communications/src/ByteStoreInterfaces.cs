/*
 * Builds the path of a stored data file: the UTC file-time stamp formatted as year-month-day, 'T',
 * hour-minute-second-millisecond, then '#', the record name and ".bd".
 */
using System.IO;

namespace TwinCAT.Scope2.Communications
{
    public class ByteStoreDeclares
    {
        public static readonly string DataFileExtension = ".bd";
    }
    public class ImageDeclares
    {
        public static string CreateNextFileName(long timestamp, string directoryPath, string recordName) =>
                System.IO.Path.Combine(directoryPath, string.Format("{0:yyyy-MM-dd'T'HH-mm-ss-fff}#{1}{2}", System.DateTime.FromFileTimeUtc(timestamp), recordName, ByteStoreDeclares.DataFileExtension));
    }
}
