/*
 * Converts a .svd scope file into a .svdx file. The output starts with a copy of the input's first
 * a0 bytes, where a0 is the Int64 stored at the start of the input. After them comes the project
 * converted from the same .svd through the XML scope reader and the project converter. Failures
 * are logged and reported as false, and the converted project is disposed either way.
 */
using System;
using System.IO;
using Logging;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;

// ReSharper disable once CheckNamespace
namespace TwinCAT.Measurement.Scope.API
{
    public static class ScopeConverterSVDToSVDX
    {
        public static bool ConvertSvdToSvdx(string svdFile, string svdxFile)
        {
            // The extension test is exact and case-sensitive, so a name ending in .SVD is rejected
            // without logging.
            if (!Path.GetExtension(svdFile).Equals(".svd"))
            {
                return false;
            }
            
            ScopeProject svdxProject = null;
            try
            {
                FileInfo fileInfo = new FileInfo(svdFile);
                using (Stream fstream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader svdReader = new BinaryReader(fstream))
                {
                    var file = new FileInfo(svdxFile);
                    // Creating and disposing the file first empties any existing output, since
                    // OpenWrite alone would leave old trailing bytes.
                    file.Create().Dispose();
                    using (FileStream fileStream = file.OpenWrite())
                    using (BinaryWriter svdxWriter = new BinaryWriter(fileStream))
                    {
                        long a0 = svdReader.ReadInt64();
                        // Seeking back means the copied range includes the eight length bytes
                        // themselves.
                        svdReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        long a = 32768;
                        long temp = 0;
                        // Copies in 32768-byte chunks: for a0 = 70000 that is two chunks up to
                        // 65536, then 4464 bytes below. A negative a0 skips the loop and makes
                        // ReadBytes throw, which ends in the catch.
                        for (; temp + a <= a0; temp += a)
                        {
                            svdxWriter.Write(svdReader.ReadBytes(Convert.ToInt32(a)));
                        }

                        a = a0 - temp;
                        svdxWriter.Write(svdReader.ReadBytes(Convert.ToInt32(a)));

                        svdxProject = ScopeConverterTcScopeToTcScopeX.ProjectConverter(
                             new Scope2.Communications.ScopeViewSerializable(Scope2.Communications.ScopeXmlSerializer.ReadScope(svdFile)));

                        svdxProject.SaveToStream(fileStream);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                LoggingManager.LogLine(new ScopeLog(Resource.ScopeConverterSVDToSVDX_ConvertSvdToSvdx_Convert_SVD_to_SVDX__ + " -> "+ e.ToString(), Severity.Error));
                return false;
            }
            finally
            {
                svdxProject?.Dispose();
            }
        }
    }
}
