using System;
using System.Collections.Generic;
using System.Threading;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// Base class for all device functions
    /// </summary>
    public abstract class CBaseDeviceFunction
    {
        /// <summary>
        /// Device function finished event handler
        /// </summary>
        public event DeviceFunctionFinishedEventHandler functionFinishedEvent;

        /// <summary>
        /// The sleeping time of the thread in milliseconds
        /// </summary>
        protected const int THREAD_SLEEP_TIME_IN_MS = 10;

        /// <summary>
        /// Auxiliary variable for checking the status of asynchronous group actions
        /// </summary>
        private RWParameterErrorEnum m_currentParamErrorEnum;

        /// <summary>
        /// Auxiliary variable for checking the status of asynchronous group actions
        /// </summary>
        private byte m_nCurrentParamActionProgress;

        /// <summary>
        /// The device function status information
        /// </summary>        
        private CDeviceFunctionStatusInfo m_statusInfo;

        /// <summary>
        /// NAme of the device function
        /// </summary>
        public abstract string name { get; }

        /// <summary>
        /// Gets the client device communication.
        /// </summary>
        /// <value>The client device communication.</value>
        protected IClientDeviceCommunication clientDeviceCommunication { get; private set; }

        /// <summary>
        /// Set from another thread by cancel(); subclasses poll it between retries, so cancellation
        /// takes effect only at those checks.
        /// </summary>
        public virtual bool isCancelled { get; set; }

        public CDeviceFunctionStatusInfo statusInfo 
        {
            get 
            {
                return m_statusInfo;
            }
        }

        /// <summary>
        /// Calls the abstract name property during construction, so a subclass's name getter must
        /// not depend on its own constructor having run.
        /// </summary>
        public CBaseDeviceFunction()
        {
            m_statusInfo = new CDeviceFunctionStatusInfo(this.name, 0, EDeviceFunctionErrorEnum.NOERROR, string.Empty);
        }

        internal void cancel()
        {
            isCancelled = true;
            CTracer.traceInfo("CBaseDeviceFunction.cancel", "Device function marked as cancelled.");
        }

        #region internal methods

        /// <summary>
        /// Gets the status copy.
        /// </summary>
        public CDeviceFunctionStatusInfo getStatusCopy()
        {
            // Hands out a clone so that event handlers on pool threads never see later changes to
            // the live status object.
            return (CDeviceFunctionStatusInfo)m_statusInfo.Clone();
        }

        /// <summary>
        /// Reads the parameters, specified in the parameters list.
        /// </summary>
        protected void readParams(IList<CReadWriteParameter> a_paramsList)
        {
            // Eine Gruppe als Transaktion lesen starten
            // Die Funktion kehrt sofort zurueck
            clientDeviceCommunication.readGroupAsync(name, a_paramsList);
            // Polls the group state every 10 ms until progress reaches 100 or an error appears; a
            // device that never finishes and never reports an error keeps this loop running.
            do
            {
                clientDeviceCommunication.getAsyncGroupState(name, out m_currentParamErrorEnum, out m_nCurrentParamActionProgress);
                if (m_nCurrentParamActionProgress < 100)
                {
                    System.Threading.Thread.Sleep(THREAD_SLEEP_TIME_IN_MS);
                }
            } while (m_nCurrentParamActionProgress < 100 && m_currentParamErrorEnum == RWParameterErrorEnum.NOERROR);
            // The group is cleared under this function's name on every exit, so the next read or
            // write may reuse the same group name.
            clientDeviceCommunication.clearGroup(name);
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        internal void run()
        {
            // Status is reset at the start so that the same instance can be run again, as a cyclic
            // thread does.
            m_statusInfo.progress = 0;
            m_statusInfo.subFunctionProgress = 0;
            m_statusInfo.errorEnum = EDeviceFunctionErrorEnum.NOERROR;
            m_statusInfo.errorText = string.Empty;
            try
            {
                this.runInternal();
            }
            catch (Exception ex)
            {
                // Any exception from runInternal becomes FATAL with its message instead of
                // escaping to the worker thread.
                m_statusInfo.errorEnum = EDeviceFunctionErrorEnum.FATAL;
                m_statusInfo.errorText = ex.Message;
                CTracer.traceException("CBaseDeviceFunction.run", ex);
            }
            finally
            {
                CTracer.traceInfo("CBaseDeviceFunction.run", "Function \"" + name + "\" finished" + (m_statusInfo.errorEnum != EDeviceFunctionErrorEnum.NOERROR ? " - ErrorEnum: \"" + m_statusInfo.errorEnum + "\", ErrorMessage: \"" + m_statusInfo.errorText + "\"" : string.Empty));
            }
            // Progress is set to 100 only after runInternal returns; runFunctionAndWait polls
            // exactly this value to detect completion.
            m_statusInfo.progress = 100;
            m_statusInfo.subFunctionProgress = 100;
            if (functionFinishedEvent != null)
            {
                // Raised on a pool thread with a copy of the status, so handlers run
                // asynchronously and may still run after the next run has begun.
                ThreadPool.QueueUserWorkItem((a_obj) => functionFinishedEvent(this, new CDeviceFunctionFinishedEventArgs(getStatusCopy())));
            }
        }

        /// <summary>
        /// Runs the function and waits until it is finished.
        /// </summary>
        /// <param name="a_function">The function.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise, <c>false</c>.
        /// </returns>
        protected bool runFunctionAndWait(CBaseDeviceFunction a_function)
        {
            // Runs a child function on a pool thread and mirrors its progress into this function's
            // subFunction fields until it reaches 100.
            CTracer.traceMethodBegin("CBaseDeviceFunction.runFunctionAndWait", "Function Name: " + a_function.name);
            try
            {
                a_function.setClientDeviceCommunication(clientDeviceCommunication);
                // The child inherits this function's communication object, so both use one
                // connection.
                a_function.statusInfo.progress = 0;
                ThreadPool.QueueUserWorkItem((a_obj) => a_function.run());
                statusInfo.subFunctionName = a_function.statusInfo.name;
                while (a_function.statusInfo.progress < 100)
                {
                    statusInfo.subFunctionProgress = a_function.statusInfo.progress;
                    System.Threading.Thread.Sleep(THREAD_SLEEP_TIME_IN_MS);
                }
                // The child's error, including NOERROR, replaces this function's error state.
                statusInfo.errorEnum = a_function.statusInfo.errorEnum;
                statusInfo.errorText = a_function.statusInfo.errorText;
                return a_function.statusInfo.errorEnum == EDeviceFunctionErrorEnum.NOERROR;
            }
            finally
            {
                CTracer.traceMethodEnd("CBaseDeviceFunction.runFunctionAndWait");
            }
        }

        internal void setClientDeviceCommunication(IClientDeviceCommunication a_clientDeviceCommunication)
        {
            this.clientDeviceCommunication = a_clientDeviceCommunication;
        }

        /// <summary>
        /// Writes the specified list of parameters.
        /// </summary>
        /// <param name="a_paramsList">The params list.</param>
        protected void writeParams(IList<CReadWriteParameter> a_paramsList)
        {
            // Eine Gruppe als Transaktion schreiben starten.
            // Die Funktion kehrt sofort zurueck.
            clientDeviceCommunication.writeGroupAsync(name, a_paramsList);
            do
            {
                clientDeviceCommunication.getAsyncGroupState(name, out m_currentParamErrorEnum, out m_nCurrentParamActionProgress);
                if (m_nCurrentParamActionProgress < 100)
                {
                    System.Threading.Thread.Sleep(THREAD_SLEEP_TIME_IN_MS);
                }
            } while (m_nCurrentParamActionProgress < 100 && m_currentParamErrorEnum == RWParameterErrorEnum.NOERROR);
            // As in readParams, the group is always cleared once polling ends.
            clientDeviceCommunication.clearGroup(name);
        }

        #endregion

        #region protected methods to be implemented

        /// <summary>
        /// Runs this instance.
        /// </summary>
        protected abstract void runInternal();

        #endregion
    }

    /// <summary>
    /// Carries the status snapshot taken by getStatusCopy when a function finishes.
    /// </summary>
    public class CDeviceFunctionFinishedEventArgs : EventArgs
    {
        public CDeviceFunctionStatusInfo statusInfo { get; private set; }

        public CDeviceFunctionFinishedEventArgs(CDeviceFunctionStatusInfo a_statusInfo)
        {
            this.statusInfo = a_statusInfo;
        }        
    }
}
