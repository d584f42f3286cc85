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
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.CoreObjects
{
    public class CAnsiCFormatProvider : IFormatProvider, ICustomFormatter
    {
        public CAnsiCFormatProvider() { }
        public object GetFormat(Type a_formatType) { throw new System.NotImplementedException(); }
        public string Format(string a_strFormat, object a_arg, IFormatProvider a_formatProvider) { throw new System.NotImplementedException(); }
    }
}
