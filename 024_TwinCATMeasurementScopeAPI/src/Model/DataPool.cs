/*
 * Keeps the acquisitions, sequences and comments of a scope project in one container, and controls
 * every change to them. Adding or removing an acquisition that is not a sequence first calls
 * TryDisconnect, and the change is dropped if that fails. Sequences can be loaded from .tas or
 * .csv files, and sources that would load more than 100000 samples or rows ask the user first.
 * When a historical acquisition is added, the pool subscribes to its RecordsChanged event and
 * unsubscribes when it is removed. The handler then copies the new time ranges to other
 * acquisitions in the same target group, using _ignoreUpdateQuestions to skip repeated questions.
 * Cleanup of unused members only works once the externally set IsAcquisitionUsed delegate is
 * present.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.ServiceProcess;
    using TwinCAT.IoT.Communication;
    using TwinCAT.IoT.Communication.File;
    using TwinCAT.Measurement.ProjectBase;
        using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;
    using TwinCAT.Measurement.ProjectBase.Helper;

    /// <summary>
    /// Class <see cref="DataPool"/>.
    /// Implements the <see cref="ScopeMemberContainerBase" />
    /// </summary>
    /// <seealso cref="ScopeMemberContainerBase" />
    [DeletableFromUIHierarchy(false)]
    public class DataPool : ScopeMemberContainerBase
    {
        #region HELPER

        /// <summary>
        /// Delegate <see cref="DelIsAcquisitionUsed"/>.
        /// </summary>
        /// <param name="acquisition">The <see cref="Acquisition"/>.</param>
        /// <returns>TRUE if acquisition is used.</returns>
        internal delegate bool DelIsAcquisitionUsed(Acquisition acquisition);
        #endregion

        /// <summary>
        /// True only while SetRecordsForAllHistorical is assigning Records. If that assignment
        /// raises RecordsChanged on another acquisition, Acq_HistRecordsChanged sees the flag and
        /// propagates the records without asking the user again.
        /// </summary>
        private bool _ignoreUpdateQuestions = false;

        /// <summary>
        /// Decides whether an acquisition or sequence is still in use. While it is null,
        /// ContainsUnusedAcquisitions and ContainsUnUsedSequences return false and
        /// _RemoveUnusedAcquisitions removes nothing.
        /// </summary>
        internal DelIsAcquisitionUsed IsAcquisitionUsed;

        #region CTor/DTor

        /// <summary>
        /// Constructors the <see cref="DataPool"/> class.
        /// </summary>
        public DataPool() : base()
        {
            // A new pool gets the localized name, sort priority 0 and the ".svdp" suffix, and is
            // marked as not removable from the environment.
            this.Name = Resource.DataPool_DataPool_DataPool;
            this.SortPriority = 0;
            this.Suffix = ".svdp";
            ((IEnvironmentSettings)this).ItemIsRemoveable = false;

            HelpString = "ScopeView_DataPool";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPool"/> class.
        /// </summary>
        /// <param name="dp">The dp.</param>
        public DataPool(DataPool dp)
            : base(dp)
        {
            // Everything else comes from the base copy constructor; only the sort priority is
            // forced back to 0 here.
            this.SortPriority = 0;
        }

        #endregion

        /// <summary>
        /// True in the Record, Config_SVDX and Reply_SVDX states. In these states cleanup considers
        /// only sequences, never plain acquisitions.
        /// </summary>
        private bool IsScopeStateCleanUpSequencesOnly
        {
            get
            {
                return this.ScopeState == ScopeViewState.Record ||
                       this.ScopeState == ScopeViewState.Config_SVDX ||
                       this.ScopeState == ScopeViewState.Reply_SVDX;
            }
        }

        /// <summary>
        /// Scopes the has historical acq with same target group.
        /// </summary>
        /// <param name="changedAcq">The changed acq.</param>
        /// <return>true if has historical acq with same target group</return>
        private bool ScopeHasHistoricalAcqWithSameTargetGroup(HistoricalAcquisition changedAcq)
        {
            // Looks for another historical acquisition in the same target group whose Records
            // differ from the changed one. The sender itself has equal Records and so never
            // counts, which means a group with only one member returns false and no question is
            // asked.
            return this.SubMember.OfType<HistoricalAcquisition>().Any(
                acq => acq.HasSameTargetGroup(changedAcq) && acq.Records != changedAcq.Records);
        }

        /// <summary>
        /// Sets the records for historical acq.
        /// </summary>
        /// <param name="changedAcq">The changed acq.</param>
        private void SetRecordsForAllHistorical(HistoricalAcquisition changedAcq)
        {
            // Raised before the loop, so RecordsChanged events caused by the assignments below
            // skip the question in Acq_HistRecordsChanged.
            this._ignoreUpdateQuestions = true;
            foreach (var hist in this.SubMember.OfType<HistoricalAcquisition>())
            {
                if (hist.HasSameTargetGroup(changedAcq))
                {
                    // Every member of the target group receives the same Records as the changed
                    // acquisition.
                    hist.Records = changedAcq.Records;
                }
            }

            this._ignoreUpdateQuestions = false;
        }

        /// <summary>
        /// Opens a TwinCAT IoT file and picks one record. It creates one IotFileSequence per
        /// distinct channel and fills each from the chosen time range before adding it to the pool.
        /// Passing startTime and endTime both as -1 (the defaults) selects the whole first record.
        /// The method returns the created sequences, or null if nothing was loaded.
        /// </summary>
        public List<IotFileSequence> AddIotFileSequence(string path,
            List<string> channelNames,
            long startTime = -1,
            long endTime = -1)
        {

            // If path names an existing file, its directory becomes the reference path; otherwise
            // the path itself is used as the reference.
            string refFilePath = (File.Exists(path)) ? Path.GetDirectoryName(path) : path;

            TcIoTFile file = null;
            try
            {
                var add = false;
                file = new TcIoTFile(refFilePath, false, true, false, true, -1L);
                // All sequences share the cycle time from the header of the first data entry. An
                // empty DataList, or a cycle time of 0 in the divisions below, raises an exception
                // that the catch block turns into a null result.
                uint cycleTime = file.DataList.FirstOrDefault().Data.Header.CycleTime;

                // With the default -1/-1 the first record is taken. Otherwise the record must
                // contain startTime, meaning StartTimestamp <= startTime < EndTimestamp; endTime
                // is not checked against the record.
                var selectedRecord = file.Records.FirstOrDefault(x => (startTime == endTime && startTime == -1) || (x.StartTimestamp <= startTime && x.EndTimestamp > startTime));

                long recordLength = 0;

                long tStart = -1;
                long tEnd = -1;

                if (selectedRecord != null)
                {
                    // True whenever the caller gave an explicit range; only the -1/-1 pair falls
                    // back to the record's own timestamps.
                    if (startTime != endTime || startTime != -1)
                    {
                        tStart = startTime;
                        tEnd = endTime;
                    }
                    else
                    {
                        tStart = selectedRecord.StartTimestamp;
                        tEnd = selectedRecord.EndTimestamp;
                    }

                    // recordLength / cycleTime is the sample count, computed with integer
                    // division. For example, a range of 2,000,000,000 with a cycle time of 10,000
                    // gives 200,000 samples, which is more than 100000, so the question is asked.
                    recordLength = (tEnd - tStart);

                    //check if loading more than 100000 entries
                    if (recordLength / cycleTime > 100000)
                    {
                        // The default answer is No. Only an explicit Yes lets loading continue; No
                        // or a null answer leaves add false and the method returns null.
                        var question = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                            new YesNoQuestion(Resource.Message_Acquisition_ToLongSequenceData_Title,
                            Resource.Message_Acquisition_ToLongSequenceData_Text,
                            "AddToLongSequenceData",
                            StandardAnswers.No)) as StandardAnswer;
                        if (question != null && question.Result == StandardAnswers.Yes)
                        {
                            add = true;
                        }
                    }
                    else
                    {
                        add = true;
                    }
                }

                if (add)
                {
                    var iotFileSequences = new List<IotFileSequence>();
                    // Distinct makes duplicate channel names yield a single sequence.
                    foreach (var channelName in channelNames.Distinct())
                    {
                        var iotFileSequence = new IotFileSequence
                        {
                            RefFilePath = refFilePath,
                            Name = channelName,
                            SymbolName = channelName,
                            SampleTime = cycleTime
                        };
                        iotFileSequences.Add(iotFileSequence);
                    }

                    var addArrayValues = true;
                    // The second question is asked only when the first one was not: the count
                    // based on cycleTime is within 100000, but some sequence with
                    // ForceOversampling exceeds it at its own SampleTime.
                    if (iotFileSequences.Any(x => x.ForceOversampling && recordLength / x.SampleTime > 100000)
                        && recordLength / cycleTime <= 100000)
                    {
                        var question = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                            new YesNoCancelQuestion(Resource.Message_Acquisition_ToLongSequenceData_Title,
                            Resource.Message_ArrayAcquisition_ToLongSequenceData_Text,
                            "AddToLongSequenceArrayData",
                            StandardAnswers.No)) as StandardAnswer;
                        if (question != null)
                        {
                            // Yes keeps the oversampled sequences and No drops them. Cancel adds
                            // nothing at all. A null answer leaves addArrayValues true.
                            switch (question.Result)
                            {
                                case StandardAnswers.Yes:
                                    addArrayValues = true;
                                    break;
                                case StandardAnswers.No:
                                    addArrayValues = false;
                                    break;
                                case StandardAnswers.Cancel:
                                    add = false;
                                    break;
                            }
                        }
                    }

                    if (add)
                    {
                        foreach (var iotFileSequence in
                            iotFileSequences.Where(x => !x.ForceOversampling || (x.ForceOversampling && addArrayValues)))
                        {

                            // Data for tStart..tEnd is loaded into each sequence before it joins
                            // the pool.
                            iotFileSequence.AddFromTimeRange(tStart, tEnd);
                            this.AddMember(iotFileSequence);
                        }

                    }

                    // Uses the same filter as the loop above. After Cancel, the returned sequences
                    // were created but not added to the pool.
                    return iotFileSequences.Where(x => !x.ForceOversampling || (x.ForceOversampling && addArrayValues)).ToList();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // The IoT file is disposed on every path, including after an exception or an early
                // return.
                if (file != null)
                {
                    file.Dispose();
                }
            }

            // Reached when no record matched, the user declined, or an exception was swallowed.
            return null;
        }

        /// <summary>
        /// Adds a csv sequence.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="channelNames">The channel names.</param>
        private void addCSVSequence(string path, List<string> channelNames)
        {
            // Reads a comma-separated file whose first line holds the column names. Each requested
            // channel found in that header becomes a REAL64 CustomSequence filled from its column.
            // Channels missing from the header are ignored, and an empty file adds nothing.
            List<CustomSequence> csvSeqs = new List<CustomSequence>();
            // Load the csv file for variable extraction
            using (var e = File.ReadLines(path).GetEnumerator())
            {
                //load header row
                if (e.MoveNext())
                {
                    // Fields are split on plain commas, so a quoted value that contains a comma is
                    // split as well.
                    string[] symbolNames = e.Current.Split(',');

                    // trim symbol names
                    for (int i = 0; i < symbolNames.Length; i++)
                    {
                        symbolNames[i] = symbolNames[i].Trim();
                    }

                    Dictionary<CustomSequence, List<object>> elements = new Dictionary<CustomSequence, List<object>>();
                    // Array.IndexOf returns the first match, so when a header repeats a name, that
                    // channel reads the first such column.
                    Dictionary<CustomSequence, int> elementPos = new Dictionary<CustomSequence, int>(); //used to save position of a csv column of a symbol

                    foreach (string channelName in channelNames.Where(x => symbolNames.Contains(x)))
                    {

                        CustomSequence csvSeq = new CustomSequence();
                        csvSeq.SampleTime = 10000; // necessary to set to enable write access
                        csvSeq.Name = channelName;
                        csvSeq.DataType = Scope2DataType.REAL64;
                        csvSeqs.Add(csvSeq);

                        elements.Add(csvSeq, new List<object>());
                        elementPos.Add(csvSeq, Array.IndexOf(symbolNames, channelName));
                    }

                    //load data rows
                    int lineCounter = 0;
                    bool openQuestion = false;
                    // Reads at most 100000 data rows. For example, once row 100000 has been read,
                    // lineCounter is 100000; if another row exists, the question is flagged and
                    // reading stops. A file with exactly 100000 data rows therefore never asks,
                    // and answering Yes still loads only the first 100000 rows.
                    while ((e.MoveNext()))
                    {
                        //check if loading more than 100000 entries
                        if (lineCounter >= 100000)
                        {
                            openQuestion = true;
                            break;
                        }

                        string[] values = e.Current.Split(',');

                        foreach (CustomSequence cSeq in csvSeqs)
                        {
                            // Rows too short to reach a column skip that value, so sequences from
                            // the same file can end up with different lengths.
                            if (values.Length > elementPos[cSeq])
                            {
                                double elementValue;
                                // Parsing uses the invariant culture, so '.' is the decimal
                                // separator. A cell that fails to parse adds 0.0, because TryParse
                                // leaves elementValue at 0.
                                double.TryParse(values[elementPos[cSeq]], NumberStyles.Any, CultureInfo.InvariantCulture, out elementValue);
                                elements[cSeq].Add(elementValue);
                            }
                        }
                        lineCounter++;
                    }

                    if (openQuestion)
                    {
                        // The default answer here is Yes. Only an explicit No discards the data; a
                        // null answer keeps the truncated rows.
                        var question = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                            new YesNoQuestion(Resource.Message_Acquisition_ToLongSequenceData_Title,
                            Resource.Message_Acquisition_ToLongSequenceData_Text,
                            "AddToLongSequenceData",
                            StandardAnswers.Yes)) as StandardAnswer;
                        if (question != null && question.Result == StandardAnswers.No)
                        {
                            return;
                        }
                    }


                    // Each sequence receives its data before it is added as a member.
                    foreach (CustomSequence cSeq in csvSeqs)
                    {
                        cSeq.AddData(elements[cSeq]);
                    }

                    foreach (CustomSequence cSeq in csvSeqs)
                    {
                        this.AddMember(cSeq);
                    }
                }
            }
        }

        /// <summary>
        /// adds a sequence to the datapool
        /// </summary>
        /// <param name="sequenceSources">sequence sources
        /// <list type="table">
        /// <list type="item"> - first content 'string    path': path to source file</list>
        /// <list type="item"> - second content 'string[]  channelNames': selected entries from the data file</list>
        /// </list>
        /// </param>
        internal void addSequence(object[] sequenceSources)
        {
            // sequenceSources[0] is the file path and sequenceSources[1] the List<string> of
            // channel names, as the LoadSequence menu command passes them. The channel list must
            // be present, because its Count is read unconditionally below.
            string filepath = string.Empty;
            List<string> channelNames = null;

            if (sequenceSources.Length > 0)
            {
                if (sequenceSources[0] is string)
                {
                    filepath = sequenceSources[0] as string;
                }
            }
            if (sequenceSources.Length > 1)
            {
                if (sequenceSources[1] is List<string>)
                {
                    channelNames = sequenceSources[1] as List<string>;
                }
            }

            // The non-short-circuit & evaluates both operands. The extension match is exact and
            // case-sensitive, so only lower-case ".tas" and ".csv" are handled and other files are
            // ignored.
            if ((channelNames.Count > 0) & File.Exists(filepath))
            {
                string extension = Path.GetExtension(filepath);
                switch (extension)
                {
                    case ".tas": this.AddIotFileSequence(filepath, channelNames);
                        break;
                    case ".csv": this.addCSVSequence(filepath, channelNames);
                        break;
                }
            }
        }

        /// <summary>
        /// ToArray collects the unused members before removal, so the sub-member collection is not
        /// changed while it is being enumerated, and everything is removed in one RemoveMemberRange
        /// call.
        /// </summary>
        private void _RemoveUnusedAcquisitions(IEnumerable<Acquisition> acquisitions)
        {
            // Can be null if scope settings are loaded. It is set in initialize of the app.
            if (this.IsAcquisitionUsed != null)
            {
                this.RemoveMemberRange(acquisitions.Where(x => !this.IsAcquisitionUsed(x)).ToArray());
            }
        }

        /// <summary>
        /// Matches each acquisition to the one with the same Guid in the given pool and copies its
        /// handle information. If no acquisition in the other pool has that Guid,
        /// CopyHandleInformation receives null.
        /// </summary>
        internal void UpdateAcquisitionHandles(DataPool dataPool)
        {
            if (dataPool != null)
            {
                using (var acqs = this.GetSubMember<Acquisition>().GetEnumerator())
                {
                    while (acqs.MoveNext())
                    {
                        Acquisition acq = acqs.Current;
                        var acqNew = dataPool.FirstOrDefault<Acquisition>(x => x.Guid == acq.Guid);

                        acq.CopyHandleInformation(acqNew);
                    }
                }
            }
        }

        /// <summary>
        /// Resets FileHandle to 0 on every acquisition, sequences included.
        /// </summary>
        internal void ClearFileHandle()
        {
            foreach (var acq in this.subMember.OfType<Acquisition>())
            {
                acq.FileHandle = 0;
            }
        }

        /// <summary>
        /// Checks the enable state of clean up.
        /// </summary>
        /// <returns>True if CleanUp is usefull.</returns>
        internal bool CheckEnableStateOfCleanUp()
        {
            // Decides whether the cleanup menu entry is enabled. In Record or SVDX states only
            // unused sequences count; in all other states unused acquisitions do.
            if (IsScopeStateCleanUpSequencesOnly)
            {
                return this.ContainsUnUsedSequences();
            }
            return this.ContainsUnusedAcquisitions();
        }

        internal bool ContainsUnusedAcquisitions()
        {
            return this.IsAcquisitionUsed != null && this.Any<Acquisition>(x => !this.IsAcquisitionUsed(x));
        }

        internal bool ContainsUnUsedSequences()
        {
            return this.IsAcquisitionUsed != null && this.Any<Sequence>(x => !this.IsAcquisitionUsed(x));
        }

        internal IEnumerable<SavedExternalInformation> CollectFilledExternalImageInformations()
        {
            foreach (var histImgAcq in this.GetSubMember<Acquisition>(x => x.DataType.IsImage() && x.SaveOption == SaveOption.IncludeDataInSVDX))
            {
                foreach (var externalInfo in histImgAcq.GetSubMember<SavedExternalInformation>(x => !string.IsNullOrWhiteSpace(x.ExternalFilePath)))
                {
                    yield return externalInfo;
                }
            }
        }

        public Acquisition AcquisitionByGuid(Guid guid)
        {
            // Guid.Empty returns null at once instead of matching an acquisition that has an empty
            // Guid.
            return guid != Guid.Empty ? this.FirstOrDefault<Acquisition>(x => x.Guid == guid) : null;
        }

        public bool FindAcquistionWithSameTarget(Acquisition compareAcquistion, out Acquisition acquisition)
        {
            // Returns whether a match was found; the first acquisition with the same target is
            // delivered through the out parameter.
            return this.Find<Acquisition>(x => x.HasSameTarget(compareAcquistion), out acquisition);
        }

        /// <summary>
        /// Finds the acquisition with the target given in the current project.
        /// </summary>
        /// <param name="compareAcquisition">The compare acquisition.</param>
        /// <returns>Pointer to project acquisition or null if not exist.</returns>
        public Acquisition AcquisitionWithSameTarget(Acquisition compareAcquisition)
        {
            // Only the first acquisition with a matching target is returned.
            return this.FirstOrDefault<Acquisition>(x => x.HasSameTarget(compareAcquisition));
        }

        /// <summary>
        /// Plain acquisitions are removed only outside the sequences-only states, and only if
        /// TryDisconnect succeeds. In every other case, including a failed disconnect, only unused
        /// sequences are removed.
        /// </summary>
        public void RemoveUnusedAcquisitions()
        {
            if (this.IsScopeStateCleanUpSequencesOnly == false && this.TryDisconnect())
            {
                this._RemoveUnusedAcquisitions(this.GetSubMember<Acquisition>());
            }
            else
            {
                this._RemoveUnusedAcquisitions(this.GetSubMember<Sequence>());
            }
        }


        /// <summary>
        /// A constant hash keeps GetHashCode consistent with Equals, which compares contents rather
        /// than references; every DataPool falls into the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Creates the icon.
        /// </summary>
        protected override void CreateIcon()
        {
            // The icon is created from a native handle and cloned, and then the native handle is
            // destroyed, so only the managed clone stays alive and the handle does not leak.
            Icon img = Icon.FromHandle(Resource.DataPool1.GetHicon());
            this.Icon = (Icon)img.Clone();
            IconHelper.DestroyIcon(img.Handle);
        }

        /// <summary>
        /// Gets the commands.
        /// </summary>
        /// <returns></returns>
        public override MenuCommand[] GetCommands()
        {
            // The enabled states are evaluated when the menu is built. New ADS and OPC
            // acquisitions require a disconnectable scope state, and cleanup uses
            // CheckEnableStateOfCleanUp. LoadSequence expects the object[] layout that addSequence
            // reads.
            List<MenuCommand> tmpCommands = new List<MenuCommand>(base.GetCommands())
            {
                new MenuCommand("NewAdsAcquisition", o => this.AddMember(new AdsAcquisition()), this.ScopeState.IsDisconnectable(), true, false),
                new MenuCommand("NewOPCAcquisition", o => this.AddMember(new OpcAcquisition()), this.ScopeState.IsDisconnectable(), true, false),
                new MenuCommand("LoadSequence", o => this.addSequence(o as object[])),
                new MenuCommand("NewSequence", o => { }),
                new MenuCommand("RemoveUnusedAcquisitions", o => this.RemoveUnusedAcquisitions(), this.CheckEnableStateOfCleanUp(), true, false),
                new MenuCommand("ApplyFullSymbolName", o => { }, true, true, false),

                new MenuCommand("AddComment", o =>
                    {
                        // The new comment receives focus right after it is added.
                        var newComment = this.AddComment();
                        FocusHelper.RaiseFocus(this, newComment);
                    }),
                new MenuCommand("AddTemplateComment", o =>
                {
                    var newComment = this.AddTemplateComment(o as string);
                    // AddTemplateComment can return null, for example when no template matches;
                    // focus is raised only for a comment that was actually created.
                    if (newComment != null)
                    {
                        FocusHelper.RaiseFocus(this, newComment);
                    }
                })
            };
            return tmpCommands.ToArray();
        }

        /// <summary>
        /// Prepaires the interaction.
        /// </summary>
        /// <param name="Element">The element.</param>
        /// <param name="KeyState">State of the key.</param>
        /// <returns></returns>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            // Decides how an incoming element may be dropped or pasted onto the pool, and denies
            // every element while an import is still being processed. Strings go to
            // InteractionHelper. Sequences are always moved (Cut). Other acquisitions are moved
            // only in a disconnectable state. Anything else is denied. Sequence is tested before
            // Acquisition because AddMember and RemoveMember treat sequences as a kind of
            // acquisition.
            if (Element is string)
            {
                if (this.ScopeState == ScopeViewState.WaitForImportingProcessingEnds)
                    return InteractionType.Denied;

                return InteractionHelper.CopyIfTBStringDisconnectable((string)Element, this);
            }
            else if (Element is Sequence)
            {
                if (this.ScopeState == ScopeViewState.WaitForImportingProcessingEnds)
                    return InteractionType.Denied;

                return InteractionType.Cut;
            }
            else if (Element is Acquisition)
            {
                if (this.ScopeState == ScopeViewState.WaitForImportingProcessingEnds)
                    return InteractionType.Denied;

                // outord should only be move to another namespace
                // so respect this special element
                if (Element is AnalyticsOutAcquisition && ((Acquisition)Element).Namespace != this.Namespace)
                {
                    // An AnalyticsOutAcquisition may only be moved within its own namespace, so an
                    // instance from another namespace is refused.
                    return InteractionType.Denied;
                }

                if (InteractionHelper.IsDisconnectableState(this))
                    return InteractionType.Cut;
            }

            return InteractionType.Denied;
        }

        /// <summary>
        /// Copies the specified elements.
        /// </summary>
        /// <param name="Elements">The elements.</param>
        /// <param name="UseOneParent">if set to <c>true</c> [use one parent].</param>
        /// <param name="SortPriority">The sort priority.</param>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            // Acquisitions are cloned, so the originals remain with their source. Strings are
            // parsed as acquisition XML. The method returns after the first string element, so any
            // elements after it are not processed. A failed TryDisconnect for an acquisition also
            // stops all remaining elements.
            foreach (var element in Elements)
            {
                if (element is string)
                {
                    //allow an operation on the underlying xml tree (e.g. adding acq elements to scope without ui)
                    if (!this.TryDisconnect()) return;

                    List<Acquisition> acqs = null;
                    try
                    {
                        // try to create acquisitions from each item
                        acqs = Acquisition.AcquisitionsFromXml((string)element, false);
                    }
                    catch (Exception r)
                    {
                        // A parse error goes to Errorhandler and leaves acqs null, so nothing is
                        // added for this string.
                        this.Errorhandler(r);
                    }
                    // TryDisconnect is checked again right before adding the parsed acquisitions.
                    if (acqs != null && acqs.Count > 0 && this.TryDisconnect())
                    {
                        this.AddMemberRange(acqs.ToArray());
                    }

                    return;
                }

                if (element is Sequence)
                {
                    // Sequences are cloned and added without disconnecting, because AddMember does
                    // not disconnect for sequences.
                    this.AddMember((Acquisition)((Sequence)element).Clone());
                }
                else if (element is Acquisition)
                {
                    //allow an operation on the underlying xml tree (e.g. adding acq elements to scope without ui)
                    if (!this.TryDisconnect()) return;

                    this.AddMember((Acquisition)((Acquisition)element).Clone());

                }
            }
        }

        /// <summary>
        /// Updates the property attributes.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Makes the Name property visible in the property view.
            this.SetBrowsable(true, new[] { "Name" });
        }

        /// <summary>
        /// Adds a measurement member.
        /// </summary>
        /// <param name="add">The measurement member.</param>
        public override void AddMember(MeasurementMemberBase add)
        {
            // Only acquisitions that are not sequences require a disconnect. If it fails, the add
            // is silently dropped. Comments and sequences are added directly.
            if (add is Acquisition && !(add is Sequence))
            {
                //allow an operation on the underlying xml tree (e.g. adding acq elements to scope without ui)
                if (!this.TryDisconnect())
                    return;
            }

            base.AddMember(add);
        }

        /// <summary>
        /// Adds a measurement member range.
        /// </summary>
        /// <param name="add">The measurement member list.</param>
        public override void AddMemberRange(MeasurementMemberBase[] add)
        {
            // When adding acquisition we become disconnected
            if (add.Any(x => x is Acquisition))
            {
                //allow an operation on the underlying xml tree (e.g. adding acq elements to scope without ui)
                if (!this.TryDisconnect())
                    return;
            }

            // Unlike AddMember, this method tries to disconnect when any acquisition is in the
            // range, sequences included, and drops the whole range if that fails.
            base.AddMemberRange(add);
        }

        /// <summary>
        /// _s the add member.
        /// </summary>
        /// <param name="add">The add.</param>
        /// <exception cref="WrongChildTypeException">if type not supported</exception>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // The pool accepts only acquisitions (sequences included), comments and comment
            // groups; any other type throws.
            if (!(add is Acquisition || add is Comment || add is CommentGroup))
            {
                throw new WrongChildTypeException(this, add);
            }

            try
            {

                base._AddMember(add);
            }
            catch (InvalidMemberException)
            {
                // If the base rejects the member as invalid, a clone of it is added instead.
                base._AddMember((MeasurementMemberBase)add.Clone());
            }
        }

        /// <summary>
        /// Called when [sub member added].
        /// </summary>
        /// <param name="Added">The added.</param>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            // Each of the four historical types is subscribed to its own RecordsChanged handler.
            // For these types the early return skips base.OnSubMemberAdded; all other members go
            // to the base.
            if (Added is MqttAcquisition)
            {
                ((MqttAcquisition)Added).RecordsChanged += this.Acq_MqttRecordsChanged;
                return;
            }
            else if (Added is IotFileAcquisition)
            {
                ((IotFileAcquisition)Added).RecordsChanged += this.Acq_IotFileRecordsChanged;
                return;
            }
            else if (Added is DbAcquisition)
            {
                ((DbAcquisition)Added).RecordsChanged += this.Acq_DbRecordsChanged;
                return;
            }
            else if (Added is SvdxAcquisition)
            {
                ((SvdxAcquisition)Added).RecordsChanged += this.Acq_SVDXRecordsChanged;
                return;
            }

            base.OnSubMemberAdded(Added);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {

            try
            {
                // Two pools are equal when they contain the same number of acquisitions and each
                // pair, taken in enumeration order, has the same target. For example, {a,b}
                // compared with {a,b,c} fails because acqOther still has an element after the
                // loop. Any exception during the comparison yields false.
                DataPool dp = obj as DataPool;

                if (dp == null)
                {
                    return false;
                }

                // The same instance is equal without walking its members.
                if (dp == this)
                {
                    return true;
                }

                using (var acqThis = this.GetSubMember<Acquisition>().GetEnumerator())
                using (var acqOther = dp.GetSubMember<Acquisition>().GetEnumerator())
                {
                    while (acqThis.MoveNext())
                    {
                        if (!acqOther.MoveNext())
                        {
                            return false;
                        }

                        if (!acqThis.Current.HasSameTarget(acqOther.Current))
                        {
                            return false;
                        }
                    }

                    if (acqOther.MoveNext())
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes a measurement member.
        /// </summary>
        /// <param name="rem">The measurement member.</param>
        public override void RemoveMember(MeasurementMemberBase rem)
        {
            // Mirrors AddMember: only acquisitions that are not sequences require a disconnect,
            // and the removal is dropped if it fails.
            if (!(rem is Sequence) && rem is Acquisition)
            {
                //allow an operation on the underlying xml tree (e.g. adding acq elements to scope without ui)
                if (!this.TryDisconnect())
                    return;
            }

            base.RemoveMember(rem);
        }

        /// <summary>
        /// Removes a measurement member.
        /// </summary>
        /// <param name="rem">The measurement member list.</param>
        public override void RemoveMemberRange(MeasurementMemberBase[] rem)
        {
            // Sequences are excluded here, so a range made up only of sequences and comments is
            // removed without disconnecting.
            if (rem.Any(x => x is Acquisition && !(x is Sequence)))
            {
                //allow an operation on the underlying xml tree (e.g. adding acq elements to scope without ui)
                if (!this.TryDisconnect())
                    return;
            }

            base.RemoveMemberRange(rem);
        }

        /// <summary>
        /// Called when [sub member removed].
        /// </summary>
        /// <param name="Removed">The removed.</param>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            // Removes the RecordsChanged subscription made in OnSubMemberAdded. A removed sequence
            // also deletes its data files. In these cases base.OnSubMemberRemoved is not called.
            if (Removed is MqttAcquisition)
            {
                ((MqttAcquisition)Removed).RecordsChanged -= this.Acq_MqttRecordsChanged;
                return;
            }
            else if (Removed is IotFileAcquisition)
            {
                ((IotFileAcquisition)Removed).RecordsChanged -= this.Acq_IotFileRecordsChanged;
                return;
            }
            else if (Removed is DbAcquisition)
            {
                ((DbAcquisition)Removed).RecordsChanged -= this.Acq_DbRecordsChanged;
                return;
            }
            else if (Removed is SvdxAcquisition)
            {
                ((SvdxAcquisition)Removed).RecordsChanged -= this.Acq_SVDXRecordsChanged;
                return;
            }
            else if (Removed is Sequence)
            {
                ((Sequence)Removed).DeleteDataFiles();
                return;
            }

            base.OnSubMemberRemoved(Removed);
        }

        /// <summary>
        /// All four typed handlers forward to Acq_HistRecordsChanged, which picks the question text
        /// from the sender's type.
        /// </summary>
        private void Acq_MqttRecordsChanged(object sender, System.EventArgs e)
        {
            this.Acq_HistRecordsChanged(sender);
        }

        private void Acq_IotFileRecordsChanged(object sender, System.EventArgs e)
        {
            this.Acq_HistRecordsChanged(sender);
        }

        private void Acq_DbRecordsChanged(object sender, System.EventArgs e)
        {
            this.Acq_HistRecordsChanged(sender);
        }

        private void Acq_SVDXRecordsChanged(object sender, System.EventArgs e)
        {
            this.Acq_HistRecordsChanged(sender);
        }

        /// <summary>
        /// Runs only when another acquisition in the sender's target group holds different records.
        /// If propagation is already in progress, or the sender has UpdateOtherAcq set, the records
        /// are copied without asking. Otherwise the user is asked with a type-specific question
        /// whose default answer is No.
        /// </summary>
        private void Acq_HistRecordsChanged(object sender)
        {
            if (this.ScopeHasHistoricalAcqWithSameTargetGroup((HistoricalAcquisition)sender))
            {
                if (!this._ignoreUpdateQuestions && !((HistoricalAcquisition)sender).UpdateOtherAcq)
                {
                    YesNoQuestion recordsQuestion;
                    if (sender is MqttAcquisition)
                    {
                        recordsQuestion = new YesNoQuestion(Resource.Message_Acquisition_MqttRecords_Caption,
                            Resource.Message_Acquisition_MqttRecords_Text,
                            "MqttSetTimeRanges",
                            StandardAnswers.No);
                    }
                    else if (sender is IotFileAcquisition)
                    {
                        recordsQuestion = new YesNoQuestion(Resource.Message_Acquisition_IotFileRecords_Caption,
                            Resource.Message_Acquisition_IotFileRecords_Text,
                            "IotSetTimeRanges",
                            StandardAnswers.No);
                    }
                    else if (sender is DbAcquisition)
                    {
                        recordsQuestion = new YesNoQuestion(Resource.Message_Acquisition_DbRecords_Caption,
                            Resource.Message_Acquisition_DbRecords_Text,
                            "DBSetTimeRanges",
                            StandardAnswers.No);
                    }
                    else if (sender is SvdxAcquisition)
                    {
                        recordsQuestion = new YesNoQuestion(Resource.Message_Acquisition_SVDXRecords_Caption,
                            Resource.Message_Acquisition_SVDXRecords_Text,
                            "SVDXSetTimeRanges",
                            StandardAnswers.No);
                    }
                    else
                    {
                        // Only the four subscribed historical types have question texts; any other
                        // sender type throws.
                        throw new NotImplementedException(Resource.DataPool_Acq_HistRecordsChanged_This_historical_acquisition_is_not_supported_);
                    }

                    var question = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(recordsQuestion);
                    // Propagation happens only on an explicit Yes; any other answer, or a null
                    // answer, leaves the other acquisitions unchanged.
                    if (question is StandardAnswer && ((StandardAnswer)question).Result == StandardAnswers.Yes)
                    {
                        this.SetRecordsForAllHistorical((HistoricalAcquisition)sender);
                    }
                }
                else
                {
                    this.SetRecordsForAllHistorical((HistoricalAcquisition)sender);
                }
            }
        }
    }
}
