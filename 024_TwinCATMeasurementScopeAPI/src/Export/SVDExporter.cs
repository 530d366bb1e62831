/*
 * Writes a scope recording into one .svdx file that holds a binary header, the recorded data and,
 * after them, a configuration. The constructor validates the settings and creates the target file.
 * Export first builds a filtered clone of the project and writes the header at offset 0 (through
 * _InitExport). It then streams the data through ActiveClient. Only on success does it append the
 * clone's configuration and rewrite the header with its offset and size. ExportStream,
 * exportProject and the possibly rounded StartTime/EndTime are the state these steps share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using TwinCAT.Measurement;
using TwinCAT.Measurement.Scope.API.Model;
using System.IO;
using TwinCAT.Scope2.Communications;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Properties;
using TriggerGroup = TwinCAT.Measurement.Scope.API.Model.TriggerGroup;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Owns the export file stream and the filtered project copy that gets saved into that file.
    /// </summary>
    class SVDExporter : ScopeExporter
    {
        /// <summary>
        /// The filtered clone built in _InitExport; WriteConfig saves it, GetExportPaths reads its
        /// external images, and Dispose releases it.
        /// </summary>
        private ScopeProject exportProject = null;

        /// <summary>
        /// Set only from ExportKonfig.Format_Properties; its ExcludedImages count decides how image
        /// acquisitions are saved.
        /// </summary>
        private SVDProperties properties=null;

        /// <summary>
        /// Filled while building the header with every non-blank ExternalFilePath found on the
        /// cloned acquisitions.
        /// </summary>
        internal List<string> ImageExportPaths = new List<string>();

        /// <summary>
        /// ctor()
        /// </summary>
        public SVDExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
            // Wrong format settings are rejected before any file is touched.
            if (ExportKonfig.Format_Properties is SVDProperties)
            {
                properties = ExportKonfig.Format_Properties as SVDProperties;
            }
            else
            {
                throw new ArgumentException(Resource.SVDExporter_SVDExporter_Invalid_ExportKonfiguration, "ExportKonfig");
            }


            // A missing project or a file creation error is reported through Errorhandler and then
            // rethrown, so no exporter is handed back half-built.
            try
            {
                if (ExportKonfig.Project == null)
                {
                    throw new ArgumentException(Resource.SVDExporter_SVDExporter_ScopeView_within_ExportKonfig_is_null);
                }

                InitFileStream();
            }
            catch (Exception exp)
            {
                this.Errorhandler(exp);
                throw exp;
            }
        }
        private void InitFileStream()
        {
            // An existing file at FilePath is deleted first, so every export starts from an empty
            // file.
            if (new FileInfo(FilePath).Exists)
            {
                File.Delete(FilePath);
            }
            ExportStream = File.Create(FilePath);

        }

        /// <summary>
        /// Returns true only when the data export succeeded and the configuration was appended. A
        /// cancel deletes the partial files and returns false without an error. Any other failure
        /// is turned into an exception, so the catch reports it and deletes the files. The finally
        /// closes the stream on every path.
        /// </summary>
        public override bool Export()
        {
            try
            {
                InitExport();
                var success = StartExport();

                if (success == true)
                {
                    // Must follow the data export, because WriteConfig places the configuration at
                    // the stream's length once the data is written.
                    this.WriteConfig(this.exportProject);
                    ExportStream.Close();
                    this.Informationhandler(String.Format(Resource.SVDExporter_Export_SVD_Export_to___0___succeeded_, FilePath));
                    return true;
                }
                else
                {
                    if (this.Canceled)
                    {
                        DeleteFiles();
                    }
                    else
                    {
                        // Thrown so the failure goes through the same catch that deletes the files
                        // and reports the error.
                        throw new ApplicationException(String.Format(Resource.SVDExporter_Export_SVD_Export_to___0___failed__Enable_tracing_for_more_informations_, FilePath));
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                DeleteFiles();
                this.Errorhandler(e);
                return false;

            }
            finally
            {
                if (ExportStream != null)
                {
                    ExportStream.Close();
                }
            }
        }

        /// <summary>
        /// Runs before the data export, so the header is already in place at the start of the
        /// stream when the data is written.
        /// </summary>
        protected override void _InitExport()
        {
            base._InitExport();
            this.exportProject = CreateHeaderAndView();
        }

        
        /// <summary>
        /// Rounds the export window up to whole seconds when the stock of recorded data allows it.
        /// For example, StartTime 0 and EndTime 25,000,000 ticks (2.5 s) give addtime 30,000,000.
        /// If the client's EndTime is 28,000,000, the window is shifted to start at -2,000,000.
        /// That is before a client StartTime of 0, so nothing changes and 25,000,000 is returned.
        /// It mutates StartTime and EndTime, which later steps use.
        /// </summary>
        private Int64 SetExportTime()
        {
            Int64 timediff = EndTime - StartTime;

            if ((timediff % TimeSpan.TicksPerSecond) != 0)
            {
                Int64 addtime = (timediff / TimeSpan.TicksPerSecond) * TimeSpan.TicksPerSecond + TimeSpan.TicksPerSecond;
                Int64 endtime = StartTime + addtime;
                Int64 starttime = StartTime;

                if (endtime > ActiveClient.EndTime)
                {
                    starttime = ActiveClient.EndTime - addtime;
                    endtime = ActiveClient.EndTime;
                }

                if (starttime >= ActiveClient.StartTime)
                {
                    StartTime = starttime;
                    EndTime = endtime;
                    timediff = addtime;
                }
            }
            return timediff;
        }

        private ScopeProject CreateHeaderAndView()
        {
            ExportStream.Seek(0, SeekOrigin.Begin);
            BinaryWriter bw = new BinaryWriter(ExportStream);
            ScopeProject clonedProjekt = CreateProject();

            // The header gets one channel slot per acquisition, in the same DataPool order that
            // the loop below uses to fill the slots.
            DataConfigFileHeader header = new DataConfigFileHeader(clonedProjekt.DataPool.SubMember.OfType<Acquisition>().Count());

            int acqIndex = 0;
            // Excluding any image switches every image acquisition to ExcludeData; otherwise their
            // data is embedded in the .svdx.
            foreach (ImageMarker marker in clonedProjekt.GetAllMarker<ImageMarker>(true, false))
            {
                if (marker.ImageAcquisition != null)
                {
                    marker.ImageAcquisition.SaveOption = this.properties.ExcludedImages.Count > 0 ? SaveOption.ExcludeData : SaveOption.IncludeDataInSVDX;
                }
            }

            // Sets external paths before the loop below reads ExternalFilePath from each
            // acquisition.
            clonedProjekt.SetExternalPathes(FilePath);
            // CreateProject has already run, so its trigger-release filtering used the window
            // before this rounding; GetRecordInfo below uses the rounded one.
            clonedProjekt.RecordTime = this.SetExportTime();

            foreach (Acquisition acq in clonedProjekt.DataPool.SubMember.OfType<Acquisition>())
            {

                int fileHandel = 0;

                // Record start, end and point count are copied only when a ScopeClient exists. The
                // file handle below is read from ScopeClientChannel in every case, so each
                // acquisition needs one assigned by CreateProject.
                if (Project.ScopeClient != null)
                {
                    ChannelRecordInfo recordInfo = Project.ScopeClient.GetRecordInfo(acq.ScopeClientChannel, StartTime, EndTime);
                    SavedExternalInformation ExternalInfo = acq.SubMember.OfType<SavedExternalInformation>().FirstOrDefault();

                    if (ExternalInfo != null)
                    {
                        ExternalInfo.Starttime = recordInfo.StartTimestamp;
                        ExternalInfo.Endtime = recordInfo.EndTimestamp;
                        ExternalInfo.DataAmount = recordInfo.DatapointAmount;

                        if (!string.IsNullOrWhiteSpace(ExternalInfo.ExternalFilePath))
                        {
                            ImageExportPaths.Add(ExternalInfo.ExternalFilePath);
                        }
                    }
                }

                fileHandel = acq.ScopeClientChannel.FileHandle;
                // acqIndex pairs each header slot with the acquisition in enumeration order.
                header.ChannelInfos[acqIndex++].Handle = fileHandel;
                acq.FileHandle = fileHandel;
                
            }

            ExportStream.Seek(0, SeekOrigin.Begin);
            // The header is written at offset 0, and the stream is then rewound to its start.
            header.ToStream(bw);
            ExportStream.Seek(0, SeekOrigin.Begin);

            return clonedProjekt;
        }

        private void WriteConfig(ScopeProject Project)
        {

            //beginnt der stream mit den Daten?
            ExportStream.Position = 0;
            // Re-reads the header already written at the start so that its channel entries are
            // kept and only the configuration fields change.
            DataConfigFileHeader header = new DataConfigFileHeader(ExportStream);
            // ConfigStart is the stream length after the data, e.g. 1,000 bytes. If the
            // configuration then writes 400 bytes, ConfigSize becomes 400.
            header.ConfigStart = ExportStream.Length;

            //stream ans ende setzen
            ExportStream.Seek(0, SeekOrigin.End);

            //konfiguration in den stream schreiben
            Project.SaveToStream(ExportStream);

            //groesse der konfiguration ermitteln
            header.ConfigSize = ExportStream.Position - header.ConfigStart;

            //An den Anfang des Streams wechseln
            ExportStream.Position = 0;

            //Header für die Konfiguration in den Stream schreiben
            header.ToStream(ExportStream);

        }

        /// <summary>
        /// The order of steps matters. Charts, axis groups and markers are pruned first. Next,
        /// acquisitions no longer referenced are dropped. Then trigger sets that lost their
        /// acquisition are removed. Finally, each remaining acquisition is reconnected to a client
        /// channel.
        /// </summary>
        private ScopeProject CreateProject()
        {
            Dictionary<Guid, MeasurementMemberBase> clonedMeasurementMember;

            // The clone map goes from each original member's Guid to its copy; it translates the
            // selected channels and the hidden trigger groups into cloned instances.
            ScopeProject clonedProjekt = this.Project._CloneRecursive(out clonedMeasurementMember);

            //Wenn die Channel nicht exportiert werden sollen müssen diese und die Abhängigen entfernt werden.
            Channel[] filterChannel = clonedMeasurementMember.FindElements(
                this.Channels);

            // Event charts are never exported.
            clonedProjekt.RemoveMemberRange(clonedProjekt.GetSubMember<EventChart>().ToArray());

            // Iterates over a copy because charts may be removed inside the loop.
            foreach (Chart cloneChart in clonedProjekt.SubMember.OfType<Chart>().ToArray())
            {
                //Prüfe ob entfernter Channel ein einziger in der AxisGroup ist, wenn ja wird diese entfernt.
                List<AxisGroup> markedforRemove = new List<AxisGroup>();
                foreach (AxisGroup axisGroup in cloneChart.GetSubMember<AxisGroup>())
                {
                    foreach (Channel channel in axisGroup.SubMember.OfType<Channel>().ToArray())
                    {
                        // Channels not selected for export are removed; the comparison works
                        // because filterChannel already holds the cloned instances.
                        if (!filterChannel.Contains(channel))
                        {
                            axisGroup.RemoveMember(channel);
                        }
                    }

                    //Channel gelöscht?
                    if (axisGroup.SubMember.OfType<Channel>().Count() == 0)
                    {
                        markedforRemove.Add(axisGroup);
                    }
                }
                //Wenn AxisGroup gelöscht werden soll, dann auf jeden fall entfernen
                cloneChart.RemoveMemberRange(markedforRemove.ToArray());


                //Markierungen überprüfen.
                //Wenn zugeordnete Wavechannel nicht mehr vorhanden, dann Marker löschen.
                foreach (MarkerContainer markerContainer in cloneChart.SubMember.OfType<MarkerContainer>())
                {
                    // Image markers are matched to ImageMarkers by name, since the clones are
                    // different objects. Markers with no matching name are dropped.
                    markerContainer.RemoveMemberRange(markerContainer.GetSubMember<ImageMarker>().Where(x =>
                       !ImageMarkers.Any(y => y.Name.Equals(x.Name)))
                       .ToArray());
                }

                //Charts ohne Axisgroup entfernen
                if (cloneChart.SubMember.OfType<AxisGroup>().Count() == 0)
                {
                    //Alle Marker vom MarkerContainer vom Chart
                    if (cloneChart.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()).Count() == 0)
                    {
                        // A chart is removed only when it has neither an axis group nor any image
                        // marker left.
                        clonedProjekt.RemoveMember(cloneChart);
                    }
                }
            }

            //Alle leeren MarkerContainer entfernen
            clonedProjekt.RemoveMemberRange(clonedProjekt.GetSubMember<MarkerContainer>().Where(x => x.GetSubMember<Marker>().Count() == 0).ToArray());

            //Trigger Bearbeiten (Nur sichtbare)
            if ((Project.TriggerModule != null) && (clonedProjekt.TriggerModule != null))
            {
                // Visibility is read on the original project; each hidden group is then looked up
                // in the clone by Guid and removed only if the clone's trigger module directly
                // contains it.
                TriggerGroup[] hiddenTriggerGroups = Project.TriggerModule.GetSubMember<TriggerGroup>(x => x.VisibleInExport == false).ToArray();

                foreach (TriggerGroup hTG in hiddenTriggerGroups)
                {
                    MeasurementMemberBase clonedChildMember;

                    if (clonedMeasurementMember.TryGetValue(hTG.Guid, out clonedChildMember))
                    {
                        if (clonedProjekt.TriggerModule.Contains(clonedChildMember, false))
                        {
                            clonedProjekt.TriggerModule.RemoveMember(clonedChildMember);
                        }
                    }
                }
            }

            //Nach dem Entfernen kann sein, dass manche Akis verschoenert sind.
            RemoveUnusedAcquisitions(clonedProjekt);

            //Jetzt sind alle Acqs da, welche noetig sind
            //Es müssen noch die ScopeChannel zugeordnet werden.
            //Es wird also von den ScopeClientChannel auf die Acqs gegangen.
            //Von dort wird zu der Kofig gewechselt und von dort auf die neuen Acqs
            foreach (TriggerModule TM in clonedProjekt.SubMember.OfType<TriggerModule>())
            {
                // A copy is iterated because groups may be removed from TM inside the loop.
                foreach (TriggerGroup TG in TM.SubMember.OfType<TriggerGroup>().ToArray())
                {
                    // Dropped trigger groups are kept exactly as cloned.
                    if (!(TG is DroppedTriggerGroup))
                    {

                        foreach (ChannelTriggerSet triggerSet in TG.SubMember.OfType<ChannelTriggerSet>().ToArray())
                        {
                            // The null-conditional also removes sets whose interpreter itself is
                            // missing.
                            if (triggerSet.ConnectedAcquisitionInterpreter?.Acquisition == null)
                            {
                                TG.RemoveMember(triggerSet);
                            }
                        }

                        // Release infos are kept only inside the inclusive range StartTime to
                        // EndTime.
                        MeasurementMemberBase[] deleteArray = TG.GetTriggerReleaseInfos().Where(x => (x.ReleaseTime < StartTime) || (x.ReleaseTime > EndTime)).ToArray();

                        if (deleteArray.Length > 0)
                        {
                            TG.RemoveMemberRange(deleteArray);
                        }

                        // A group is removed once it has no children and no release infos left.
                        if (!TG.Any() && !TG.GetTriggerReleaseInfos().Any())
                        {
                            TM.RemoveMember(TG);
                        }
                    }
                }
            }

            foreach (Acquisition acq in clonedProjekt.DataPool.SubMember.OfType<Acquisition>())
            {
                // The clone is matched to its original by HasSameTarget, because FindClientChannel
                // works on the original acquisition. Acquisitions without a match keep whatever
                // channel they were cloned with.
                Acquisition prjAcq = Project.DataPool.SubMember.OfType<Acquisition>().FirstOrDefault(x => x.HasSameTarget(acq));

                if (prjAcq != null)
                {
                    //Channel zuordnen
                    acq.ScopeClientChannel = FindClientChannel(prjAcq);
                }
            }
            return clonedProjekt;
        }

        private void RemoveUnusedAcquisitions(ScopeProject Project)
        {


            DataPool DP = Project.DataPool;

            // Decides from the already pruned charts, markers and triggers which acquisitions are
            // still referenced.
            MeasurementMemberBase[] itemForDelete = Project.DataPool.SubMember.OfType<Acquisition>().Where(x => !ContainsAcquistion(Project, x)).ToArray();

            DP.RemoveMemberRange(itemForDelete);


        }

        /// <summary>
        /// Returns true as soon as any reference is found: a channel containing the acquisition, a
        /// dynamic style condition, an image marker Guid in a chart or at project level, or a
        /// trigger set interpreter. The whole project is walked once per acquisition.
        /// </summary>
        private bool ContainsAcquistion(ScopeProject Project, Acquisition acq)
        {
            foreach (Chart c in Project.SubMember.OfType<Chart>().ToArray())
            {
                foreach (AxisGroup AxisGr in c.SubMember.OfType<AxisGroup>().ToArray())
                {
                    foreach (Channel ch in AxisGr.SubMember.OfType<Channel>().ToArray())
                    {
                        if (ch.ContainedAcquisitions.Contains(acq))
                        {
                            return true;
                        }

                        if (ch.DynamicStyles != null && ch.DynamicStyles.Conditions.Any(x => x.ReferenceAcquisitionInterpreter?.Acquisition == acq))
                        {
                            return true;
                        }
                    }
                }

                foreach (ImageMarker imageMarker in c.GetSubMember<MarkerContainer>().GetSubMember<ImageMarker>())
                {
                    if (imageMarker.ImageAcquisitionGuid == acq.Guid)
                    {
                        return true;
                    }
                }
            }

            foreach (var imageMarker in Project.GetSubMember<MarkerContainer>().GetSubMember<ImageMarker>())
            {
                if (imageMarker.ImageAcquisitionGuid == acq.Guid)
                {
                    return true;
                }
            }

            if (Project.GetSubMember<TriggerModule, TriggerGroup>().GetSubMember<ChannelTriggerSet>().GetSubMember<AcquisitionInterpreter>().Any(x => x.Acquisition == acq))
            {
                return true;
            }


            return false;
        }

        private Condition FindClonedCondition(ScopeProject ClonedProject, Condition org)
        {
            // Returns the first condition in the cloned charts with the same Guid as org, or null
            // if none has it.
            return ClonedProject.SubMember.OfType<Chart>()
                .SelectMany(x => x.AxisGroups)
                .SelectMany(x => x.Channels)
                .Where(x => x.DynamicStyles != null)
                .SelectMany(x => x.DynamicStyles.Conditions)
                .FirstOrDefault(x => x.Guid == org.Guid);
        }

        /// <summary>
        /// Display frames are ignored during an export.
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
        }

        #region Backgroundworker
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // A false result from ExportData counts as a cancellation; setting Canceled makes
                // Export delete the files instead of raising an error.
                if (!ActiveClient.ExportData(ExportStream, worker, e, StartTime, EndTime, this.Channels.Count))
                {
                    e.Cancel = true;
                    Canceled = true;
                    return false;
                }
                return true;
            }
            catch (Exception exp)
            {
                // An exception cancels the worker and is reported, but Canceled stays false.
                e.Cancel = true;
                Errorhandler(exp);
                return false;
            }
        }

        protected override void ValidatePath()
        {
            // Only the .svdx extension is accepted.
            ValidatePath(new string[] { ".svdx" });
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first; the cloned project is then released and cleared so a
            // second Dispose skips it.
            base.Dispose(disposing);

            if (this.exportProject != null)
            {
                this.exportProject.Dispose();
                this.exportProject = null;
            }
        }
        #region Implementation of IExporter

        /// <summary>
        /// Lazily yields the base paths and then one path per filled external image under
        /// DirectoryName. Before _InitExport has built exportProject, only the base paths are
        /// returned.
        /// </summary>
        internal override IEnumerable<string> GetExportPaths()
        {
            foreach (string path in base.GetExportPaths())
            {
                yield return path;
            }

            if (this.exportProject?.DataPool != null)
            {
                foreach (SavedExternalInformation image in this.exportProject.DataPool.CollectFilledExternalImageInformations())
                {
                    yield return Path.Combine(this.DirectoryName, image.ExternalFilePath);
                }
            }
        }

        #endregion
    }
}
