/*
 * Implements the memory pen interface on a local file instead of a bus, for the small EEPROM only.
 * setCommunicationParameters supplies the file name, connectToDevice opens or creates the file and
 * keeps the stream, read and write seek to the address within that stream, and
 * disconnectFromDevice closes it. Progress callbacks are paced with 50 ms sleeps, and they only
 * run after the data has already been transferred.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace IXRIRIO.SdcMemoryPen
{
    class CMemPenFileCommunication : IMemPenCommunication
    {
        /// <summary>
        /// Stores current Filename
        /// </summary>
        private string m_strFilename;

        private FileStream m_fileStream;

        private string m_strConnection = "COM1";

        /// <summary>
        /// Device connection
        /// </summary>
        public string connection
        {
            get
            {
                return m_strConnection;
            }
            set
            {
                m_strConnection = value;
            }
        }

        /// <summary>
        /// Throws if no file name has been set or a stream is already open. A missing file is
        /// created with a length of 2048 bytes; an existing file is opened read/write at its
        /// current size.
        /// </summary>
        public void connectToDevice()
        {
            if (m_strFilename == null)
            {
                throw new ArgumentException("Unable to open file.");
            }
            if (m_fileStream != null)
            {
                throw new ArgumentException("File already open!");
            }
            if (File.Exists(m_strFilename))
            {
                m_fileStream = File.Open(m_strFilename, FileMode.Open, FileAccess.ReadWrite);
            }
            else
            {
                m_fileStream = File.Create(m_strFilename);
                m_fileStream.SetLength(2048);
            }
        }

        public void disconnectFromDevice()
        {
            if (m_fileStream == null)
            {
                throw new ArgumentException("File not open!");
            }
            m_fileStream.Close();
            m_fileStream = null;
        }

        /// <summary>
        /// Requires an open stream. The data is read first, then the loop calls the delegate
        /// a_nLength + 1 times (0 through a_nLength) with a 50 ms sleep each, so 100 bytes take
        /// about 5 seconds. Cancelling returns null, even though the read has already happened.
        /// </summary>
        public byte[] read(int a_nAddress, int a_nLength, bool a_bInLargeEEProm, progressDelegate a_progressDelegate)
        {
            if (a_bInLargeEEProm)
            {
                throw new Exception("Wrong EEPROM");
            }
            m_fileStream.Seek(a_nAddress, SeekOrigin.Begin);
            byte[] bytes = new byte[a_nLength];
            m_fileStream.Read(bytes, 0, a_nLength);
            for (int i = 0; i <= a_nLength; i++)
            {
                if (a_progressDelegate != null)
                {
                    bool bCancel;
                    a_progressDelegate(i, out bCancel);
                    if (bCancel)
                    {
                        return null;
                    }
                }
                Thread.Sleep(50);
            }
            return bytes;
        }

        /// <summary>
        /// The whole array is written before any progress is reported, so cancelling only ends the
        /// pacing loop early and does not undo the write. Writing past the end extends the file.
        /// </summary>
        public void write(int a_nAddress, byte[] a_nData, bool a_bInLargeEEProm, progressDelegate a_progressDelegate)
        {
            if (a_bInLargeEEProm)
            {
                throw new Exception("Wrong EEPROM");
            }
            m_fileStream.Seek(a_nAddress, SeekOrigin.Begin);
            m_fileStream.Write(a_nData, 0, a_nData.Length);
            for (int i = 0; i <= a_nData.Length; i++)
            {
                if (a_progressDelegate != null)
                {
                    bool bCancel;
                    a_progressDelegate(i, out bCancel);
                    if (bCancel)
                    {
                        return;
                    }
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Checks whether device is still conected
        /// </summary>
        public bool isMempenConnected
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if currently used communication supports large mempen memories
        /// </summary>
        public bool isLargeMempen
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Only a key that equals "filename" after trimming and lower-casing is used, and other
        /// keys are ignored. If several keys normalise to it, the last one in sorted order wins.
        /// </summary>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            foreach (KeyValuePair<string, string> p in a_communicationParameters)
            {
                if (p.Key.ToLowerInvariant().Trim() == "filename")
                {
                    m_strFilename = p.Value;
                }
            }
        }
    }

}
