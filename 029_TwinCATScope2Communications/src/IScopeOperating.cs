/*
 * Holds the record settings of a scope view: record time, data file name, how a run starts
 * (RunMode) and stops (StopMode), server file store use, auto-save on stop, record restart, the
 * graphics library and the list of target connection ids.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeOperating
    {
        long RecordTime { get; set; }
        string DataFileName { get; set; }
        RunMode RunMode { get; set; }
        StopMode StopMode { get; set; }
        bool ServerUseFileStore { get; set; }
        string Comment { get; set; }
        ScopeStopAutoSave ScopeStopAutoSave { get; set; }
        bool RestartRecord { get; set; }
        GraphicLibrary UseGraphic { get; set; }
        List<TargetConnectionId> TargetConnectionIds { get; set; }
    }
}
