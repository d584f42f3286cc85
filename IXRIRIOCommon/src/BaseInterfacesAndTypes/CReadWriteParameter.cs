using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// One parameter request and its result: id, data as text, error and the time it was served
    /// (CPerformanceCounter.getAbsoluteMS; 0 = not yet served).
    /// </summary>
    public class CReadWriteParameter
    {
        public CReadWriteParameter() { }
        public string id { get; set; }
        public string data { get; set; }
        public RWParameterErrorEnum errorEnum { get; set; }
        public string errorText { get; set; }
        public long timeStamp { get; set; }
    }
}
