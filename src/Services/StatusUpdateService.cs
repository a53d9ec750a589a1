/*
 * Polls device status on a background thread about once a second and publishes each result to
 * StatusStore, so StatusChanged handlers run on that worker thread. StartThread creates a fresh
 * cancellation source and resets the event before starting the thread. After StopThread cancels,
 * the worker leaves the loop at its next check, up to about a second later, and sets
 * StatusUpdateManualResetEvent. A caller can WaitOne on that event to learn the loop has ended.
 */
using PAS_901.Stores;
using System.Threading;

namespace PAS_901.Services
{
    public class StatusUpdateService
    {
        private readonly StatusStore _status;
        private readonly PR2ReaderService _readerService;

        private CancellationTokenSource _cancellationTokenSource;

        public Thread StatusUpdateThread;
        public ManualResetEvent StatusUpdateManualResetEvent;

        public StatusUpdateService(StatusStore status, PR2ReaderService readerService)
        {
            _status = status;
            _readerService = readerService;

            StatusUpdateManualResetEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Updates the StatusStore's status instance with new data periodically
        /// </summary>
        /// <param name="cancellationToken">Cancellation token group for the process, 
        /// as well as potential child processes of the thread</param>
        private void UpdateStatusWorker(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // A failed read yields null, which the store publishes as a status change.
                _status.CurrentStatus = _readerService.ReadStatus();
                Thread.Sleep(1000);
            }

            StatusUpdateManualResetEvent.Set();
        }

        public void StartThread()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _cancellationTokenSource.Token;

            StatusUpdateThread = new Thread(() =>
            {
                UpdateStatusWorker(cancellationToken);
            });

            // Marked as background, so a running poll loop does not keep the process alive at
            // exit.
            StatusUpdateThread.IsBackground = true;
            StatusUpdateManualResetEvent.Reset();
            StatusUpdateThread.Start();
        }

        public void StopThread()
        {
            if (_cancellationTokenSource == null)
                return;

            if(!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource?.Dispose();
            }
        }
    }
}
