using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Builds the texts and files of an error report: the report text for an exception and a
    /// screenshot of the whole desktop.
    /// </summary>
    public static class CErrorReportHelper
    {
        /// <summary>
        /// Report text: time, application, system, then each exception of the inner-exception chain
        /// with type, message and stack trace.
        /// </summary>
        public static string generateErrorReport(Exception a_exception)
        {
            StringBuilder report = new StringBuilder();
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            report.AppendLine("Error report");
            report.AppendLine("Date: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if (entryAssembly != null)
            {
                report.AppendLine("Application: " + entryAssembly.GetName().Name + " " + entryAssembly.GetName().Version);
            }
            report.AppendLine("OS: " + Environment.OSVersion + " (" + (Environment.Is64BitOperatingSystem ? 64 : 32) + " Bit)");
            report.AppendLine("CLR: " + Environment.Version + " (" + (IntPtr.Size * 8) + " Bit process)");

            int nLevel = 0;
            for (Exception exception = a_exception; exception != null; exception = exception.InnerException)
            {
                report.AppendLine();
                report.AppendLine(nLevel == 0 ? "Exception:" : "Inner exception " + nLevel + ":");
                report.AppendLine("Type: " + exception.GetType().FullName);
                report.AppendLine("Message: " + exception.Message);
                report.AppendLine("Source: " + exception.Source);
                report.AppendLine("Stack trace:");
                report.AppendLine(exception.StackTrace);
                nLevel++;
            }
            return report.ToString();
        }

        /// <summary>
        /// Saves a PNG of the whole virtual screen to a new temporary file and returns its path, or
        /// null when the screen cannot be captured.
        /// </summary>
        public static string generateScreenShotFile()
        {
            try
            {
                Rectangle bounds = SystemInformation.VirtualScreen;
                string strFile = Path.Combine(Path.GetTempPath(), "screenshot" + Guid.NewGuid().ToString("N") + ".png");
                using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    }
                    bitmap.Save(strFile, ImageFormat.Png);
                }
                return strFile;
            }
            catch (Exception exception)
            {
                CTracer.traceException("CErrorReportHelper.generateScreenShotFile", exception);
                return null;
            }
        }
    }
}
