/*
 * A BackgroundWorker whose work can be stopped at once, not only asked to cancel.
 */
using System.ComponentModel;
using System.Threading;

namespace GALDEVIOInternal
{
    public class ExtendedBackgroundWorker : BackgroundWorker
    {
        private Thread workerThread;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            workerThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                // Stopped by StopImmediately: RunWorkerCompleted then reports Cancelled.
                e.Cancel = true;
                Thread.ResetAbort();
            }
            finally
            {
                workerThread = null;
            }
        }

        /// <summary>
        /// Aborts the running work.
        /// </summary>
        public void StopImmediately()
        {
            Thread thread = workerThread;
            if (IsBusy && thread != null)
            {
                thread.Abort();
            }
        }
    }
}
