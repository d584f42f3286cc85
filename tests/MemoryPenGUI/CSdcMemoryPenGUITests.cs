/*
 * Tests the memory pen plug-in from the host's side. Communication parameters are set on the
 * plug-in, reads and writes run through its remote client connection, and error codes and texts
 * are read off the result. Each test gets a fresh plug-in and a file name of its own, and Dispose
 * disconnects and deletes that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcMemoryPenGUI;
using Xunit;

namespace IXRIRIO.Tests.MemoryPenGUI
{
    public class CSdcMemoryPenGUITests : IDisposable
    {
        private readonly string m_strFile = Path.Combine(Path.GetTempPath(), "pengui_" + Guid.NewGuid().ToString("N") + ".bin");
        private readonly CSdcMemoryPenGUI m_gui = new CSdcMemoryPenGUI();

        public void Dispose()
        {
            m_gui.remoteClientConnection.disconnectFromDevice();
            File.Delete(m_strFile);
        }

        /// <summary>
        /// Wraps one id and data pair in a list for the shared run helper and hands back that same
        /// object, so its error code and data can be checked after the call.
        /// </summary>
        private CReadWriteParameter transfer(bool a_bWrite, string a_strId, string a_strData)
        {
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>() { new CReadWriteParameter() { id = a_strId, data = a_strData } };
            MemoryPen.CSdcMemoryPenTests.run(m_gui.remoteClientConnection, a_bWrite, parameters);
            return parameters[0];
        }

        [Fact]
        public void hostReachesThePenThroughThePlugInWithMergedParameters()
        {
            m_gui.setCommunicationParameters(new SortedList<string, string>() { { "Filename", m_strFile } });
            // Set in a second call; the Filename from the first call is still expected afterwards,
            // so calls add to the parameters instead of replacing them.
            m_gui.setCommunicationParameters(new SortedList<string, string>() { { "FillWithZero", "true" } });
            m_gui.remoteClientConnection.connectToDevice();

            Assert.Equal(m_strFile, m_gui.getCommunicationParameter("Filename"));
            // Writes 42 under id 0;1 and reads it back through the same connection.
            Assert.Equal(RWParameterErrorEnum.eNoError, transfer(true, "0;1", "42").errorEnum);
            Assert.Equal("42", transfer(false, "0;1", null).data);
        }

        [Fact]
        public void driverErrorTextReachesTheHostThroughTheErrorText()
        {
            m_gui.setCommunicationParameters(new SortedList<string, string>() { { "Filename", m_strFile } });
            m_gui.remoteClientConnection.connectToDevice();

            // Only Filename is set here, unlike the first test, and this read is expected to come
            // back as a CRC error reported through the error text.
            CReadWriteParameter parameter = transfer(false, "0;1", null);

            Assert.Equal(RWParameterErrorEnum.RPE_ERROR_TEXT, parameter.errorEnum);
            Assert.Equal("CRC error in a memory pen block.", m_gui.getParameterErrorText(parameter));
            Assert.Equal("No answer from the memory pen.", m_gui.getParameterErrorEnumText(RWParameterErrorEnum.RPE_NO_ANSWER_FROM_DEVICE));
            // A code without a text of its own is expected to come back as its name.
            Assert.Equal("DATA", m_gui.getParameterErrorEnumText(RWParameterErrorEnum.DATA));
        }
    }
}
