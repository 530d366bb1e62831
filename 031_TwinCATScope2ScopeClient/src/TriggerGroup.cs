using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;

namespace TwinCAT.Scope2.ScopeClient
{
    /* This file hold the class for master Trigger instance. With this class a programmer can create trigger to controlling
     * the recording of the scope client. */

    /// <summary>
    /// this class creates a master trigger instance
    /// </summary>
    public class TriggerGroup : IClientTriggerGroup
    {
        /// <summary>
        /// this event is raised whenever the trigger is activated
        /// </summary>
        public event EventHandler<TriggerReleasedEventArgs> TriggerReleasedEvent;

        /// <summary>
        /// this event is raised when after releasing the trigger the application shows the result data.
        /// You can set the UsedDisplayGroups of the call back arguments e to the display groups that should be
        /// effected by triggering.
        /// </summary>
        public event EventHandler<UsedDisplayGroupsEventArgs> CollectConnectedDisplayGroups;

        /// <summary>
        /// A master trigger. It combines the release states of all its single trigger sets and,
        /// once they combine to true, runs the configured trigger action.
        /// </summary>
        TcAdsScopeClient parentClient;
        /// <summary>
        /// Holds at most one group per target single client. See FindOrCreateTriggerGroup.
        /// </summary>
        List<SingleTriggerGroup> singleTriggerGroups;
        /// <summary>
        /// The order of this list matters: the first entry seeds the combined release state in
        /// singleTrigger_SingleTriggerReleasedEvent.
        /// </summary>
        List<TcAdsScopeClientSingleTriggerSet> singleTriggerSets;
        TriggerEventAction triggerAction;
        bool clearChartWithTrigger = false;
        /// <summary>
        /// Used with integer division against the display width. For example, a width of 1000 with
        /// 20% puts the trigger 200 units after the visible start.
        /// </summary>
        int preTriggerPercent = 20;
        long pretriggerTime;
        long posttriggerTime;

        /// <summary>
        /// StartRecordTriggered only starts a record while this is true.
        /// </summary>
        bool starByTriggerArmed = false;
        /// <summary>
        /// defines, whether the post trigger record should be finished, before restarting a trigger record
        /// </summary>
        bool chopPostTrigger = false;

        /// <summary>
        /// defines, whether to remove the buffer content that was before the pretriggertime
        /// </summary>
        bool chopPreTrigger = false;
        /// <summary>
        /// Passed unchanged to the parent client's StartSubSave.
        /// </summary>
        long subSaveLength = 0;

        AdditionalRecordOutput additionalRecordSet = null;

        ExecuteReportSettings reportSettings = null;

        /// <summary>
        /// the constructer called by the scopeclient. You cannot construct an instance yourself.
        /// </summary>
        /// <param name="parentClient"></param>
        /// <param name="triggerAction">defines the trigger action</param>
        internal TriggerGroup(TcAdsScopeClient parentClient, TriggerEventAction triggerAction)
        {
            this.parentClient = parentClient;
            singleTriggerGroups = new List<SingleTriggerGroup>();
            this.singleTriggerSets = new List<TcAdsScopeClientSingleTriggerSet>();
            this.triggerAction = triggerAction;
        }

        /// <summary>
        /// the connected parent client
        /// </summary>
        internal TcAdsScopeClient ParentClient
        {
            get { return this.parentClient; }
        }

        internal List<SingleTriggerGroup> SingleTriggerGroups
        {
            get { return this.singleTriggerGroups; }
        }

        internal List<TcAdsScopeClientSingleTriggerSet> SingleTriggerSets
        {
            get { return this.singleTriggerSets; }
        }

        /// <summary>
        /// defines the trigger action 
        /// </summary>
        public TriggerEventAction TriggerAction
        {
            get { return this.triggerAction; }
        }

        /// <summary>
        /// defines, whether the chart should be cleared at the trigger time, when a StartDisplay trigger action is used
        /// </summary>
        public bool ClearChartWithTrigger
        {
            get { return this.clearChartWithTrigger; }
            set
            {
                if (this.clearChartWithTrigger != value)
                {
                    this.clearChartWithTrigger = value;
                }
            }
        }

        /// <summary>
        /// defines the percentage of the pretriggertime (visible in the chart in display channel). 
        /// Example: 20 (%) triggertime is displayed after 20% of the visible chart.. 
        /// The preTriggerPercent can be changed online during observing the chart
        /// </summary>
        public int PreTriggerPercent
        {
            get { return this.preTriggerPercent; }
            set { this.preTriggerPercent = value; }
        }

        /// <summary>
        /// the pretrigger time - shows the data record before the triggertime. If you want to observe a flank of 
        /// a signal you can use Pretriggertime
        /// </summary>
        public long PretriggerTime
        {
            get
            {
                return this.pretriggerTime;
            }
            set
            {
                this.pretriggerTime = value;
            }
        }

        /// <summary>
        /// The post triggertime is the time, the triggering remains recording after the trigger has been released.
        /// This parameter is also intended to acquire a special signal shape.
        /// </summary>
        public long PosttriggerTime
        {
            get
            {
                return this.posttriggerTime;
            }
            set
            {
                this.posttriggerTime = value;
            }
        }

        internal bool StartByTriggerArmed
        {
            get { return this.starByTriggerArmed; }
            set { this.starByTriggerArmed = value; }
        }

        /// <summary>
        /// defines, whether the post trigger record should be finished, before restarting a trigger record
        /// </summary>
        public bool ChopPostTrigger
        {
            get { return this.chopPostTrigger; }
            set { this.chopPostTrigger = value; }
        }

        /// <summary>
        /// defines, whether to remove the buffer content that was before the pretriggertime
        /// </summary>
        public bool ChopPreTrigger
        {
            get { return this.chopPreTrigger; }
            set { this.chopPreTrigger = value; }
        }

        /// <summary>
        /// defines the length of the subsave in milliseconds (may need large amounts of RAM during recording).
        /// </summary>
        public long SubSaveLength
        {
            get { return this.subSaveLength; }
            set { this.subSaveLength = value; }
        }

        /// <summary>
        /// the additional record set
        /// </summary>
        public AdditionalRecordOutput AdditionalRecordSet
        {
            get { return this.additionalRecordSet; }
            set { this.additionalRecordSet = value; }
        }

        /// <summary>
        /// Settings for the automation of reporting
        /// </summary>
        public ExecuteReportSettings ReportSettings
        {
            get { return this.reportSettings; }
            set { this.reportSettings = value; }
        }

        bool _UseLocalCopyIfPossible = true;
        /// <summary>
        /// advise the trigger to use a local copy of a scope image, if the scope is running on the same system ..
        /// this would avoid network traffic and will be faster
        /// </summary>
        public bool UseLocalCopyIfPossible
        {
            get { return _UseLocalCopyIfPossible; }
            set
            {
                if (_UseLocalCopyIfPossible != value)
                {
                    _UseLocalCopyIfPossible = value;
                }
            }
        }


        /// <summary>
        /// adds a new single trigger (channel trigger) to he master trigger
        /// </summary>
        /// <param name="targetChannel">the channel where the trigger is working on</param>
        /// <param name="combineOption">how should this trigger combine with other triggers</param>
        /// <param name="releaseOption">defines the releaseoption</param>
        /// <param name="threshold">defines the threshold</param>
        /// <param name="SetHandle">a user defined single trigger handle</param>
        /// <param name="GroupHandle">a user defined trigger group handle</param>
        /// <returns>the added trigger</returns>
        public TcAdsScopeClientSingleTriggerSet AddSingleTriggerSet(ClientChannel targetChannel, TriggerCombineOptions combineOption, TriggerReleaseOptions releaseOption, double threshold, uint SetHandle = uint.MaxValue, uint GroupHandle = uint.MaxValue)
        {
            // The channel must belong to a connected single client, otherwise ScopeClientException
            // is thrown. The group handle is used only when a new group is created.
            TcAdsScopeClientSingleTriggerSet SingleTrigger = this.FindOrCreateTriggerGroup(targetChannel, GroupHandle).AddSingleTriggerSet(targetChannel, combineOption, releaseOption, threshold, SetHandle);

            return this.AddTriggerSet(SingleTrigger);
        }

        /// <summary>
        /// adds a new time event trigger to the master trigger
        /// </summary>
        /// <param name="targetChannel">the channel where the trigger should released at the interval</param>
        /// <param name="combineOption">how should the set combine with other trigger</param>
        /// <param name="interval">the interval time</param>
        /// <param name="SetHandle">a user defined single trigger handle</param>
        /// <param name="GroupHandle">a user defined trigger group handle</param>
        /// <returns>the added time trigger</returns>
        public TcAdsScopeClientSingleTriggerSet AddTimeTriggerSet(ClientChannel targetChannel, TriggerCombineOptions combineOption, long interval, uint SetHandle = uint.MaxValue, uint GroupHandle = uint.MaxValue)
        {
            TcAdsScopeClientSingleTriggerSet SingleTrigger = this.FindOrCreateTriggerGroup(targetChannel, GroupHandle).AddTimeTriggerSet(targetChannel, combineOption, interval, SetHandle);

            return this.AddTriggerSet(SingleTrigger);
        }

        /// <summary>
        /// Subscribes before adding the set, so a set in the list always reports to this master
        /// trigger.
        /// </summary>
        private TcAdsScopeClientSingleTriggerSet AddTriggerSet(TcAdsScopeClientSingleTriggerSet singleTrigger)
        {
            singleTrigger.SingleTriggerReleasedEvent += new EventHandler<SingleTriggerReleasedEventArgs>(singleTrigger_SingleTriggerReleasedEvent);

            singleTriggerSets.Add(singleTrigger);

            return singleTrigger;
        }

        /// <summary>
        /// Throws ArgumentNull for a null channel and ChannelNotConnected when the parent has no
        /// single client for it.
        /// </summary>
        private SingleTriggerGroup FindOrCreateTriggerGroup(ClientChannel targetChannel, uint GroupHandle)
        {
            if (targetChannel == null)
                throw new ScopeClientException(ScopeClientErrorCode.ArgumentNull, this);

            TcAdsSingleScopeClient stc = this.parentClient.GetSingleClient(targetChannel);
            if (stc == null)
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, targetChannel);

            return FindOrCreateTriggerGroup(stc, GroupHandle);
        }

        private SingleTriggerGroup FindOrCreateTriggerGroup(TcAdsSingleScopeClient targetClient, uint GroupHandle)
        {
            // Groups are matched by target client only. For an existing group, a different
            // GroupHandle is ignored.
            SingleTriggerGroup singleTriggerGroup = this.singleTriggerGroups.Find(stg => stg.TargetClient == targetClient);
            if (singleTriggerGroup == null)
            {
                singleTriggerGroup = new SingleTriggerGroup(this, targetClient, GroupHandle);
                this.singleTriggerGroups.Add(singleTriggerGroup);
            }
            return singleTriggerGroup;
        }

        /// <summary>
        /// adds an observepath to the parent client (the observePath has to observe the proceeded nc resttime. 
        /// It is an default set of name (default) = $nc-task-(p)$.net-id)
        /// </summary>
        /// <param name="relatedSystem">the system where the observepath has to check the restime</param>
        /// <param name="observePath">the input parameter that has to monitor nc-resttime</param>
        /// <param name="includeSubDirectories">also check subdirectories</param>
        /// <param name="SetHandle">a user defined single trigger handle</param>
        /// <param name="GroupHandle">a user defined trigger group handle</param>
        /// <returns>the newly created trigger</returns>
        public TcAdsScopeClientSingleTriggerSet AddSingleTriggerSet(AmsNetId relatedSystem, string observePath, bool includeSubDirectories, uint SetHandle = uint.MaxValue, uint GroupHandle = uint.MaxValue)
        {
            // Unlike the channel overloads, this returns null instead of throwing when no single
            // client exists for the system.
            TcAdsSingleScopeClient targetClient = this.parentClient.GetSingleClient(relatedSystem);
            if (targetClient != null)
            {
                TcAdsScopeClientSingleTriggerSet singleTrigger = this.FindOrCreateTriggerGroup(targetClient, GroupHandle).AddSingleTriggerSet(observePath, includeSubDirectories, SetHandle);

                singleTrigger.SingleTriggerReleasedEvent += new EventHandler<SingleTriggerReleasedEventArgs>(singleTrigger_SingleTriggerReleasedEvent);

                singleTriggerSets.Add(singleTrigger);

                return singleTrigger;
            }
            return null;
        }

        /// <summary>
        /// (4024 and higher) Needs to be done first: use RequestScopeImage at the client and AutoGetImage in the ClientChannel
        /// gets the image from server
        /// </summary>
        /// <param name="existingFiles">a list of files that already exist</param>
        /// <param name="path">defines the file path at the client - normally this  is the url of the trigger event task - check with ClientChannel.UrlEventMappings at channels to find out which channel contains the event file</param>
        /// <returns>a tuple with the filename (including the remote name of the server) and the image. If the filename already existed the image is null</returns>
        public Tuple<string, System.Drawing.Image> GetImageFromServer(string path, params string[] existingFiles)
        {
            // uint.MaxValue as the handle makes GetImageServer search every group unless a group
            // actually uses that handle.
            return GetImageFromServer(path, uint.MaxValue, existingFiles);
        }

        /// <summary>
        /// (4024 and higher - all supported systems) Needs to be done first: use RequestScopeImage at the client and AutoGetImage in the ClientChannel
        /// gets the image from server
        /// </summary>
        /// <param name="singleGroupHandle">only this specific singleTriggerGroup is observed (else all groups are observed)</param>
        /// <param name="existingFiles">a list of files that already exist</param>
        /// <param name="path">defines the file path at the client - normally this  is the url of the trigger event task - check with ClientChannel.UrlEventMappings at channels to find out which channel contains the event file</param>
        /// <returns>a tuple with the filename (including the remote name of the server) and the image. If the filename already existed the image is null</returns>
        public Tuple<string, System.Drawing.Image> GetImageFromServer(string path, uint singleGroupHandle, params string[] existingFiles)
        {
            try
            {
                //Get Image from client
                var clientPic = GetImageServer(path, singleGroupHandle);

                // A negative timestamp, or no info, ends with a null result rather than an image.
                if (clientPic.Value != null && clientPic.Value.ImageTimestamp >= 0)
                {
                    // check if name of image exists in our local storage
                    string fileName = $"{clientPic.Key.TargetClient.TargetNetId}/{Path.GetFileName(clientPic.Value.FilePath)}";
                    // The transfer is skipped for known files, and the image is returned as null.
                    if (existingFiles.Contains(fileName))
                        return new Tuple<string, Image>(fileName, null);

                    Image img = null;
                    // Reads the image straight from disk when the server runs on this machine,
                    // with no network copy.
                    if (clientPic.Value.OnSameSystem && UseLocalCopyIfPossible)
                        img = Image.FromFile(clientPic.Value.FilePath);
                    else 
                    {
                        GetFullImageResponse imgContent = clientPic.Key.CopyImage(clientPic.Value);
                        if (imgContent == null)
                            throw new ScopeClientException(ScopeClientErrorCode.ImageMissing, clientPic.Value.FilePath);

                        var converter = TypeDescriptor.GetConverter(typeof(Bitmap));
                        img = (Bitmap)converter.ConvertFrom(imgContent.ByteImage.ImageData);
                    }

                    return new Tuple<string, Image>(fileName, img);
                }
            }
            catch (Exception ex)
            {
                // ImageMissing and ImageToLarge pass through unchanged. Any other failure is
                // wrapped as ImageMissing with the original message.
                var scex = ex as ScopeClientException;
                if (scex != null)
                    if (scex.ErrorCode == ScopeClientErrorCode.ImageMissing || scex.ErrorCode == ScopeClientErrorCode.ImageToLarge)
                        throw scex;

                throw new ScopeClientException(ScopeClientErrorCode.ImageMissing, ex.Message);
            }

            return null;
        }

        /// <summary>
        /// 32 * 1024 * 1024 = 33554432 bytes. Images from other systems at or above this size are
        /// refused before any transfer.
        /// </summary>
        public const int MAX_IMAGE_SIZE = 32 * 1024 * 1024;

        KeyValuePair<SingleTriggerGroup, GetImageInfoResponse> GetImageServer(string path, uint singleGroupHandle = uint.MaxValue)
        {
            // With no group matching the handle, every group is queried and the newest image wins.
            var tmp = SingleTriggerGroups.FirstOrDefault(x => x.SingleGroupHandle == singleGroupHandle);
            KeyValuePair<SingleTriggerGroup, GetImageInfoResponse> clientPic;
            if (tmp == null)
            {
                // Get Image from server (check individually for the max image so that we avoid file transfer errors)
                Dictionary<SingleTriggerGroup, GetImageInfoResponse> allClients = new Dictionary<SingleTriggerGroup, GetImageInfoResponse>();
                foreach (SingleTriggerGroup client in this.singleTriggerGroups)
                {
                    GetImageInfoResponse imgResp = client.GetImageInfo(path);
                    if (imgResp != null)
                    {
                        // Groups that return no info are left out of the comparison.
                        allClients.Add(client, imgResp);
                    }
                }

                //pick the one with the latest image
                clientPic = new KeyValuePair<SingleTriggerGroup, GetImageInfoResponse>();
                foreach (KeyValuePair<SingleTriggerGroup, GetImageInfoResponse> kvp in allClients)
                {
                    // On equal timestamps, the group found first is kept.
                    if (clientPic.Value == null ||
                        clientPic.Value.ImageTimestamp < kvp.Value.ImageTimestamp)
                        clientPic = kvp;
                }
            }
            else
            {
                clientPic = new KeyValuePair<SingleTriggerGroup, GetImageInfoResponse>(tmp, tmp.GetImageInfo(path));
            }

            // The size limit applies only to remote copies. Local files may be larger.
            if (clientPic.Value != null && !clientPic.Value.OnSameSystem && clientPic.Value.ImageSize >= MAX_IMAGE_SIZE)
                throw new ScopeClientException(ScopeClientErrorCode.ImageToLarge, clientPic.Value.FilePath);

            return clientPic;
        }

        /// <summary>
        /// (4024 and higher - all supported systems) Needs to be done first: use RequestScopeImage at the client and AutoGetImage in the ClientChannel
        /// gets the image from server
        /// </summary>
        /// <param name="path">defines the file path at the client - normally this  is the url of the trigger event task - check with ClientChannel.UrlEventMappings at channels to find out which channel contains the event file</param>
        /// <param name="imageDestinationDir">defines the destination directory to copy the image</param>
        /// <param name="singleGroupHandle">only this specific singleTriggerGroup is observed (else all groups are observed)</param>
        /// <returns>the path to the copied file. If the operation is failed the string is empty.</returns>
        public string GetImageFromServer(string path, string imageDestinationDir, uint singleGroupHandle = uint.MaxValue)
        {
            try
            {
                //Get Image from client
                var clientPic = GetImageServer(path, singleGroupHandle);

                // Each server gets its own subfolder, "Server <netid>", under the destination
                // directory.
                var subfold = clientPic.Key.TargetClient.TargetNetId;

                var remoteDir = Path.Combine(imageDestinationDir, $"Server {subfold}");
                var fullCopyFile = Path.Combine(remoteDir, Path.GetFileName(clientPic.Value.FilePath));

                //Check directory
                if (!Directory.Exists(Path.GetDirectoryName(fullCopyFile)))
                    Directory.CreateDirectory(remoteDir);


                // check if name of image exists in our local storage
                if (File.Exists(fullCopyFile))
                    return fullCopyFile;

                if (clientPic.Value != null && clientPic.Value.ImageTimestamp >= 0)
                {
                    //Write Image to File System to Imagedestination
                    if (clientPic.Value.OnSameSystem && UseLocalCopyIfPossible)
                        File.Copy(clientPic.Value.FilePath, fullCopyFile, true);
                    else
                    {
                        GetFullImageResponse imgContent = clientPic.Key.CopyImage(clientPic.Value);
                        if (imgContent == null)
                            throw new ScopeClientException(ScopeClientErrorCode.ImageMissing, clientPic.Value.FilePath);

                        File.WriteAllBytes(fullCopyFile, imgContent.ByteImage.ImageData);
                    }

                    return fullCopyFile;
                }
            }
            catch (Exception ex)
            {
                // Only ImageMissing and ImageToLarge are rethrown. Any other failure ends in an
                // empty string.
                var scex = ex as ScopeClientException;
                if (scex != null)
                    if (scex.ErrorCode == ScopeClientErrorCode.ImageMissing || scex.ErrorCode == ScopeClientErrorCode.ImageToLarge)
                        throw scex;
            }

            return string.Empty;
        }

        private void singleTrigger_SingleTriggerReleasedEvent(object sender, SingleTriggerReleasedEventArgs e)
        {
            try
            {
                // Only releases from sets registered with this master trigger are evaluated.
                if (singleTriggerSets.Contains(e.Releaser as TcAdsScopeClientSingleTriggerSet))
                {
                    bool finalReleased = true;
                    // This is a left-to-right evaluation. The first set seeds the result, AND sets
                    // narrow it, and an OR set stops the loop once the result is already true.
                    // Sets after the first that are not channel sets do not change the result.
                    for (int i = 0; i < singleTriggerSets.Count; i++)
                    {
                        TcAdsScopeClientSingleTriggerSet actual = singleTriggerSets[i];

                        if (i == 0)
                        {
                            finalReleased = actual.Released;
                            continue;
                        }

                        //only channel trigger sets are combined by their combine option
                        if (actual is TcAdsScopeClientSingleTriggerSet_Channel SingleSet)
                        {
                            if (SingleSet.CombineOption == TriggerCombineOptions.AND)
                                finalReleased &= actual.Released;
                            else
                            {
                                if (finalReleased)
                                    break;
                                finalReleased |= actual.Released;
                            }
                        }
                    }

                    if (finalReleased)
                    {
                        long releaseTime = e.Timestamp;
                        
                        this.RaiseEvent(releaseTime);
                    }
                }
            }
            catch (Exception err)
            {
                // After a failure the releasing set is re-armed, so it can trigger again.
                if (e.Releaser != null)
                    e.Releaser.Released = false;
                this.Errorhandler(err);
            }
        }

        /// <summary>
        /// Runs the action for the trigger action type. Some actions adjust the release time that
        /// is reported to listeners.
        /// </summary>
        private void RaiseEvent(long  releaseTime)
        {
            bool triggerReleased = true;
            switch (this.triggerAction)
            {
                case TriggerEventAction.NONE:
                case TriggerEventAction.EXPORT:
                case TriggerEventAction.REPORT_TRIGGER:
                case TriggerEventAction.REPORT_DATA:
                case TriggerEventAction.REPORT_DATA_TRIGGER:
                    DefaultTriggered(releaseTime);
                    break;

                case TriggerEventAction.START_RECORD:
                    releaseTime = StartRecordTriggered(releaseTime);
                    break;

                case TriggerEventAction.STOP_RECORD:
                    releaseTime = StopClientTriggered(releaseTime);
                    break;

                case TriggerEventAction.STOP_DISPLAY:
                    releaseTime = StopDisplayTriggered(releaseTime, this.clearChartWithTrigger);
                    break;

                case TriggerEventAction.RESTART_DISPLAY:
                    StartDisplayTriggered(releaseTime, this.clearChartWithTrigger);
                    break;

                case TriggerEventAction.START_SUBSAVE:
                    StartSubSaveTriggerd(releaseTime);
                    break;

                // Listeners are notified later, from ClientStopSubSave, and only if the stop was
                // allowed. So the common notification is suppressed here.
                case TriggerEventAction.STOP_SUBSAVE:
                    triggerReleased = false;
                    StopSubSaveTriggerd(releaseTime);
                    break;
            }

            if (triggerReleased && TriggerReleasedEvent != null)
                this.TriggerReleasedEvent(this, new TriggerReleasedEventArgs(this, releaseTime));
        }

        private void DefaultTriggered(long triggerTime)
        {
            foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                singleTrigger.Released = false;
        }
        private long StartRecordTriggered(long triggerTime)
        {
            //consider the longest sampletime, so that the scope has got an update before restarting
            long maxSampleTime = 0;

            // Only channel sets have a sample time. Time sets do not move the start back.
            foreach (TcAdsScopeClientSingleTriggerSet_Channel channelTrigger in singleTriggerSets.OfType<TcAdsScopeClientSingleTriggerSet_Channel>())
            {
                if (channelTrigger.TargetChannel.TargetSampleTime > maxSampleTime)
                    maxSampleTime = channelTrigger.TargetChannel.TargetSampleTime;
            }

            // Moves the start back by the longest sample time. For example, a trigger at 5000 with
            // a longest sample time of 10 starts at 4990.
            triggerTime -= maxSampleTime;

            // Starts only when armed and not before the run start. Otherwise the sets are re-armed
            // and the event is still raised with the shifted time.
            if (StartByTriggerArmed && triggerTime >= parentClient.RunStartTime)
                this.parentClient.SetTriggerStartRecord(triggerTime);
            else
            {
                //reset the triggers to search again
                foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                    singleTrigger.Released = false;
            }

            return triggerTime;
        }

        private long StopClientTriggered(long triggerTime)
        {
            //for one shot: only chop if there has been enough record before trigger reception
            if (this.parentClient.State == ScopeClientStates.RECORD &&
                (this.chopPreTrigger || triggerTime > (this.pretriggerTime + this.parentClient.RecordStartTime)))
            {
                long runtime = triggerTime;
                // Without chopping, recording continues for the post trigger time. For example, a
                // trigger at 1000 with a post trigger of 300 stops at 1300.
                if (!this.chopPostTrigger)
                    runtime += this.posttriggerTime;

                this.parentClient.AddTriggeredStopTime(runtime);
            }
            else
            {
                //reset the triggers to search again
                foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                    singleTrigger.Released = false;
            }
            return triggerTime;
        }

        private long StopDisplayTriggered(long triggerTime, bool clear)
        {
            // Relies on the numeric order of ScopeClientStates: RUNNING and every later state qualify.
            if ((int)this.parentClient.State >= (int)ScopeClientStates.RUNNING && triggerTime > this.parentClient.StartTime)
            {
                foreach (DisplayGroup displayGroup in this.DisplayGroups)
                {
                    if (!displayGroup.IgnoreTrigger)
                    {
                        // The display ends after the part of the width that lies past the trigger.
                        // For example, a width of 1000 with 20% gives an end of trigger plus 800.
                        long endtime = triggerTime + (long)(displayGroup.UsedDisplayWidth * (100 - preTriggerPercent) / 100f);
                        displayGroup.AddTriggerTime(endtime, clear);
                    }
                }
            }

            //reset the triggers to search again
            foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                singleTrigger.Released = false;

            return triggerTime;
        }

        /// <summary>
        /// Asks the CollectConnectedDisplayGroups handlers. Without a handler, or when a handler
        /// leaves UseAllDisplayGroups true, all parent display groups are used.
        /// </summary>
        private IEnumerable<DisplayGroup> DisplayGroups
        {
            get
            {
                UsedDisplayGroupsEventArgs ea = new UsedDisplayGroupsEventArgs();

                if (this.CollectConnectedDisplayGroups != null)
                {
                    this.CollectConnectedDisplayGroups(this, ea);

                    if (!ea.UseAllDisplayGroups)
                    {
                        foreach (DisplayGroup dispGroup in ea.UsedDisplayGroups)
                            yield return dispGroup;
                    }
                }

                if (ea.UseAllDisplayGroups && this.ParentClient != null)
                {
                    foreach (DisplayGroup dispGroup in this.ParentClient.DisplayGroups)
                        yield return dispGroup;
                }
            }
        }

        private void StartDisplayTriggered(long triggerTime, bool cleanChart)
        {
            foreach (DisplayGroup displayGroup in this.DisplayGroups)
            {
                if (!displayGroup.IgnoreTrigger)
                {
                    // A negative offset places the trigger inside the view. For example, a width
                    // of 1000 with 20% gives -200.
                    long startOffset = -(displayGroup.UsedDisplayWidth * preTriggerPercent / 100);
                    displayGroup.ResetTriggerTime(triggerTime, startOffset, cleanChart);
                }
            }

            //reset the triggers to search again
            foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                singleTrigger.Released = false;
        }

        private void StartSubSaveTriggerd(long triggerTime)
        {
            this.parentClient.StartSubSave(triggerTime, this.subSaveLength);

            //reset the triggers to search again
            foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                singleTrigger.Released = false;
        }

        private void StopSubSaveTriggerd(long triggerTime)
        {
            if (this.parentClient.State == ScopeClientStates.RECORD)
            {
                long stoptime = triggerTime;
                // When not chopping, the stop waits for the post trigger time on a pool thread, so
                // the trigger callback is not blocked.
                if (!this.chopPostTrigger)
                {
                    stoptime += this.posttriggerTime;
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate
                    {
                        ClientStopSubSave(stoptime);
                    });
                }
                else
                    ClientStopSubSave(stoptime);
            }
            else
            {
                //reset the triggers to search again
                foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                    singleTrigger.Released = false;
            }
        }

        /// <summary>
        /// Notifies listeners only when the parent allows the stop. Exceptions return false and
        /// leave the sets armed as they were.
        /// </summary>
        private bool ClientStopSubSave(long stopTime)
        {
            try
            {
                bool allowed = this.parentClient.StopSubSave(stopTime, this.ChopPreTrigger, this.PretriggerTime);

                if (allowed && this.TriggerReleasedEvent != null)
                    this.TriggerReleasedEvent(this, new TriggerReleasedEventArgs(this, stopTime));

                //reset the trigger to search again
                foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                    singleTrigger.Released = false;

                return allowed;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Listeners are notified before the sets are re-armed.
        /// </summary>
        internal void RaiseTriggerReleasedEvent(long EventTime)
        {
            if (this.TriggerReleasedEvent != null)
                this.TriggerReleasedEvent(this, new TriggerReleasedEventArgs(this, EventTime));

            //reset the trigger as given in the raise event
            foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                singleTrigger.Released = false;

        }

        private void Errorhandler(Exception err)
        {
        }

        /// <summary>
        /// for internal use only
        /// </summary>
        /// <param name="endTime"></param>
        internal void ForceRaise(long endTime)
        {
            this.RaiseEvent(endTime);
        }

        /// <summary>
        /// for internal use only
        /// </summary>
        /// <param name="endTime"></param>
        internal void RaiseReleased(long endTime)
        {
            if (TriggerReleasedEvent != null)
                this.TriggerReleasedEvent(this, new TriggerReleasedEventArgs(this, endTime));
        }

        /// <summary>
        /// for internal use only
        /// </summary>
        /// <param name="endTime"></param>
        internal void StopSubSaveImmediatly(long endTime)
        {
            // Valid only for StopSubsave trigger groups. Any other action throws.
            if (this.triggerAction != TriggerEventAction.STOP_SUBSAVE)
                throw new ScopeClientException(ScopeClientErrorCode.NoError, this);

            // Stops with chopping forced and no pretrigger time, so no post trigger wait applies.
            this.parentClient.StopSubSave(endTime, true, 0);

            //reset the triggers to search again
            foreach (TcAdsScopeClientSingleTriggerSet singleTrigger in this.singleTriggerSets)
                singleTrigger.Released = false;

            if (this.TriggerReleasedEvent != null)
                this.TriggerReleasedEvent(this, new TriggerReleasedEventArgs(this, endTime));
        }
    }
}
