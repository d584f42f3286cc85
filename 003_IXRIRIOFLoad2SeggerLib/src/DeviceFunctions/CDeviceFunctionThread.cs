using System;
using System.Threading;


using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// Worker thread that runs one assigned device function, once or repeatedly, and can be paused
    /// at a safe point between runs.
    /// </summary>
    internal class CDeviceFunctionThread : CMyBaseWorkerThread
    {
        private object m_myLock = new object();

        private volatile bool m_bAllowRunning;
        
        private bool m_bCyclicThread;

        private volatile bool m_bInSafePosition;


        public CBaseDeviceFunction currentDeviceFunction { get { return this.m_currentDeviceFunction; } }

        private CBaseDeviceFunction m_currentDeviceFunction;

        private AutoResetEvent m_triggerAllowRunningEvent = new AutoResetEvent(false);

        private AutoResetEvent m_triggerSafePositionEvent = new AutoResetEvent(false);

        public bool hasWork
        {
            get
            {
                lock (this.m_myLock)
                {
                    return (this.m_currentDeviceFunction != null);                 
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CDeviceFunctionThread"/> class.
        /// </summary>
        /// <param name="a_bCyclicThread">if set to <c>true</c> the current device function is run repeatedly.</param>
        public CDeviceFunctionThread(bool a_bCyclicThread)
        {
            this.m_bCyclicThread = a_bCyclicThread;
        }

        #region CMyBaseWorkerThread Members

        /// <summary>
        /// Implements the main workers thread.
        /// </summary>
        /// <returns>The main exit code to return.</returns>
        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                // The thread blocks here whenever running is not allowed, so a function is never
                // started while paused.
                this.safePoint();
                if (m_bTerminate)
                {
                    break;
                }
                if (m_currentDeviceFunction != null)
                {
                    this.m_currentDeviceFunction.run();
                }
                else if (!this.m_bCyclicThread)
                {
                    continue;
                }
                // In non-cyclic mode the slot is freed after a single run, which lets
                // startDeviceFunctionAsync accept the next function; in cyclic mode the same
                // function runs again every 100 ms.
                if (!this.m_bCyclicThread)
                {
                    this.m_currentDeviceFunction = null;
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }
            };
            return 0;
        }

        /// <summary>
        /// Allows device function to run, or prevent all running in this thread.
        /// </summary>
        /// <param name="a_bAllowRunning">if set to <c>true</c> allow running.</param>
        public void allowRunning(bool a_bAllowRunning)
        {
            // Repeated calls with the same value return at once, so the wait below happens only on
            // a real change to false.
            if (a_bAllowRunning == m_bAllowRunning)
            {
                return;
            }
            m_bAllowRunning = a_bAllowRunning;
            m_triggerAllowRunningEvent.Set();
            // When pausing, the caller blocks until the worker reaches safePoint, so once this
            // returns no run is in progress.
            if (m_bAllowRunning == false)
            {
                //wait for function thread to enter safe position
                while (! m_bInSafePosition && ! m_bTerminate)
                {
                    m_triggerSafePositionEvent.WaitOne(100); //milli seconds
                }
            }
        }

        /// <summary>
        /// make a (possibly short) loop 'here' where we sync with the main gui-thread for some 'global' (but locked) variables
        /// </summary>
        protected void safePoint()
        {
            m_bInSafePosition = true;
            if (! m_bAllowRunning)
            {
                // This event is signalled only when paused, waking a caller that is waiting in
                // allowRunning.
                m_triggerSafePositionEvent.Set(); //tell those waiting (for us) that this is the case
            }
            for (; ; )
            {
                if (m_bAllowRunning || m_bTerminate)
                {
                    m_bInSafePosition = false;
                    Thread.MemoryBarrier();
                    if (m_bAllowRunning || m_bTerminate)
                    {
                        break;
                    }
                    m_bInSafePosition = true;
                    m_triggerSafePositionEvent.Set();
                    continue;
                }
                // The 100 ms timeout lets the loop notice termination even if the event is never
                // set.
                m_triggerAllowRunningEvent.WaitOne(100); //milli seconds
            };
            m_bInSafePosition = false;
        }

        #endregion //CMyBaseWorkerThread Members

        #region internal methods

        /// <summary>
        /// Starts the device function asynchronously.
        /// </summary>
        internal void startDeviceFunctionAsync(CBaseDeviceFunction a_deviceFunction)
        {
            // Only one pending function is allowed at a time; a second call throws
            // InvalidOperationException until the worker clears the slot.
            if (this.m_currentDeviceFunction != null)
            {
                CTracer.traceError("CDeviceFunctionThread.startDeviceFunctionAsync", "There is already a device function running! Current device function: " + this.m_currentDeviceFunction.name + " New device function: " + a_deviceFunction.name);
                throw new InvalidOperationException("There is already a device function running!");
            }
            this.m_currentDeviceFunction = a_deviceFunction;
        }

        #endregion
    }
}
