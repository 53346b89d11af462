/*
 * Reaches Microsoft Project for the rest of the program.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.MSProject;

namespace pculib
{
    public class PCUtil
    {
        /// <summary>
        /// Returns the running Project application, starting Project when none runs.
        /// </summary>
        public Application LaunchProject()
        {
            return GALDEVIOInternal.OfficeUtils.RunningOrNew("MSProject.Application", () => new Application());
        }
    }

    /// <summary>
    /// The COM message filter interface, through which a busy automation server's rejected calls
    /// are retried.
    /// </summary>
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
