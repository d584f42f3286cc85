using System.Threading;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Thread wrapper: startThread runs workerMain on a background thread, stopThread asks it to end by
    /// setting m_bTerminate, waitForTerminate blocks until it has ended.
    /// </summary>
    public abstract class CMyBaseWorkerThread
    {
        protected volatile bool m_bTerminate;
        private Thread m_thread;

        protected CMyBaseWorkerThread()
        {
        }

        protected abstract int workerMain();

        public void startThread()
        {
            lock (this)
            {
                if (m_thread != null && m_thread.IsAlive)
                {
                    return;
                }
                m_bTerminate = false;
                m_thread = new Thread(() => workerMain());
                m_thread.IsBackground = true;
                m_thread.Name = GetType().Name;
                m_thread.Start();
            }
        }

        public void stopThread()
        {
            m_bTerminate = true;
        }

        public void waitForTerminate()
        {
            Thread thread = m_thread;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }
    }
}
