/*
 * Raises events in FIFO order, one at a time, on a background worker thread. queueEvent ignores
 * null events and any event queued after Dispose, and Dispose discards events not yet raised. Each
 * event is passed to invokeObject.invoke when that object reports isInvokeRequired; otherwise it
 * is raised directly on the worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.LittleTools
{
    //! Raises queued events in order on its own thread, or through the invoke object when one is set
    public class CAsyncEventsProcessingQueue : IDisposable
    {
        private Queue<CBaseEvent> m_eventsQueue = new Queue<CBaseEvent>();
        private object m_queueLock = new object();
        private bool m_bDisposed;
        private Thread m_workerThread;

        public CAsyncEventsProcessingQueue()
        {
            m_workerThread = new Thread(run);
            m_workerThread.Name = "CAsyncEventsProcessingQueue";
            m_workerThread.IsBackground = true;
            m_workerThread.Start();
        }

        //! Gets or sets the object through which the events are raised (e.g. the UI thread); null raises them on the queue's thread
        public IInvokeObject invokeObject { get; set; }

        public void queueEvent(CBaseEvent a_event)
        {
            if (a_event == null)
            {
                return;
            }
            lock (m_queueLock)
            {
                if (m_bDisposed)
                {
                    return;
                }
                m_eventsQueue.Enqueue(a_event);
                Monitor.PulseAll(m_queueLock);
            }
        }

        public void Dispose()
        {
            lock (m_queueLock)
            {
                m_bDisposed = true;
                m_eventsQueue.Clear();
                Monitor.PulseAll(m_queueLock);
            }
            if (Thread.CurrentThread != m_workerThread)
            {
                // Waits at most 5 s for an event that is being raised; skipped when called from
                // the worker itself.
                m_workerThread.Join(5000);
            }
        }

        private void run()
        {
            while (true)
            {
                CBaseEvent nextEvent;
                lock (m_queueLock)
                {
                    // Looping rechecks the condition after every wake, so a pulse without a new
                    // event just waits again.
                    while (!m_bDisposed && m_eventsQueue.Count == 0)
                    {
                        Monitor.Wait(m_queueLock);
                    }
                    if (m_bDisposed)
                    {
                        return;
                    }
                    nextEvent = m_eventsQueue.Dequeue();
                }

                try
                {
                    // Read once per event, so a change from another thread applies from the next
                    // event on.
                    IInvokeObject invoker = invokeObject;
                    if (invoker != null && invoker.isInvokeRequired)
                    {
                        // raiseQueued is internal, so it is wrapped in a MethodInvoker to reach
                        // the invoke object.
                        invoker.invoke(new MethodInvoker(nextEvent.raiseQueued));
                    }
                    else
                    {
                        nextEvent.raiseQueued();
                    }
                }
                catch (Exception ex)
                {
                    // Traced with the event id and swallowed so later events are still raised.
                    CTracer.traceException("CAsyncEventsProcessingQueue.run", ex, nextEvent.id);
                }
            }
        }
    }
}
