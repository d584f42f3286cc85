using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcMemoryPen;

namespace IXRIRIO.Examples
{
    /// <summary>
    /// Writes id=value pairs into a memory-pen image file through the file transport of
    /// CSdcMemoryPen, reads them back and prints id, value and error of each.
    /// Usage: MemoryPen.exe penFile [CRCn=block] [FillWithZero=true|false] id=value ...
    /// </summary>
    public static class CProgram
    {
        public static int Main(string[] a_args)
        {
            if (a_args.Length < 2)
            {
                Console.WriteLine("Usage: MemoryPen.exe penFile [CRCn=s<crcAddr>=<start>:<end>] [FillWithZero=true] id=value ...");
                Console.WriteLine("  id: [s|l]address[;type][:mask|length], e.g. 0;1=12  2;2=-300  8;15:6=ABC");
                return 1;
            }
            SortedList<string, string> communicationParameters = new SortedList<string, string>();
            communicationParameters.Add("Filename", a_args[0]);
            List<string> ids = new List<string>();
            List<string> values = new List<string>();
            for (int i = 1; i < a_args.Length; i++)
            {
                int nSeparator = a_args[i].IndexOf('=');
                if (nSeparator < 0)
                {
                    Console.WriteLine("Not an id=value pair: " + a_args[i]);
                    return 1;
                }
                string strKey = a_args[i].Substring(0, nSeparator);
                string strValue = a_args[i].Substring(nSeparator + 1);
                if (strKey.StartsWith("CRC") || strKey == "FillWithZero" || strKey == "ParametersInLargeMempen")
                {
                    communicationParameters[strKey] = strValue;
                }
                else
                {
                    ids.Add(strKey);
                    values.Add(strValue);
                }
            }

            CSdcMemoryPen memoryPen = new CSdcMemoryPen();
            memoryPen.setCommunicationParameters(communicationParameters);
            memoryPen.connectToDevice();
            try
            {
                List<CReadWriteParameter> writeParameters = new List<CReadWriteParameter>();
                List<CReadWriteParameter> readParameters = new List<CReadWriteParameter>();
                for (int i = 0; i < ids.Count; i++)
                {
                    writeParameters.Add(new CReadWriteParameter() { id = ids[i], data = values[i] });
                    readParameters.Add(new CReadWriteParameter() { id = ids[i] });
                }
                memoryPen.writeGroupAsync("write", writeParameters);
                Console.WriteLine("write: " + errorString(waitForGroup(memoryPen, "write"), null));
                memoryPen.readGroupAsync("read", readParameters);
                Console.WriteLine("read: " + errorString(waitForGroup(memoryPen, "read"), null));
                foreach (CReadWriteParameter parameter in readParameters)
                {
                    Console.WriteLine(parameter.id + " = " + parameter.data + " (" + errorString(parameter.errorEnum, parameter.errorText) + ")");
                }
                return 0;
            }
            finally
            {
                memoryPen.disconnectFromDevice();
            }
        }

        private static string errorString(RWParameterErrorEnum a_error, string a_strText)
        {
            if (a_error == RWParameterErrorEnum.eNoError)
            {
                return "no error";
            }
            return "error " + (int)a_error + (a_strText == null ? "" : ": " + a_strText);
        }

        private static RWParameterErrorEnum waitForGroup(CSdcMemoryPen a_memoryPen, string a_strGroup)
        {
            RWParameterErrorEnum error;
            byte nProgress;
            do
            {
                Thread.Sleep(50);
                a_memoryPen.getAsyncGroupState(a_strGroup, out error, out nProgress);
            }
            while (nProgress < 100);
            a_memoryPen.clearGroup(a_strGroup);
            return error;
        }
    }
}
