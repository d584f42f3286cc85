using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    [Flags] public enum RWParameterErrorEnum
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
