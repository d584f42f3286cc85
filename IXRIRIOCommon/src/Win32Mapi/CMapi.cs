/*
 * Collects recipients and file attachments, then Send hands them to the default mail client
 * through MAPISendMail. Send copies the lists into unmanaged arrays and calls the function with
 * logon UI and the compose dialog. Whether the call succeeds, fails or throws, it frees those
 * arrays afterwards and stores a result code and its text, which Error returns. The recipient and
 * attachment lists are never cleared, so calling Send again repeats them. convertToHTMLString is a
 * separate helper for preparing a body as HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.Win32Mapi
{
    /// <summary>
    /// Sends a mail through Simple MAPI (MAPISendMail of MAPI32.DLL): the default mail client opens
    /// the message with its recipients and attachments for the user to send.
    /// </summary>
    public class CMapi
    {
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// Indexed by the value MAPISendMail returns; codes outside this table get a generic "MAPI
        /// error n" text in Send.
        /// </summary>
        private static readonly string[] m_strErrorTexts = new string[]
        {
            "OK", "User abort", "General MAPI failure", "MAPI login failure", "Disk full",
            "Insufficient memory", "Access denied", "Reserved", "Too many sessions", "Too many files",
            "Too many recipients", "Attachment not found", "Attachment open failure",
            "Attachment write failure", "Unknown recipient", "Bad recipient type", "No messages",
            "Invalid message", "Text too large", "Invalid session", "Type not supported",
            "Ambiguous recipient", "Message in use", "Network failure", "Invalid edit fields",
            "Invalid recipients", "Not supported"
        };

        /// <summary>
        /// A class rather than a struct, so it is passed to the native call by reference. Field
        /// order and sizes must match the native layout, and strings are marshalled as ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public int flFlags;
            /// <summary>
            /// Left as IntPtr.Zero by Send, so no originator is passed.
            /// </summary>
            public IntPtr lpOriginator;
            public int nRecipCount;
            /// <summary>
            /// Pointer to a contiguous MapiRecipDesc array built by allocArray and freed by
            /// freeArray; nRecipCount gives its length.
            /// </summary>
            public IntPtr lpRecips;
            public int nFileCount;
            public IntPtr lpFiles;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int ulReserved;
            public int ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public int ulEIDSize;
            /// <summary>
            /// Left as IntPtr.Zero by AddRecip, so recipients are given only by name and address.
            /// </summary>
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            public int nPosition;
            public string lpszPathName;
            public string lpszFileName;
            /// <summary>
            /// Left as IntPtr.Zero, so no file type is passed.
            /// </summary>
            public IntPtr lpFileType;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr a_session, IntPtr a_hwnd, MapiMessage a_message, int a_nFlags, int a_nReserved);

        /// <summary>
        /// Kept as ready-to-marshal descriptors and reused by every Send.
        /// </summary>
        private List<MapiRecipDesc> m_recipients = new List<MapiRecipDesc>();
        private List<string> m_strAttachments = new List<string>();
        /// <summary>
        /// 0 means success; -1 is set when the native call itself could not be made.
        /// </summary>
        private int m_nLastError;
        private string m_strLastError = "";

        public CMapi()
        {
        }

        /// <summary>
        /// Adds a recipient (To, or Cc when a_bCC is true); without a name the address is shown.
        /// </summary>
        public void AddRecip(string a_strAddress, string a_strName, bool a_bCC)
        {
            MapiRecipDesc recipient = new MapiRecipDesc();
            recipient.ulRecipClass = a_bCC ? MAPI_CC : MAPI_TO;
            // A null name falls back to the address. An empty name is kept as it is.
            recipient.lpszName = a_strName ?? a_strAddress;
            // The address is passed with an "SMTP:" type prefix.
            recipient.lpszAddress = "SMTP:" + a_strAddress;
            m_recipients.Add(recipient);
        }

        /// <summary>
        /// Adds a file attachment; a null path (e.g. no screenshot was made) adds nothing.
        /// </summary>
        public void Attach(string a_strFile)
        {
            if (a_strFile != null)
            {
                m_strAttachments.Add(a_strFile);
            }
        }

        /// <summary>
        /// Hands the message to the mail client; false when it was not sent (see Error).
        /// </summary>
        public bool Send(string a_strSubject, string a_strBody)
        {
            MapiMessage message = new MapiMessage();
            message.lpszSubject = a_strSubject;
            message.lpszNoteText = a_strBody;
            // The counts are set before the arrays are built; allocArray returns IntPtr.Zero for
            // an empty list, which matches a count of 0.
            message.nRecipCount = m_recipients.Count;
            message.nFileCount = m_strAttachments.Count;
            // The name shown for each attachment is the last part of its path, for example
            // "logs\trace.txt" gives "trace.txt".
            List<MapiFileDesc> files = m_strAttachments.ConvertAll(strFile => new MapiFileDesc() { nPosition = -1, lpszPathName = strFile, lpszFileName = Path.GetFileName(strFile) });
            try
            {
                message.lpRecips = allocArray(m_recipients);
                message.lpFiles = allocArray(files);
                // No session and no owner window. MAPI_LOGON_UI lets the client log on
                // interactively, and MAPI_DIALOG opens the message in the client's dialog.
                m_nLastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // For example, 1 gives "User abort", and 30, which lies past the table, gives
                // "MAPI error 30".
                m_strLastError = m_nLastError >= 0 && m_nLastError < m_strErrorTexts.Length ? m_strErrorTexts[m_nLastError] : "MAPI error " + m_nLastError;
            }
            catch (Exception exception)
            {
                // No MAPI32.DLL (no mail client, or not Windows).
                CTracer.traceException("CMapi.Send", exception);
                // -1 is not a MAPI result code, so it cannot be mistaken for success.
                m_nLastError = -1;
                m_strLastError = "Simple MAPI is not available: " + exception.Message;
            }
            finally
            {
                // Runs even when allocation or the native call threw. A pointer that was never set
                // is IntPtr.Zero, and freeArray skips it.
                freeArray<MapiRecipDesc>(message.lpRecips, m_recipients.Count);
                freeArray<MapiFileDesc>(message.lpFiles, files.Count);
            }
            // Only result 0 counts as sent; a user abort returns false.
            return m_nLastError == 0;
        }

        /// <summary>
        /// Text of the result of the last Send, starting with a blank so it can follow a sentence.
        /// </summary>
        public string Error()
        {
            // Returns " OK" after a successful Send and " " before any Send.
            return " " + m_strLastError;
        }

        /// <summary>
        /// HTML-encodes a text and keeps its line breaks and indentation.
        /// </summary>
        public static string convertToHTMLString(string a_strText)
        {
            // Encoding comes first, so the markup added below is not escaped itself; null becomes
            // "".
            string strHtml = WebUtility.HtmlEncode(a_strText ?? "");
            // Unifies CRLF, lone CR and LF before turning each break into "<br>" plus CRLF, so a
            // CRLF is not converted twice.
            strHtml = strHtml.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br>\r\n");
            // A tab becomes four non-breaking spaces, and two spaces become "&nbsp; ", so runs of
            // spaces are not collapsed by HTML.
            return strHtml.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;").Replace("  ", "&nbsp; ");
        }

        /// <summary>
        /// Lays out all items back to back in one HGlobal block of SizeOf(T) bytes each. The
        /// strings inside are allocated in unmanaged memory, so the block must be released through
        /// freeArray and not just FreeHGlobal.
        /// </summary>
        private static IntPtr allocArray<T>(List<T> a_items)
        {
            if (a_items.Count == 0)
            {
                return IntPtr.Zero;
            }
            int nSize = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(nSize * a_items.Count);
            for (int i = 0; i < a_items.Count; i++)
            {
                // fDeleteOld is false because the block is freshly allocated and holds nothing to
                // free.
                Marshal.StructureToPtr(a_items[i], IntPtr.Add(ptr, i * nSize), false);
            }
            return ptr;
        }

        /// <summary>
        /// a_nCount must equal the count passed to allocArray. DestroyStructure frees the
        /// marshalled strings of each element before the block itself is released.
        /// </summary>
        private static void freeArray<T>(IntPtr a_ptr, int a_nCount)
        {
            if (a_ptr == IntPtr.Zero)
            {
                return;
            }
            int nSize = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < a_nCount; i++)
            {
                Marshal.DestroyStructure(IntPtr.Add(a_ptr, i * nSize), typeof(T));
            }
            Marshal.FreeHGlobal(a_ptr);
        }
    }
}
