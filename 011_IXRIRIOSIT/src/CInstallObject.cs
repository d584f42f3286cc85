using System;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Base for installable objects (a module, the whole package): holds the install actions and
    /// reports progress as text with the current step and the total.
    /// </summary>
    public abstract class CInstallObject
    {
        public delegate void ModuleInstallationProgressDelegate(object a_sender, CInstallObject.CModuleInstallationProgressEventArgs a_args);

        /// <summary>
        /// Progress of one module: a text, the current step and the number of steps.
        /// </summary>
        public class CModuleInstallationProgressEventArgs : EventArgs
        {
            private string m_strText;
            private int m_nValue;
            private int m_nMaxValue;

            public CModuleInstallationProgressEventArgs(string a_strText, int a_nValue, int a_nMaxValue)
            {
                m_strText = a_strText;
                m_nValue = a_nValue;
                m_nMaxValue = a_nMaxValue;
            }
            public string text
            {
                get
                {
                    return m_strText;
                }
            }
            public int Value
            {
                get
                {
                    return m_nValue;
                }
            }
            public int maxValue
            {
                get
                {
                    return m_nMaxValue;
                }
            }
        }

        protected string m_strDisplayName = "";
        protected int m_nProgessCount = 0;
        protected int m_nInstallSteps = 100;

        internal abstract int getInstallStepsCount();
        public abstract void install();

        public event ModuleInstallationProgressDelegate moduleInstallationEvent;

        /// <summary>
        /// Reports the step before counting it, so the first report carries step 0 and the last
        /// one (m_nInstallSteps) marks the object as finished.
        /// </summary>
        public virtual void OnModuleInstallation(string a_strText)
        {
            if (moduleInstallationEvent != null)
            {
                moduleInstallationEvent(this, new CModuleInstallationProgressEventArgs(m_strDisplayName + ": " + a_strText, m_nProgessCount, m_nInstallSteps));
            }
            m_nProgessCount++;
        }

        /// <summary>
        /// Passes on the progress of a part (a module of the package) unchanged.
        /// </summary>
        protected void raiseModuleInstallationEvent(object a_sender, CModuleInstallationProgressEventArgs a_args)
        {
            if (moduleInstallationEvent != null)
            {
                moduleInstallationEvent(a_sender, a_args);
            }
        }
    }
}
