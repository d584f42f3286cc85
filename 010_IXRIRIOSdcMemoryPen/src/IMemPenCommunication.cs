/*
 * Contract for reaching a memory pen: a named connection, connect and disconnect, block reads and
 * writes by address with a large-EEPROM flag, and status queries. The progress callback lets the
 * caller request an abort during a transfer.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.SdcMemoryPen
{
    public interface IMemPenCommunication
    {
        string connection { get; set; }
        void connectToDevice();
        void disconnectFromDevice();
        Byte[] read(int a_nAddress, int a_nLength, bool a_bLargeEEprom,  progressDelegate a_progressDelegate);
        void write(int a_nAddress, Byte[] a_nData, bool a_bLargeEEprom,  progressDelegate a_progressDelegate);

        bool isMempenConnected { get; }
        bool isLargeMempen { get; }

        void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
    }

    public delegate void progressDelegate(int a_nByteProgress, out bool  a_bAbort);
}
