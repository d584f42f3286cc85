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
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2SeggerLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    internal static class CSeggerChecksum
    {
        public static ushort calculate(byte[] a_data) { throw new System.NotImplementedException(); }
    }
}
