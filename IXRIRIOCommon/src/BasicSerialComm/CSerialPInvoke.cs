/*
 * Declares the kernel32 serial-port calls. CreateFile opens a port by name and returns a handle
 * that the other calls take and CloseHandle releases. Line settings travel in the DCB struct, read
 * with GetCommState and written back with SetCommState. PurgeComm clears buffers,
 * EscapeCommFunction drives modem lines and GetCommModemStatus reads them. With SetLastError,
 * Marshal.GetLastWin32Error gives the Win32 error after a failed call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// Declarations of the Windows serial port API (kernel32) used by the serial memory-pen transport.
    /// </summary>
    public static class CSerialPInvoke
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CreateFile(string a_strName, uint a_nAccess, uint a_nShareMode, IntPtr a_security, uint a_nCreation, uint a_nFlags, IntPtr a_template);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool PurgeComm(IntPtr a_handle, uint a_nFlags);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetCommState(IntPtr a_handle, out CSerialPInvoke.DCB a_dcb);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetCommState(IntPtr a_handle, ref CSerialPInvoke.DCB a_dcb);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr a_handle);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetCommModemStatus(IntPtr a_handle, out uint a_nStatus);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool EscapeCommFunction(IntPtr a_handle, uint a_nFunction);
        /// <summary>
        /// Sequential layout mirrors the native DCB; fPackedData packs the native bit-field flags
        /// into one uint, and DCBlength is the struct's size in bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DCB
        {
            public uint DCBlength;
            public uint BaudRate;
            public uint fPackedData;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public sbyte XonChar;
            public sbyte XoffChar;
            public sbyte ErrorChar;
            public sbyte EofChar;
            public sbyte EvtChar;
            public ushort wReserved1;
        }
    }
}
