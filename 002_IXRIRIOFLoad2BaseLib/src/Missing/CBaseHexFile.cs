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
using System.IO;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    public class CBaseHexFile
    {
        public SortedDictionary<string, IBaseMetaDataItem> metaDataDic { get; }
        public CRange range { get; }
        public string fileName { get; }
        public IEnumerable<CHexDataBlock> hexDataBlocks { get; }
        public void loadHexFile(Stream a_stream) { throw new System.NotImplementedException(); }
        public int getDataBytesCount() { throw new System.NotImplementedException(); }
        public CHexDataBlock[] splitData(int a_nMaxBlockLength, int a_nPageSize, byte a_nFillByte) { throw new System.NotImplementedException(); }
    }
}
