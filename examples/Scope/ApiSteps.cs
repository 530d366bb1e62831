using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The scope project (024) checks the licence in StartRecord (a .NET integration, outside the
    /// full scope products) and in Export (per format), and the licence stand-in refuses. These
    /// are the steps that those methods take once past their check, for the verbs and tests that
    /// begin behind it: the project's own members, reached by reflection where they are not public.
    /// </summary>
    public static class ApiSteps
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        internal static object Call(Type type, object target, string name, params object[] args)
        {
            try
            {
                return type.GetMethod(name, Any, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Runs the licence-checked call, its errors passed on; the refusal's message, or null when it ran.</summary>
        public static string Refusal(ScopeProject project, Action call)
        {
            bool handle = project.HandleExceptions;
            project.HandleExceptions = false;
            try
            {
                call();
                return null;
            }
            catch (InvalidProductLevelException e)
            {
                return e.Message;
            }
            finally
            {
                project.HandleExceptions = handle;
            }
        }

        /// <summary>
        /// Runs the steps under the project's command lock, as Detach runs its detach and attach
        /// steps: the display that a chart connected by the attach starts in the background waits
        /// for the lock, so it does not run into the attach's own display of the chart.
        /// </summary>
        public static void UnderCommandLock(ScopeProject project, Action steps)
        {
            object sync = typeof(ScopeProjectBase).GetField("extCmdSync", Any).GetValue(project);
            Call(sync.GetType(), sync, "Enter", System.Threading.Timeout.Infinite);
            try
            {
                steps();
            }
            finally
            {
                Call(sync.GetType(), sync, "Exit");
            }
        }

        /// <summary>
        /// StartRecord past its check: doubled acquisitions removed, the configuration checked,
        /// then the start as a restart runs it (StartRecord(restart: true) skips the start checks).
        /// </summary>
        public static void StartRecord(ScopeProject project)
        {
            if (!(bool)Call(typeof(ScopeProject), project, "RemoveDoubledAcquisitions"))
                return;
            Call(typeof(ScopeProject), project, "CheckConfiguration");
            Call(typeof(ScopeProject), project, "StartRecord", true);
        }

        /// <summary>StartRecord, shown refused at its check (printed) and run behind it; the refusal.</summary>
        public static string StartRecordBehindCheck(ScopeProject project)
        {
            string refusal = Refusal(project, project.StartRecord);
            if (refusal == null)
                return null;
            Console.WriteLine("StartRecord refused: " + refusal);
            StartRecord(project);
            return refusal;
        }

        /// <summary>
        /// Export (GenerateExporter) past its check, on a configuration that the refused Export
        /// filled with the channels and times: the exporter of the format exports.
        /// </summary>
        public static bool Export(ScopeProject project, ExportConfiguration config)
        {
            if (config.Project == null)
                config.Project = project;
            try
            {
                config.ScopeName = Path.GetFileNameWithoutExtension(project.FilePath);
            }
            catch
            {
                config.ScopeName = string.Empty;
            }
            object client = typeof(ScopeProject).GetProperty("ScopeClient", Any).GetValue(project);
            Type exporters = typeof(ExportConfiguration).Assembly.GetType("TwinCAT.Measurement.Scope.API.Export.ScopeExporter");
            try
            {
                object exporter = Call(exporters, null, "CreateInstanze", config, client);
                using ((IDisposable)exporter)
                    return exporter != null && (bool)Call(exporters, exporter, "Export");
            }
            catch (Exception ex)
            {
                project.Errorhandler(ex);
            }
            return false;
        }

        /// <summary>
        /// SaveData past its check: the header of the distinct acquisitions' file handles, their
        /// record data from the servers behind it, the configuration of a copy of the project at
        /// the end, and the header again with the places.
        /// </summary>
        public static void SaveData(ScopeProject project, string path)
        {
            using (var copy = (ScopeProject)Call(typeof(ScopeProject), project, "_CloneForExport"))
            {
                var client = (TwinCAT.Scope2.ScopeClient.TcAdsScopeClient)typeof(ScopeProject).GetProperty("ScopeClient", Any).GetValue(project);
                var header = new DataConfigFileHeader(copy.DataRowCount);
                Call(typeof(ScopeProject), copy, "SetExternalPathes", path, client);
                using (var stream = File.Create(path))
                {
                    int i = 0;
                    foreach (var acquisition in (IEnumerable<TwinCAT.Measurement.Scope.API.Model.Acquisition>)Call(typeof(ScopeProject), copy, "CollectDifferentAcquisitions"))
                        header.ChannelInfos[i++].Handle = acquisition.FileHandle;
                    header.ToStream(new BinaryWriter(stream));
                    client.SaveData(stream, null, null, header.ChannelInfos.Select(x => x.Handle).ToList());
                    stream.Seek(0, SeekOrigin.Begin);
                    header = new DataConfigFileHeader(stream);
                    header.ConfigStart = stream.Length;
                    stream.Seek(0, SeekOrigin.End);
                    copy.FilePath = path;
                    copy.SaveToStream(stream);
                    header.ConfigSize = stream.Position - header.ConfigStart;
                    stream.Seek(0, SeekOrigin.Begin);
                    header.ToStream(stream);
                }
            }
        }

        /// <summary>Export, refused at its check for the formats that the licence does not cover (printed) and run behind it.</summary>
        public static bool ExportBehindCheck(ScopeProject project, ExportConfiguration config)
        {
            bool done = false;
            string refusal;
            try
            {
                refusal = Refusal(project, () => done = project.Export(config));
            }
            catch (Exception ex)
            {
                project.Errorhandler(ex);
                return false;
            }
            if (refusal == null)
                return done;
            Console.WriteLine("Export refused: " + refusal);
            return Export(project, config);
        }
    }
}
