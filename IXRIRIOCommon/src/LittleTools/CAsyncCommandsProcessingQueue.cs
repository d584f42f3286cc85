/*
 * Runs commands one at a time. Async commands go through a FIFO queue on a background worker
 * thread, and sync commands run on the caller's thread. Both paths call process() inside
 * m_processLock, so two commands never overlap. When nothing waits, the worker keeps rerunning the
 * automatic command with a 100 ms pause between runs. m_queueLock guards the queue, the flags and
 * the counter, and is also the monitor used to wake the worker. Cancelling only sets isCancelled
 * on a command, and the command itself has to check that flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    //! Processes queued commands one at a time on its own thread; while no command waits, it keeps
    //! running the automatic command. Queuing a command cancels a running automatic command.
    public class CAsyncCommandsProcessingQueue : IDisposable
    {
        //! Milliseconds between two runs of the automatic command
        private const int AUTO_COMMAND_REPEAT_DELAY = 100;

        //! Milliseconds between two cancel requests to an automatic command that still runs
        private const int AUTO_COMMAND_CANCEL_INTERVAL = 50;

        /// <summary>
        /// May be null; then the worker only waits for queued commands, and m_bAutoCommandRunning
        /// stays false, so cancelRunningAutoCommand never touches it.
        /// </summary>
        private IAsyncProcessingQueueCommand m_autoCommand;
        private Queue<IAsyncProcessingQueueCommand> m_commandsQueue = new Queue<IAsyncProcessingQueueCommand>();
        private IAsyncProcessingQueueCommand m_runningCommand;
        private bool m_bAutoCommandRunning;
        private bool m_bDisposed;
        /// <summary>
        /// Counts callers inside processSync; while it is above zero the worker does not start a
        /// new automatic run.
        /// </summary>
        private int m_nSyncCommandsWaitingCount;
        private int m_nMaxCommandsCount = int.MaxValue;
        /// <summary>
        /// m_queueLock guards the queue state; m_processLock serializes process() calls; the two
        /// are never held nested.
        /// </summary>
        private object m_queueLock = new object();
        private object m_processLock = new object();
        private Thread m_workerThread;
        private Timer m_cancelTimer;

        public CAsyncCommandsProcessingQueue(IAsyncProcessingQueueCommand a_autoCommand)
        {
            m_autoCommand = a_autoCommand;
            // First fires after 50 ms and then every 50 ms until Dispose, on a thread-pool thread.
            m_cancelTimer = new Timer(cancelTimer_Elapsed, null, AUTO_COMMAND_CANCEL_INTERVAL, AUTO_COMMAND_CANCEL_INTERVAL);
            m_workerThread = new Thread(run);
            m_workerThread.Name = "CAsyncCommandsProcessingQueue";
            // Background, so an undisposed queue does not keep the process alive.
            m_workerThread.IsBackground = true;
            m_workerThread.Start();
        }

        //! Gets or sets the number of commands that may wait; queuing one more drops (and cancels) the oldest waiting one
        public int maxCommandsCount
        {
            get { return m_nMaxCommandsCount; }
            // Values below 1 become 1, so setting 0 keeps only the newest waiting command.
            set { m_nMaxCommandsCount = (value < 1 ? 1 : value); }
        }

        public void queueCommand(IAsyncProcessingQueueCommand a_command)
        {
            if (a_command == null)
            {
                throw new ArgumentNullException("a_command");
            }

            // Sync commands bypass the queue and maxCommandsCount, block the caller until
            // process() returns, and let its exceptions reach the caller.
            if (a_command.isAsync == false)
            {
                processSync(a_command);
                return;
            }

            IAsyncProcessingQueueCommand droppedCommand = null;
            lock (m_queueLock)
            {
                if (m_bDisposed)
                {
                    throw new ObjectDisposedException("CAsyncCommandsProcessingQueue");
                }

                // Example: maxCommandsCount 2 with A and B waiting; queuing C dequeues A and
                // leaves B, C.
                if (m_commandsQueue.Count >= m_nMaxCommandsCount)
                {
                    droppedCommand = m_commandsQueue.Dequeue();
                }
                m_commandsQueue.Enqueue(a_command);
                Monitor.PulseAll(m_queueLock);
            }

            if (droppedCommand != null)
            {
                CTracer.traceWarning("CAsyncCommandsProcessingQueue.queueCommand", "Queue full, waiting command dropped");
                // Flagged outside the lock; the dropped command has left the queue and is never
                // processed.
                droppedCommand.isCancelled = true;
            }

            // Asks a running automatic command to stop so the new command gets m_processLock
            // sooner; the timer repeats the request.
            cancelRunningAutoCommand();
        }

        public void Dispose()
        {
            IAsyncProcessingQueueCommand runningCommand;
            lock (m_queueLock)
            {
                if (m_bDisposed)
                {
                    return;
                }
                m_bDisposed = true;
                m_commandsQueue.Clear();
                // Captured under the lock and cancelled after it is released.
                runningCommand = m_runningCommand;
                Monitor.PulseAll(m_queueLock);
            }

            m_cancelTimer.Dispose();
            if (runningCommand != null)
            {
                runningCommand.isCancelled = true;
            }

            // Skipped when Dispose runs inside a command on the worker, which could not end while
            // waiting for itself.
            if (Thread.CurrentThread != m_workerThread)
            {
                // Waits at most 10 s; Dispose then returns even if the worker still runs.
                m_workerThread.Join(10000);
            }
        }

        //! Processes a command on the calling thread once the running command has finished
        private void processSync(IAsyncProcessingQueueCommand a_command)
        {
            lock (m_queueLock)
            {
                // Counted before the cancel request so cancelRunningAutoCommand sees a waiting
                // caller.
                m_nSyncCommandsWaitingCount++;
            }
            try
            {
                cancelRunningAutoCommand();
                lock (m_processLock)
                {
                    a_command.process();
                }
            }
            finally
            {
                lock (m_queueLock)
                {
                    m_nSyncCommandsWaitingCount--;
                    // Wakes a worker that idled because the count was above zero.
                    Monitor.PulseAll(m_queueLock);
                }
            }
        }

        private void cancelRunningAutoCommand()
        {
            bool bCancel;
            lock (m_queueLock)
            {
                // An automatic run is cancelled only when a queued or sync command waits;
                // otherwise it is left alone.
                bCancel = m_bAutoCommandRunning && (m_commandsQueue.Count > 0 || m_nSyncCommandsWaitingCount > 0);
            }
            if (bCancel)
            {
                m_autoCommand.isCancelled = true;
            }
        }

        //! Repeats the cancel request, because the automatic command may have reset its state when it started
        private void cancelTimer_Elapsed(object a_state)
        {
            cancelRunningAutoCommand();
        }

        private void run()
        {
            while (true)
            {
                IAsyncProcessingQueueCommand command = null;
                bool bIsAutoCommand = false;

                lock (m_queueLock)
                {
                    if (m_bDisposed)
                    {
                        return;
                    }

                    // Queued commands come first; the automatic command runs only on an empty
                    // queue.
                    if (m_commandsQueue.Count > 0)
                    {
                        command = m_commandsQueue.Dequeue();
                    }
                    else if (m_autoCommand != null && m_nSyncCommandsWaitingCount == 0)
                    {
                        command = m_autoCommand;
                        bIsAutoCommand = true;
                        m_bAutoCommandRunning = true;
                    }
                    else
                    {
                        // Reached when there is no automatic command or a sync caller waits;
                        // continue rechecks disposal and queue after waking.
                        Monitor.Wait(m_queueLock);
                        continue;
                    }

                    // Recorded so Dispose can cancel it.
                    m_runningCommand = command;
                    if (command.asyncDelay > 0 && !bIsAutoCommand)
                    {
                        // Example: asyncDelay 300 waits up to 300 ms with the lock released; the
                        // command is already dequeued, so it cannot be dropped meanwhile.
                        Monitor.Wait(m_queueLock, command.asyncDelay);
                        if (m_bDisposed)
                        {
                            return;
                        }
                    }
                }

                try
                {
                    lock (m_processLock)
                    {
                        command.process();
                    }
                }
                catch (Exception ex)
                {
                    // Traced and swallowed so one failing command does not end the worker.
                    CTracer.traceException("CAsyncCommandsProcessingQueue.run", ex);
                }
                finally
                {
                    lock (m_queueLock)
                    {
                        m_runningCommand = null;
                        if (bIsAutoCommand)
                        {
                            m_bAutoCommandRunning = false;
                            if (!m_bDisposed && m_commandsQueue.Count == 0)
                            {
                                // The pause between automatic runs; a pulse from queueCommand or
                                // processSync ends it early.
                                Monitor.Wait(m_queueLock, AUTO_COMMAND_REPEAT_DELAY);
                            }
                        }
                    }
                }
            }
        }
    }
}
