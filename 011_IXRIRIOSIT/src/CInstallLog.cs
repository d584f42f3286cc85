using System;
using System.Text;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Collects the lines of the install/uninstall log in memory; CSIT.closeLog writes them into a zip.
    /// </summary>
    public static class CInstallLog
    {
        private static StringBuilder m_sbLog = new StringBuilder();
        private static object m_lock = new object();

        public static void writeLogLine(string a_strLine)
        {
            lock (m_lock)
            {
                m_sbLog.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                m_sbLog.Append(" ");
                m_sbLog.Append(a_strLine);
                m_sbLog.Append("\r\n");
            }
        }

        /// <summary>
        /// The collected text, or null when nothing was written since the last clearLog.
        /// </summary>
        public static string getLogString()
        {
            lock (m_lock)
            {
                if (m_sbLog.Length == 0)
                {
                    return null;
                }
                return m_sbLog.ToString();
            }
        }

        public static void clearLog()
        {
            lock (m_lock)
            {
                m_sbLog.Length = 0;
            }
        }
    }
}
