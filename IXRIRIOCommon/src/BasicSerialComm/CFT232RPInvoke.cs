using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.BasicSerialComm
{
    public static class CFT232RPInvoke
    {
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_CreateDeviceInfoList(out uint a_nDevices);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_GetDeviceInfoDetail(uint a_nIndex, out uint a_nFlags, out uint a_nType, out uint a_nId, out uint a_nLocId, StringBuilder a_serial, StringBuilder a_description, out uint a_handle);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Open(int a_nIndex, out IntPtr a_handle);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Close(IntPtr a_handle);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetBitMode(IntPtr a_handle, byte a_nMask, byte a_nMode);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_ResetDevice(IntPtr a_handle);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_GetQueueStatus(IntPtr a_handle, out uint a_nBytes);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Read(IntPtr a_handle, byte[] a_buffer, uint a_nToRead, out uint a_nRead);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_Write(IntPtr a_handle, byte[] a_buffer, uint a_nToWrite, out uint a_nWritten);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetUSBParameters(IntPtr a_handle, uint a_nInSize, uint a_nOutSize);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetChars(IntPtr a_handle, byte a_event, byte a_eventEnable, byte a_error, byte a_errorEnable);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetTimeouts(IntPtr a_handle, uint a_nReadTimeout, uint a_nWriteTimeout);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern CFT232RPInvoke.FT_STATUS FT_SetLatencyTimer(IntPtr a_handle, byte a_nLatency);
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
        }
    }
}
