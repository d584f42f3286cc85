/*
 * Declares P/Invoke entry points into the FTDI D2XX library, FTD2XX.dll, which has to be loadable
 * at run time or the first call throws DllNotFoundException. FT_CreateDeviceInfoList counts the
 * devices, which are then addressed by index. FT_Open yields an IntPtr handle that the other
 * device calls take and FT_Close releases. Each call returns FT_STATUS, of which only FT_OK (0) is
 * named here.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// Declarations of the FTDI D2XX driver calls (FTD2XX.dll) used by the FTDI memory-pen transport.
    /// </summary>
    public static class CFT232RPInvoke
    {
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_CreateDeviceInfoList(out uint a_nDevices);
        /// <summary>
        /// The two StringBuilder arguments receive the serial number and the description, and need
        /// enough capacity before the call because the native side writes into their buffers.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_GetDeviceInfoDetail(uint a_nIndex, out uint a_nFlags, out uint a_nType, out uint a_nId, out uint a_nLocId, StringBuilder a_serial, StringBuilder a_description, out uint a_handle);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Open(int a_nIndex, out IntPtr a_handle);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Close(IntPtr a_handle);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetBitMode(IntPtr a_handle, byte a_nMask, byte a_nMode);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_ResetDevice(IntPtr a_handle);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_GetQueueStatus(IntPtr a_handle, out uint a_nBytes);
        /// <summary>
        /// a_nRead holds the count actually read, which can be less than a_nToRead when the read
        /// timeout set by FT_SetTimeouts runs out.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Read(IntPtr a_handle, byte[] a_buffer, uint a_nToRead, out uint a_nRead);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Write(IntPtr a_handle, byte[] a_buffer, uint a_nToWrite, out uint a_nWritten);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetUSBParameters(IntPtr a_handle, uint a_nInSize, uint a_nOutSize);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetChars(IntPtr a_handle, byte a_event, byte a_eventEnable, byte a_error, byte a_errorEnable);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetTimeouts(IntPtr a_handle, uint a_nReadTimeout, uint a_nWriteTimeout);
        [DllImport("FTD2XX.dll")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetLatencyTimer(IntPtr a_handle, byte a_nLatency);
        /// <summary>
        /// Backed by uint to match the native status type.
        /// </summary>
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
        }
    }
}
