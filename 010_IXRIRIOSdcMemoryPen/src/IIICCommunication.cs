/*
 * Byte-level I²C operations a transport offers: open and close, start and stop conditions, sending
 * bytes with ACK result, and receiving byte runs with progress.
 */
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcMemoryPen
{
    internal interface IIICCommunication
    {
        void openConnection(string a_strConnection);
        void closeConnection();
        bool isDeviceConnected { get; }
        bool sendByte(byte a_nValue);
        void sendStart();
        void sendStop();
        byte[] receiveBytes(int a_nLength, progressDelegate a_progressDelegate);
        CBaseLanguageResourceManager rm { get; set; }
    }
}
