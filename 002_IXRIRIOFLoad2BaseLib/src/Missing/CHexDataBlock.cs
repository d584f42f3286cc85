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
    public class CHexDataBlock
    {
        public CHexDataBlock(uint a_nStartAddress, byte[] a_data) { }
        public uint startAddress { get; }
        public byte[] data { get; }
        public IEnumerable<CHexDataBlock> split(int a_nMaxBytes) { throw new System.NotImplementedException(); }
    }
}
