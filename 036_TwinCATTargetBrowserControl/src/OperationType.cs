/*
 * Internal set of seven comparison operators, equality through CONTAINS, numbered 0 to 6.
 */
using System.Windows.Controls;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Control
{
    enum OperationType
    {
        EQ = 0,
        NE = 1,
        LT = 2,
        GT = 3,
        LE = 4,
        GE = 5,
        CONTAINS = 6
    };
}
