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
    public static class CSerialPInvoke
    {
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern IntPtr CreateFile(string a_strName, uint a_nAccess, uint a_nShareMode, IntPtr a_security, uint a_nCreation, uint a_nFlags, IntPtr a_template);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern bool PurgeComm(IntPtr a_handle, uint a_nFlags);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern bool GetCommState(IntPtr a_handle, out CSerialPInvoke.DCB a_dcb);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern bool SetCommState(IntPtr a_handle, ref CSerialPInvoke.DCB a_dcb);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern bool CloseHandle(IntPtr a_handle);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern bool GetCommModemStatus(IntPtr a_handle, out uint a_nStatus);
        [System.Runtime.InteropServices.DllImport("native")]
        public static extern bool EscapeCommFunction(IntPtr a_handle, uint a_nFunction);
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
