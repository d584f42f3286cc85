using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Result of a parameter request. Every "no error" spelling
    /// the parts use is 0, and eReadError (text in errorText) is RPE_ERROR_TEXT.
    /// </summary>
    public enum RWParameterErrorEnum
    {
        NoError = 0,
        noError = 0,
        NOERROR = 0,
        SUCCESS = 0,
        NONE = 0,
        okay = 0,
        eNoError = 0,
        eReadError = 1,
        DATA = 2,
        STRUCT_BROKEN = 4,
        COMMAND_CANCELED = 8,
        Timeout = 16,
        RPE_NO_ANSWER_FROM_DEVICE = 32,
        RPE_ERROR_TEXT = eReadError,
    }
}
