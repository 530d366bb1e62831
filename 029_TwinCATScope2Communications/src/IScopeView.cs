/*
 * Is the root of a scope configuration: a version, title and layout string, one operating block, a
 * list of charts and a trigger module; each chart in turn holds its axes, cursors and style.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeView
    {
        string Version { get; set; }
        string Title { get; set; }
        string LayoutString { get; set; }

        IScopeOperating Operating { get; set; }
        List<IScopeChart> Charts { get; set; }
        ITriggerModule TriggerModule { get; set; }

        int SortPriority { get; set; }
        ScopeViewDetailLevel ViewDetailLevel { get; set; }
        bool IsWizardTemplate { get; set; }

    }
}
