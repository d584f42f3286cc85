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
using System.IO;

namespace IXRIRIO.CommunicationDatabase
{
    public class CParameter<TR, TW> where TR : IReadWriteCommand<TR, TW>, new() where TW : IReadWriteCommand<TR, TW>, new() { }
}
