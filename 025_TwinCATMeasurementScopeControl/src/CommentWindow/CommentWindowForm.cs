using System.Collections.Generic;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow
{
    /// <summary>
    /// The formats for the comment window (flat or hierarchy)
    /// </summary>
    public enum CommentWindowForm
    {
        /// <summary>
        /// The FreeForm (e.g. the Marker List)
        /// </summary>
        FreeForm,
        /// <summary>
        /// The hierarchy form (e.g. ModuleFile->Module->Trigger(Recorder)->Marker)
        /// </summary>
        HierachyForm
    }
}
