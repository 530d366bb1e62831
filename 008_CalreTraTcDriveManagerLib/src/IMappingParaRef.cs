/*
 * Declares one member: a settable integer Index.
 */
using System;

namespace CalreTra.TcDriveManagerLib
{
    public interface IMappingParaRef
    {
        int Index { get; set; }
    }

}
