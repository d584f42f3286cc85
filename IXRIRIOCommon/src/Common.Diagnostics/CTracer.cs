/*
 * Builds one line per call and sends it to Trace.WriteLine. Each public method only chooses a kind
 * label and a message. write puts the local time with milliseconds and the managed thread id
 * before them, and appends ': message' only when the message is not null.
 */
using System;
using System.Diagnostics;

namespace IXRIRIO.Common.Diagnostics
{
    /// <summary>
    /// Trace sink of the suite: writes to System.Diagnostics.Trace.
    /// </summary>
    public static class CTracer
    {
        public static void traceMethodBegin(string a_strMethod, params object[] a_args)
        {
            write("BEGIN", a_strMethod, formatArgs(a_args));
        }

        public static void traceMethodEnd(string a_strMethod, params object[] a_args)
        {
            write("END", a_strMethod, formatArgs(a_args));
        }

        public static void traceInfo(string a_strSource)
        {
            write("INFO", a_strSource, null);
        }

        public static void traceInfo(string a_strSource, string a_strMessage)
        {
            write("INFO", a_strSource, a_strMessage);
        }

        public static void traceWarning(string a_strSource, string a_strMessage)
        {
            write("WARNING", a_strSource, a_strMessage);
        }

        public static void traceError(string a_strSource, string a_strMessage)
        {
            write("ERROR", a_strSource, a_strMessage);
        }

        public static void traceException(string a_strSource, Exception a_exception, params object[] a_args)
        {
            // The exception text and the argument list are joined with no separator. A null
            // exception adds nothing, so traceException("Load", null, 3) gives "Load: (3)".
            write("EXCEPTION", a_strSource, a_exception + formatArgs(a_args));
        }

        private static string formatArgs(object[] a_args)
        {
            // Returning null rather than an empty string stops write from adding ': ', so
            // traceMethodBegin("Open") ends after the method name.
            if (a_args == null || a_args.Length == 0)
            {
                return null;
            }
            // Null entries print as 'null' and others through ToString, so 5, null, "x" become
            // "(5, null, x)".
            return "(" + string.Join(", ", Array.ConvertAll(a_args, a_arg => a_arg == null ? "null" : a_arg.ToString())) + ")";
        }

        private static void write(string a_strKind, string a_strSource, string a_strMessage)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + a_strKind + " " + a_strSource + (a_strMessage == null ? "" : ": " + a_strMessage));
        }
    }
}
