using System;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2SeggerLib.DeviceFunctions;

namespace IXRIRIO.FLoad2SeggerLib
{
    /// <summary>
    /// The base class for all devices.
    /// </summary>
    public class CDevice : IDisposable
    {
        /// <summary>
        /// Injected into each device function before it runs or is queued. Functions started before
        /// a change keep the old reference.
        /// </summary>
        public IClientDeviceCommunication clientDeviceCommunication { get; set; }

        private CDeviceFunctionThread m_cyclicThread;
        private CBaseDeviceFunction m_currentDeviceFunction;
        private object m_currentDeviceFunctionLock = new object();
        /// <summary>
        /// Checked only when thread routing is re-evaluated. Disabling it also stops the cyclic
        /// thread at once.
        /// </summary>
        private bool m_bCyclicFunctionEnabling = true;
        private CDeviceFunctionThread m_normalThread;
        private readonly object m_threadRoutingLock = new object();

        #region Constructors
        /// <summary>
        /// Return a new CDevice object.
        /// </summary>
        public CDevice()
        {
            // Both worker threads start right away. Whether they may run is controlled only
            // through allowRunning in updateDeviceFunctionThreadsInternal.
            this.m_cyclicThread = new CDeviceFunctionThread(true);
            this.m_cyclicThread.startThread();

            this.m_normalThread = new CDeviceFunctionThread(false);
            this.m_normalThread.startThread();
        }
        #endregion

        #region IDispose Members
        /// <summary>
        /// Stops each thread and waits for it to end. The wait blocks the caller until the running
        /// function returns.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.m_cyclicThread != null) {
                this.m_cyclicThread.stopThread();
                this.m_cyclicThread.waitForTerminate();
            }

            if (this.m_normalThread != null) {
                this.m_normalThread.stopThread();
                this.m_normalThread.waitForTerminate();
            }
        }
        #endregion

        #region Methods
        public void abortCurrentDeviceFunction()
        {
            // make it multi-thread safe using a lock
            lock(m_currentDeviceFunctionLock) {
                if (m_currentDeviceFunction != null) {
                    m_currentDeviceFunction.cancel();
                }
            }
        }

        public void executeDeviceFunction(CBaseDeviceFunction a_deviceFunction)
        {
            //
            // Inject the IClientDeviceCommunication object.
            //
            a_deviceFunction.setClientDeviceCommunication(this.clientDeviceCommunication);

            // Runs synchronously on the caller's thread, bypassing both worker threads and the
            // priority routing.
            a_deviceFunction.run();
        }

        /// <summary>
        /// Gets the current device function status.
        /// </summary>
        public CDeviceFunctionStatusInfo getDeviceFunctionStatus()
        {
            // make it multi-thread safe using a lock
            lock(m_currentDeviceFunctionLock) {
                if (m_currentDeviceFunction != null) {
                    // Returns a copy, so the caller can read it without holding the lock. Cyclic
                    // functions are never tracked here, so their status is never reported.
                    return m_currentDeviceFunction.getStatusCopy();
                }
            }

            return null;
        }

        /// <summary>
        /// Sets if the cyclic function should be enabled or disabled.
        /// </summary>
        /// <param name="a_bFunctionEnabling">Pass TRUE to enable and FALSE to disable the cyclic function.</param>
        public void setCyclicFunctionEnabling(bool a_bFunctionEnabling)
        {
            this.m_bCyclicFunctionEnabling = a_bFunctionEnabling;

            if (a_bFunctionEnabling == false) {
                // Disabling takes effect directly. Enabling goes through the asynchronous routing,
                // so the cyclic thread only resumes if the normal thread has no work.
                this.m_cyclicThread.allowRunning(false);
            }
            else {
                // update device function threads
                this.updateDeviceFunctionThreads();
            }
        }

        public void startDeviceFunctionAsync(CBaseDeviceFunction a_deviceFunction)
        {
            this.startDeviceFunctionAsync(a_deviceFunction, false);
        }

        public void startDeviceFunctionAsync(CBaseDeviceFunction a_deviceFunction, bool a_bCyclicEnabled)
        {         
            CTracer.traceMethodBegin("CDevice.startDeviceFunctionAsync", a_deviceFunction.name, a_bCyclicEnabled);
            try {
                //
                // Inject the IClientDeviceCommunication object.
                //
                a_deviceFunction.setClientDeviceCommunication(this.clientDeviceCommunication);

                // Each finished function triggers re-routing, so the cyclic thread can resume once
                // the normal work runs out.
                a_deviceFunction.functionFinishedEvent += new DeviceFunctionFinishedEventHandler(asynchronousDeviceFunction_functionFinishedEvent);

                if (a_bCyclicEnabled) {
                    this.m_cyclicThread.startDeviceFunctionAsync(a_deviceFunction);
                }
                else {
                    // Only normal functions become current, so abortCurrentDeviceFunction never
                    // cancels a cyclic function. This field is set without taking
                    // m_currentDeviceFunctionLock.
                    m_currentDeviceFunction = a_deviceFunction;

                    this.m_normalThread.startDeviceFunctionAsync(a_deviceFunction);
                }

                // update device function threads
                this.updateDeviceFunctionThreads();
            }
            finally {
                CTracer.traceMethodEnd("CDevice.startDeviceFunctionAsync");
            }
        }

        /// <summary>
        /// Starts the device function asynchronuously.
        /// </summary>
        /// <param name="a_deviceFunction">The device function.</param>
        /// <param name="a_eventHandler">The event sink to handle the functionFinished event. </param>
        public void startDeviceFunctionAsync(CBaseDeviceFunction a_deviceFunction, DeviceFunctionFinishedEventHandler a_eventHandler)
        {
            a_deviceFunction.functionFinishedEvent += a_eventHandler;

            this.startDeviceFunctionAsync(a_deviceFunction, false);
        }

        public void startDeviceFunctionAsync(CBaseDeviceFunction a_deviceFunction, DeviceFunctionFinishedEventHandler a_eventHandler, bool a_bCyclicEnabled)
        {
            a_deviceFunction.functionFinishedEvent += a_eventHandler;

            this.startDeviceFunctionAsync(a_deviceFunction, a_bCyclicEnabled);
        }

        private void updateDeviceFunctionThreads()
        {
            // update the device function routing asynchronously as the caller usually expects that this function returns immediately
            ThreadPool.QueueUserWorkItem(delegate { this.updateDeviceFunctionThreadsInternal(); });
        }

        /// <summary>
        /// Both threads are first blocked, then at most one is allowed to run. Normal work always
        /// takes priority over cyclic work, so the two never use the link at the same time.
        /// </summary>
        private void updateDeviceFunctionThreadsInternal()
        {
            lock (m_threadRoutingLock) {
                this.m_normalThread.allowRunning(false);
                this.m_cyclicThread.allowRunning(false);

                if (this.m_normalThread.hasWork) {
                    // normal function has highest priority
                    this.m_normalThread.allowRunning(true);
                }
                else {
                    //check cyclic thread if it has any functions or is disabled
                    if (this.m_bCyclicFunctionEnabling && this.m_cyclicThread.hasWork) {
                        // cyclic thread is active
                        this.m_cyclicThread.allowRunning(true);
                    }
                }
            }
        }
        #endregion

        #region Events
        private void asynchronousDeviceFunction_functionFinishedEvent(object a_sender, CDeviceFunctionFinishedEventArgs a_deviceFunctionFinishedEventArgs)
        {
            this.updateDeviceFunctionThreads();
        }
        #endregion
    }
}
