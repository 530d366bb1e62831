/*
 * Converts a .svdx scope file into a .svd file. First the input's first a0 bytes are copied to the
 * output, a0 being the Int64 at the start of the input. The .svdx is then loaded as a
 * ScopeProject, turned into a serializable scope and written as XML after the copied bytes. Any
 * exception is logged and gives false, and the loaded project is disposed in every case.
 */
using System;
using System.IO;
using Logging;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;

// ReSharper disable once CheckNamespace
namespace TwinCAT.Measurement.Scope.API
{
    public static class ScopeConverterSvdxToSvd
    {
        public static bool ConvertSvdxToSvd(string svdxFile, string svdFile)
        {

            // Case-sensitive, so a name ending in .SVDX is rejected without logging.
            if (!Path.GetExtension(svdxFile).Equals(".svdx"))
            {
                return false;
            }

            ScopeProject svdxProject = null;
            try
            {
                FileInfo fileInfo = new FileInfo(svdxFile);
                using (Stream fstream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader svdxReader = new BinaryReader(fstream))
                {
                    var file = new FileInfo(svdFile);
                    // Truncates any existing output before it is reopened for writing.
                    file.Create().Dispose();
                    using (FileStream fileStream = file.OpenWrite())
                    using (BinaryWriter svdWriter = new BinaryWriter(fileStream))
                    {
                        long a0 = svdxReader.ReadInt64();
                        svdxReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        long a = 32768;
                        long temp = 0;
                        // For a0 = 32768 the loop copies one full chunk, and the final read then
                        // takes zero bytes.
                        for (; temp + a <= a0; temp += a)
                        {
                            svdWriter.Write(svdxReader.ReadBytes(Convert.ToInt32(a)));
                        }

                        a = a0 - temp;
                        svdWriter.Write(svdxReader.ReadBytes(Convert.ToInt32(a)));

                        svdxProject = new ScopeProject();
                        // The project is read again by path while this method's reader still holds
                        // the file open with FileShare.ReadWrite.
                        svdxProject.SetFromFile(svdxFile);

                        Scope2.Communications.ScopeXmlSerializer.WriteScope(ScopeConverterSVProjectToTcScope.CreateSerializableScope(svdxProject), fileStream);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                LoggingManager.LogLine(new ScopeLog(Resource.ScopeConverterSvdxToSvd_ConvertSvdxToSvd_Convert_SVD_to_SVDX__ + " -> " + e.ToString(), Severity.Error));
                return false;
            }
            finally
            {
                svdxProject?.Dispose();
            }
        }
    }
}
