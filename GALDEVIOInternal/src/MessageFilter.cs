/*
 * Installs a COM message filter on the calling thread so that calls to an automation server that
 * answers "retry later" are retried instead of failing. Register and Revoke must run on the same
 * thread. Register discards the filter that was installed before it, so Revoke leaves the thread
 * with no filter rather than restoring the earlier one.
 */
using System;
using System.Runtime.InteropServices;
using pculib;

namespace GALDEVIOInternal
{
    public class MessageFilter : IOleMessageFilter
    {
        [DllImport("Ole32.dll", CharSet = CharSet.Unicode)]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, ref IOleMessageFilter oldFilter);

        /// <summary>
        /// Class containing the IOleMessageFilter
        /// thread error-handling functions.
        /// </summary>
        // Start the filter
        public static void Register()
        {
            IOleMessageFilter newFilter = new MessageFilter();
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(newFilter, ref oldFilter);
        }

        // Done with the filter, close it.
        public static void Revoke()
        {
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(null, ref oldFilter);
        }

        //
        // IOleMessageFilter functions.
        // Handle incoming thread requests.
        public int HandleInComingCall(int dwCallType, System.IntPtr hTaskCaller, int dwTickCount, System.IntPtr lpInterfaceInfo)
        {
            //Return the flag SERVERCALL_ISHANDLED.
            return 0;
        }


        // Thread call was rejected, so try again.
        public int RetryRejectedCall(System.IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // Returning 99 makes COM retry the same call at once. COM asks again after every such
            // rejection, so retries continue for as long as the server keeps answering this way.
            if (dwRejectType == 2)
            // flag = SERVERCALL_RETRYLATER.
            {
                // Retry the thread call immediately if return >=0 & 
                // <100.
                return 99;
            }

            // Too busy; cancel call.
            return -1;
        }

        /// <summary>
        /// COM calls this while an outgoing call is waiting and a message arrives for the thread.
        /// </summary>
        public int MessagePending(System.IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            //Return the flag PENDINGMSG_WAITDEFPROCESS.
            return 2;
        }
    }
}
