/*
 * Declares a three-member enumeration whose zero, and so default, value is Parentless, followed by
 * Struct and Array.
 */
using System;

using System.IO.Compression;

using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Export.Utilities;

namespace TwinCAT.Analytics.DataScout
{
    public enum MultiExport
    {
        Parentless,
        Struct,
        Array
    }
}
