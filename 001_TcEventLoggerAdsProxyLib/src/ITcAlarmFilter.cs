/*
 * Builds an alarm filter on an unmanaged object by adding comparison expressions one call at a
 * time. Each expression tests an alarm flag, or its confirmation state, with a
 * ComparisonOperatorEnum operator.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    [Guid("195E75BC-D16B-4A24-B7EF-2C7CE5764885")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITcAlarmFilter
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void AddIsActiveExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void AddIsRaisedExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void AddIsWaitForConfirmationExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        /// <summary>
        /// Unlike the other three methods, this one takes the state to compare against first and
        /// the operator second; both enums marshal as integers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void AddConfirmationStateExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")] ConfirmationStateEnum state, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
    }
}
