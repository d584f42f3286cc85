/*
 * Checks the exception report text and its HTML form, the temporary screenshot file, and that
 * sending mail without a mail system returns false with a reason.
 */
using System;
using System.IO;
using System.Reflection;
using IXRIRIO.BaseTools;
using IXRIRIO.Win32Mapi;
using Xunit;

namespace IXRIRIO.Tests.WPFControls
{
    /// <summary>
    /// The non-WPF part of the handled-exception dialog: report text, screenshot, mail.
    /// </summary>
    public class CErrorReportTests
    {
        [Fact]
        public void reportListsTheWholeExceptionChain()
        {
            Exception exception;
            try
            {
                // Thrown and caught so the exception carries a stack trace naming this test
                // method, which the report must include.
                throw new TargetInvocationException(new InvalidOperationException("inner <fault>"));
            }
            catch (Exception caught)
            {
                exception = caught;
            }

            string strReport = CErrorReportHelper.generateErrorReport(exception);

            Assert.Contains("Type: System.Reflection.TargetInvocationException", strReport);
            Assert.Contains("Inner exception 1:", strReport);
            Assert.Contains("Message: inner <fault>", strReport);
            Assert.Contains(nameof(reportListsTheWholeExceptionChain), strReport);

            // The conversion escapes angle brackets and turns line breaks into <br>, so no double
            // newline survives.
            string strHtml = CMapi.convertToHTMLString(strReport);
            Assert.Contains("inner &lt;fault&gt;<br>", strHtml);
            Assert.DoesNotContain("\n\n", strHtml);
        }

        [Fact]
        public void screenShotIsATemporaryPngFile()
        {
            string strFile = CErrorReportHelper.generateScreenShotFile();

            Assert.NotNull(strFile);
            byte[] header = new byte[4];
            using (FileStream stream = File.OpenRead(strFile))
            {
                stream.Read(header, 0, 4);
            }
            // Deleted before asserting so a failing check leaves no temporary file.
            File.Delete(strFile);
            // Every PNG file starts with these four bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, header);
        }

        [Fact]
        public void sendWithoutMailSystemFailsWithReason()
        {
            CMapi mail = new CMapi();
            mail.AddRecip("feedback@vendor.example", null, false);
            mail.Attach(null);

            // Send returns false, and Error then holds a non-empty reason that starts with a
            // space.
            Assert.False(mail.Send("subject", null));
            Assert.StartsWith(" ", mail.Error());
            Assert.True(mail.Error().Trim().Length > 0);
        }
    }
}
