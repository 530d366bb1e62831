namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// View model of a track curve creator
    /// </summary>
    public class TrackCurveCreatorVM : CurveCreatorVM
    {
        private TrackEditor _editor;
        private CancellationTokenSource _cancelLoad;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrackCurveCreatorVM"/> class.
        /// </summary>
        public TrackCurveCreatorVM()
        {
        }

        #region Load
        /// <summary>
        /// Loads the content of the view model from the track editor
        /// </summary>
        /// <param name="editor">track editor</param>
        [SuppressMessage("Blocker Code Smell", "S3168:\"async\" methods should not return \"void\"", Justification = "It should only be called from the user interface to load the content automatically")]
        internal async void LoadFromEditor(TrackEditor editor)
        {
            // The method is async void, so every exception is caught here and shown as a message
            // instead of escaping to the caller.
            try
            {
                // Loading stays true for the whole load, including the background caching, and is
                // reset in finally even on failure.
                Loading = true;
                _editor = editor;
                if(editor != null)
                {
                    // load top level project
                    var scopeProject = new DataScoutProject();
                    scopeProject.SuppressMessages = true;
                    // The curves' sequences join the project's data pool, which Export reads.
                    scopeProject.AddMember(new DataPool());

                    // load top level chart
                    var chart = new YIFusionChart();
                    chart.EnabledSpacingFunction = false;
                    scopeProject.AddMember(chart);

                    // axis for all channels
                    var axis = new FusionAxisGroup();
                    chart.AddMember(axis);

                    // first load all sequences.
                    List<TrackSequence> sequences = new List<TrackSequence>();
                    List<BaseTrack> tracks = new List<BaseTrack>();
                    foreach(var track in editor.SubTracks)
                    {
                        LoadSequencesFromEditor(track, editor, ref tracks, ref sequences);
                    }

                    // add all sequences as a channel
                    foreach(var seq in sequences)
                    {
                        // load the channel
                        FusionChannel channel = new FusionChannel();
                        var interpreter = new AcquisitionInterpreter();
                        interpreter.Acquisition = seq;
                        channel.AddMember(interpreter);

                        // add the channel to the axis object
                        axis.AddMember(channel);

                        // change the color of the channel, if there is a track graph
                        if(seq is MultiTrackSequence multitrackSeq)
                        {
                            // Multi track curves take the colour of their variable. Other curves
                            // take the colour of the first graph of their track.
                            if(multitrackSeq.ReferenceVariable is DisplayVariable variable)
                            {
                                channel.DisplayColor = variable.DrawColor;
                                // Marks and fill get the same colour as the line, so the series
                                // keeps one colour throughout.
                                var style = channel.Style.SubMember.OfType<SeriesStyle>().FirstOrDefault();
                                if(style != null)
                                {
                                    style.MarkColor = variable.DrawColor;
                                    style.FillColor = variable.DrawColor;
                                }
                            }
                        }
                        else
                        {
                            var graph = seq.Reference?.Graphs.FirstOrDefault();
                            if(graph != null)
                            {
                                channel.DisplayColor = graph.DrawColor;
                                var style = channel.Style.SubMember.OfType<SeriesStyle>().FirstOrDefault();
                                if(style != null)
                                {
                                    style.MarkColor = graph.DrawColor;
                                    style.FillColor = graph.DrawColor;
                                }
                            }
                        }
                    }

                    // Gives the chart its style, which its view reads (as a record validates its charts).
                    chart.Validate();

                    // load project
                    Project = scopeProject;

                    // load chart panel
                    var chartPanel = new ChartPanel(chart, ScopeUserSettings.Instance.GeneralOptions.GraphicLibrary, null);

                    // cache all the data and replace the data in the editor cache
                    await UpdateData(tracks, sequences);

                    // show chart panel
                    ChartPanel = chartPanel;
                }
            }
            catch(Exception ex)
            {
                RaiseMessage(ex.Message, ControlBaseModels.MessageType.Error, false);
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Loads all sequences in the given <paramref name="track"/> recursivly.
        /// </summary>
        /// <param name="track">top level track</param>
        /// <param name="editor">track editor to filter the tracks out, which do not have any data in the selection</param>
        /// <param name="tracks">list of all tracks</param>
        /// <param name="sequences">list of sequences</param>
        private void LoadSequencesFromEditor(BaseTrack track, TrackEditor editor, ref List<BaseTrack> tracks, ref List<TrackSequence> sequences)
        {
            // get all graphs from the current track
            if(track.ChartVisible && track.ContainsDataAt(editor.SelectionStart, editor.SelectionEnd))
            {
                if(track is MultiTrack multiTrack)
                {
                    // do not support multi track with string variables
                    if(!multiTrack.ContainsStringVariable())
                    {
                        // load sequences from a variable hirarchy, where each variable gets a own track sequence   
                        LoadSequencesFromEditor(multiTrack.TrackVariables, multiTrack, editor, ref sequences);

                        // parent track is also a track, which is used
                        tracks.Add(track);
                    }
                }
                else if(track is SingleTrack singleTrack)
                {
                    // no time tracks ind it dependeded on the embedded axis
                    if(!(singleTrack is TimeTrack))
                    {
                        // do not support string variables
                        if(singleTrack.DataType?.SystemType != TypeCode.String)
                        {
                            // convert single track to a track sequence
                            TrackSequence sequence = new TrackSequence(track);
                            sequences.Add(sequence);

                            // passed track
                            tracks.Add(track);
                        }
                    }
                }
                else if(track is ArrayTrack arrayTrack)
                {
                    // do not support string variables
                    if(arrayTrack.BaseType?.SystemType != TypeCode.String)
                    {
                        // go trough each index and make a own track sequence (at least try because at run-time omly 10k samples are possible
                        for(int index = 0; index < arrayTrack.ArrayLength; index++)
                        {
                            // convert single track to a track sequence
                            ArrayTrackSequence sequence = new ArrayTrackSequence(arrayTrack, index);
                            sequences.Add(sequence);

                            // passed track
                            tracks.Add(track);

                        }
                    }
                }
            }

            // get all graphs from child tracks
            foreach(var subTrack in track.SubTracks)
            {
                LoadSequencesFromEditor(subTrack, editor, ref tracks, ref sequences);
            }
        }

        /// <summary>
        /// Loads all sequences in the given <paramref name="variables"/> recursivly.
        /// </summary>
        /// <param name="variables">list of variables</param>
        /// <param name="track">multi track, where every variable gets a own track sequence</param>
        /// <param name="editor">editor to pass each track sequence</param>
        /// <param name="sequences">list of sequences</param>
        private void LoadSequencesFromEditor(IEnumerable<Variable> variables, MultiTrack track, TrackEditor editor, ref List<TrackSequence> sequences)
        {
            // iterate trough all variables
            foreach(var variable in variables)
            {
                if(variable is ContainerVariable cont)
                {
                    // pass subvariables
                    LoadSequencesFromEditor(cont.SubVariables, track, editor, ref sequences);
                }
                else if(variable.DataType?.SystemType != TypeCode.String)
                {
                    // do not support string variables

                    // convert track to a track sequence and add to the list
                    MultiTrackSequence sequence = new MultiTrackSequence(track, variable);
                    sequences.Add(sequence);
                }
            }
        }
        #endregion

        #region Cache

        /// <summary>
        /// Loads the tracks data into the memory
        /// </summary>
        /// <param name="tracks">all tracks</param>
        /// <param name="sequences">all sequences (extended track)</param>
        private async Task UpdateData(List<BaseTrack> tracks, List<TrackSequence> sequences)
        {
            try
            {
                _cancelLoad = new CancellationTokenSource();

                // load data from all tracks into the memory and update the data provider of the track editor
                while(tracks.Count > 0)
                {
                    // finds all equal tracks (with the same input)
                    List<BaseTrack> sameInputs = new List<BaseTrack>();

                    // take next track
                    var track = tracks.First();
                    // Take the track out before comparing, so it is never compared with itself.
                    // Tracks found to share its input are removed at the end of the pass, so one
                    // read loads them all.
                    tracks.Remove(track);
                    if(track.DataElements.Count > 0)
                    {
                        sameInputs.Add(track);
                        // find all equal tracks
                        foreach(var t in tracks)
                        {
                            // A track only counts as having the same input if it has as many data
                            // elements as the current track and each element of the current track
                            // has one with the same time line in it. One element without a match
                            // stops the inner loop and leaves equal false.
                            if(t.DataElements.Count == track.DataElements.Count)
                            {
                                // default equal
                                bool equal = false;
                                foreach(var data in track.DataElements)
                                {
                                    if(t.DataElements.Any(x => x.SameTimeLine(data)))
                                    {
                                        // if same data element was found continue with next
                                        equal = true;
                                    }
                                    else
                                    {
                                        // else it is not always true
                                        equal = false;
                                        break;
                                    }
                                }
                                // add to same inputs
                                if(equal)
                                {
                                    sameInputs.Add(t);
                                }
                            }
                        }

                        Dictionary<DataElement, VariableContainer> elements = new Dictionary<DataElement, VariableContainer>();
                        foreach(DataElement dataElement in track.DataElements)
                        {
                            VariableContainer elementVariables = new VariableContainer();

                            foreach(var sameTrack in sameInputs)
                            {
                                if(sameTrack is MultiTrack mt)
                                {
                                    var graphs = sequences.OfType<MultiTrackSequence>().Where(x => x.Reference == mt).ToList();
                                    // The element of the matching track is looked up by start
                                    // position. First throws if that track has no element starting
                                    // where the current element starts.
                                    foreach(var variable in sameTrack.DataElements.First(x => x.TrackStartPosition == dataElement.TrackStartPosition).Variables)
                                    {
                                        LinkVariables(ref graphs, variable, ref elementVariables);
                                    }
                                }
                                else if(sameTrack is ArrayTrack at)
                                {
                                    var graphs = sequences.OfType<ArrayTrackSequence>().Where(x => x.Reference == at).ToList();
                                    foreach(var variable in sameTrack.DataElements.First(x => x.TrackStartPosition == dataElement.TrackStartPosition).Variables)
                                    {
                                        if(variable is ArrayVariable arrVar)
                                        {
                                            foreach(var seq in graphs)
                                            {
                                                // Each index sequence gets its own index variable
                                                // cut out of the array variable, so one array read
                                                // feeds every index curve.
                                                elementVariables.AddVariable(arrVar.CreateIndexVariable(seq.ReferenceIndex), seq);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // add the variable and its sequences
                                    var seq = sequences.FirstOrDefault(x => x.Reference == sameTrack);
                                    foreach(var variable in sameTrack.DataElements.First(x => x.TrackStartPosition == dataElement.TrackStartPosition).Variables)
                                    {
                                        elementVariables.AddVariable(variable, seq);
                                    }
                                }
                            }

                            // finish element
                            elements.Add(dataElement, elementVariables);
                        }

                        // call data provider to load the data into memory, but only for the selection
                        foreach(var element in elements)
                        {
                            var startTime = _editor.StartTime;
                            var elementStart = element.Key.TrackStartPosition;
                            var cycleTime = _editor.CycleTime;

                            // The data provider fills this collection while the loop below
                            // consumes it. The loop ends once adding is marked complete and the
                            // collection is empty, or when loading is cancelled.
                            BlockingCollection<MultiValueSample> values = new BlockingCollection<MultiValueSample>();
                            Task getDataTask = element.Key.GetFullDataAsync(values, element.Value.Variables, _editor.SelectionStart,
                                _editor.SelectionEnd, _cancelLoad.Token);

                            // load all the values
                            await Task.Run(() =>
                            {
                                try
                                {
                                    while(!_cancelLoad.Token.IsCancellationRequested && !values.IsCompleted)
                                    {
                                        // This waits up to int.MaxValue milliseconds for a sample.
                                        // A false result means nothing more will arrive, so the
                                        // loop stops.
                                        if(values.TryTake(out var value, int.MaxValue, _cancelLoad.Token))
                                        {
                                            foreach(var variableValue in value.Values)
                                            {
                                                // Samples are keyed by variable name. The names must
                                                // match those stored by AddVariable for this
                                                // element, and one value is cached into every
                                                // sequence linked to that name.
                                                foreach(TrackSequence trackSequence in element.Value.VariableElements[variableValue.Key])
                                                {
                                                    trackSequence.CacheSample(variableValue.Value);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch(OperationCanceledException)
                                {

                                }

                                // Every sequence is flushed after each element, not only the ones
                                // of this element. The end is clamped to the track's sample count:
                                // with SampleCount 800 and SelectionEnd 1000, samples 0..800 are
                                // flushed for a selection starting at 0.
                                foreach(var sequence in sequences)
                                {
                                    sequence.FlushSamples(_editor.SelectionStart, Math.Min(sequence.Reference.SampleCount, _editor.SelectionEnd));
                                }
                            });

                            // make sure the task is finished
                            await Task.WhenAll(getDataTask).ConfigureAwait(true);

                            // exit
                            if(_cancelLoad.Token.IsCancellationRequested)
                            {
                                // Cancellation, for example from Export or Dispose, stops the
                                // remaining elements of this track.
                                break;
                            }
                        }
                    }

                    // exit
                    if(_cancelLoad.Token.IsCancellationRequested)
                    {
                        // Also stop the outer loop, so the remaining tracks are not loaded after a
                        // cancellation.
                        break;
                    }

                    // remove the equal tracks
                    foreach(var track3 in sameInputs)
                    {
                        // Only one occurrence is removed per entry, and only if it is still in the
                        // list.
                        if(tracks.Contains(track3))
                        {
                            tracks.Remove(track3);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                RaiseMessage(ex.Message, ControlBaseModels.MessageType.Error, false);
            }
            finally
            {
                // The source is disposed and cleared in every case, so a later Cancel through the
                // null check does nothing once loading is over.
                _cancelLoad.Dispose();
                _cancelLoad = null;
            }
        }

        /// <summary>
        /// Asigns a given variable of a multi track to a conntaier var and the sequences
        /// i.e. MultiTrack<X>.Var <==> TrackSequence(Var) x Times
        /// </summary>
        /// <param name="graphs">all sequences of the multi track</param>
        /// <param name="variable">the variable of the tracks elements</param>
        /// <param name="elementVariables">the container to store the matching variables and sequences</param>
        private void LinkVariables(ref List<MultiTrackSequence> graphs, Variable variable, ref VariableContainer elementVariables)
        {
            // Match by SimilarContains rather than identity, because the element variables are
            // different objects from the variables the sequences were built from.
            var sequence = graphs.FirstOrDefault(x => x.ReferenceVariable.SimilarContains(variable));
            if(sequence != null)
            {
                elementVariables.AddVariable(variable, sequence);
                // Remove the matched sequence so that the next variable, even with a similar name,
                // links to a different sequence. Each multi track sequence is fed by at most one
                // variable per element.
                graphs.Remove(sequence);
            }

            // match all sub elements
            if(variable is ContainerVariable cont)
            {
                foreach(var child in cont.SubVariables)
                {
                    LinkVariables(ref graphs, child, ref elementVariables);
                }
            }
        }

        #endregion

        /// <summary>
        /// Exports the curve
        /// </summary>
        /// <returns>true, if the function was successfull</returns>
        protected override bool Export()
        {
            // Stop any background load that is still running before the cached samples are
            // written.
            _cancelLoad?.Cancel();

            if(Project != null && _editor != null)
            {
                // ask project settings
                _AskExportOnlyVisible(typeof(ScopeProject));

                // export all sequences
                var graphs = Sequences.OfType<TrackSequence>();
                if(graphs.Any())
                {
                    // unload the cache
                    if(graphs.Any(x => x.LastStartPosition != _editor.SelectionStart || x.LastEndPosition != Math.Min(x.Reference.SampleCount, _editor.SelectionEnd)))
                    {

                        if(QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new OKCancelQuestion("Changed sample count", "The sequences contain more samples than the selected range in the Track Editor (Caused by set end or start functions).\r\nMore than the selected range will be replaced.",
                            "ModifiedRange", StandardAnswers.OK)).Result == StandardAnswers.Cancel)
                        {
                            // Cancelling the question leaves without exporting and reports
                            // failure.
                            return false;
                        }
                    }

                    // try to find folder for the data based on the tce file
                    string folder = null;
                    // The editor path may be a file or a folder. For a file, its folder is used.
                    // Otherwise folder stays null when passed to FindFolderPath.
                    if(File.Exists(_editor.FilePath))
                    {
                        FileInfo fi = new FileInfo(_editor.FilePath);
                        folder = fi.Directory?.FullName;
                    }
                    else if(Directory.Exists(_editor.FilePath))
                    {
                        folder = new DirectoryInfo(_editor.FilePath).FullName;
                    }

                    // save all as r0
                    string dataPath = FindFolderPath(folder);
                    var dataSources = TrackSequence.SaveData(graphs, SequenceExportOptions.None, dataPath);
                    // Export only counts as successful if at least one data source was written.
                    // Each one is registered as an export.
                    if(dataSources.Any())
                    {
                        foreach(var source in dataSources)
                        {
                            AddExport(source);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// not supported
        /// </summary>
        /// <returns>false</returns>
        protected override bool Override()
        {
            return false;
        }

        #region Override
        /// <summary>
        /// Disposes all resources of the view model
        /// </summary>
        /// <param name="disposing">indicates if this function is called within the Dispose function or within a 
        /// destructor</param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls do nothing.
            if(!IsDisposed)
            {
                // Calls a Dispose to all tracked resources
                base.Dispose(disposing);

                if(disposing)
                {
                    // Cancelling lets a running load stop after its current element. The load
                    // itself disposes the source.
                    _cancelLoad?.Cancel();
                }
            }
        }

        /// <summary>
        /// Gets the folder path for the resource folder based on the <paramref name="originalFilePath"/>
        /// </summary>
        /// <param name="originalFilePath">tce file path</param>
        /// <returns><paramref name="originalFilePath"/></returns>
        protected override string GetExportFolderFromOriginalFilePath(string originalFilePath)
        {
            return originalFilePath;
        }
        #endregion

        /// <summary>
        /// Variable container, which stores the variables of a track element for further references between variables and sequences
        /// i.e. Sequence <===> TrackElement.Variable
        /// </summary>
        private class VariableContainer
        {
            #region Fields

            private List<Variable> _variables;
            private Dictionary<string, List<TrackSequence>> _variableElements;
            private List<TrackSequence> _graphs;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="VariableContainer"/> class.
            /// </summary>
            public VariableContainer()
            {
                _variableElements = new Dictionary<string, List<TrackSequence>>();
                _variables = new List<Variable>();
                _graphs = new List<TrackSequence>();
            }
            #endregion

            #region Public

            /// <summary>
            /// Gets variables of the track
            /// </summary>
            public IEnumerable<Variable> Variables
            {
                get
                {
                    return _variables;
                }
            }

            /// <summary>
            /// Gets variables and their matching sequences
            /// </summary>
            public Dictionary<string, List<TrackSequence>> VariableElements
            {
                get
                {
                    return _variableElements;
                }
            }

            /// <summary>
            /// Gets all matching sequences
            /// </summary>
            public IEnumerable<TrackSequence> Graphs
            {
                get
                {
                    return _graphs;
                }
            }

            /// <summary>
            /// Adds a match between a <paramref name="variable"/> and a <paramref name="track"/> sequence. At least one graph
            /// must exist for the variable and before shifted graphs.
            /// </summary>
            /// <param name="variable">variable of the track element</param>
            /// <param name="track">track sequence</param>
            public void AddVariable(Variable variable, TrackSequence track)
            {
                // The first variable with a given name is kept in Variables. Later variables with
                // the same name only add their sequences to that name.
                if(!_variableElements.ContainsKey(variable.Name))
                {
                    _variables.Add(variable);
                    _variableElements.Add(variable.Name, new List<TrackSequence>());
                }

                // The checks keep each sequence only once per name and only once in the graph
                // list.
                if(!_variableElements[variable.Name].Contains(track))
                {
                    _variableElements[variable.Name].Add(track);
                }

                if(!_graphs.Contains(track))
                {
                    _graphs.Add(track);
                }
            }
            #endregion
        }
    }
}
