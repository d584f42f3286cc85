/*
 * Wraps a WPF DispatcherObject so callers on any thread can run delegates on that object's
 * dispatcher thread. Synchronous invoke marshals the call only when the caller lacks access,
 * capturing an exception raised on the dispatcher thread in a field and rethrowing it on the
 * caller's thread as a TargetException; beginInvoke queues the delegate without waiting.
 * pumpInvokes runs a nested message loop on the current thread until lower-priority work is
 * reached.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using IXRIRIO.PureBaseTools;
using System.Reflection;
using System.Threading;
using System.Security.Permissions;
using System.Security;
using System.Windows.Threading;

namespace IXRIRIO.CommonWPFControls
{
    public class CWPFInvokeWrapper : IInvokeObject
    {
        private delegate object executeDelegate(Delegate a_method, params object[] a_args);

        DispatcherObject m_invokeObject;
        /// <summary>
        /// Innermost exception of the last marshalled call, written on the dispatcher thread and
        /// read by the caller once Dispatcher.Invoke returns; reset to null at the start of each
        /// call.
        /// </summary>
        System.Exception m_invokeException;

        #region casting

        public static explicit operator DispatcherObject(CWPFInvokeWrapper a_wrapper)
        {
            return a_wrapper.m_invokeObject;
        }

        public static explicit operator CWPFInvokeWrapper(DispatcherObject a_dispatchObject)
        {
            // Each conversion creates a new wrapper with its own exception field.
            return new CWPFInvokeWrapper(a_dispatchObject);
        }

        #endregion

        public CWPFInvokeWrapper(DispatcherObject a_invokeObject)
        {
            m_invokeObject = a_invokeObject;
        }

        public DispatcherObject invokeControl
        {
            get
            {
                return m_invokeObject;
            }
        }

        private object executeInvoke(Delegate a_method, params object[] a_args)
        {
            try
            {
                m_invokeException = null;

                return a_method.DynamicInvoke(a_args);
            }
            catch (TargetInvocationException _e)
            {
                m_invokeException = _e;
                // DynamicInvoke wraps a target's exception in TargetInvocationException; the loop
                // peels off every such layer so the caller sees the underlying exception.
                while (m_invokeException is TargetInvocationException)
                    m_invokeException = m_invokeException.InnerException;

                // do not throw an exception, but catch it later at the main thread
                return null;
            }
        }

        public object invoke(Delegate a_method)
        {
            // Only callers without dispatcher access are marshalled; on the dispatcher thread the
            // delegate runs directly, so an exception then arrives as TargetInvocationException
            // instead of TargetException.
            if (isInvokeRequired)
            {
                // The delegate is passed with a null argument array, which DynamicInvoke accepts
                // for a parameterless delegate.
                object o = m_invokeObject.Dispatcher.Invoke(new executeDelegate(executeInvoke), new object[] { a_method, null });

                if (m_invokeException != null)
                    throw new TargetException(m_invokeException.Message, m_invokeException);
                return o;
            }
            else
                return a_method.DynamicInvoke();
        }

        public object invoke(Delegate a_method, params object[] a_args)
        {
            if (isInvokeRequired)
            {
                object o = m_invokeObject.Dispatcher.Invoke(new executeDelegate(executeInvoke), new object[] { a_method, a_args });

                if (m_invokeException != null)
                    throw new TargetException(m_invokeException.Message, m_invokeException);
                return o;
            }
            else
                return a_method.DynamicInvoke(a_args);
        }

        public void beginInvoke(Delegate a_method)
        {
            m_invokeObject.Dispatcher.BeginInvoke(a_method);
        }

        public void beginInvoke(Delegate a_method, params object[] a_args)
        {
            m_invokeObject.Dispatcher.BeginInvoke(a_method, a_args);
        }

        public bool isInvokeRequired
        {
            get
            {
                return !m_invokeObject.Dispatcher.CheckAccess();
            }
        }

        public void pumpInvokes()
        {
            // Pumps the calling thread's dispatcher, which need not be the wrapped object's
            // dispatcher.
            pumpInvokesOnCurrentThread();
        }

        public static void pumpInvokesOnCurrentThread()
        {
            // Create new nested message pump.
            DispatcherFrame nestedFrame = new DispatcherFrame();

            // Dispatch a callback to the current message queue, when getting called, 
            // this callback will end the nested message loop.
            // note that the priority of this callback should be lower than the that of user input.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                (SendOrPostCallback)delegate(object arg)
                {
                    DispatcherFrame frame = arg as DispatcherFrame;
                    // Queued at ApplicationIdle, so the nested frame first processes all pending
                    // work of higher priority, then this callback ends it and PushFrame returns.
                    frame.Continue = false; // Stops the frame
                },
            nestedFrame);

            // pump here
            Dispatcher.PushFrame(nestedFrame);
        }
    }
}
