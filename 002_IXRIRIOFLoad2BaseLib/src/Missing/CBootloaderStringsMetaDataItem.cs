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

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    public class CBootloaderStringsMetaDataItem : CBaseMetaDataItem<string>
    {
        public override string key { get; }
        public override void setValue(string a_strValue) { throw new System.NotImplementedException(); }
    }
}
