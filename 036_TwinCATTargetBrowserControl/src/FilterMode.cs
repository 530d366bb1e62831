/*
 * Four filter modes; None is 0, so default values mean no filter.
 */
using System;
using System.Windows.Controls;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Control
{
    public enum FilterMode
    {
        None = 0,
        Array = 1,
        Pointer = 2,
        SubSymbol = 3
    }
}
