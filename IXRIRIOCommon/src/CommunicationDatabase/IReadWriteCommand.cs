/*
 * Contract for command types that CCommunicationDatabase creates with the parameterless
 * constructor and fills with parse, one table row each. The constraint makes TR and TW refer to
 * each other, so both command kinds share one CParameter<TR, TW> type. parse and loadCommandBinary
 * receive the name-keyed parameter dictionary for lookups.
 */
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
    public interface IReadWriteCommand<TR, TW> where TR : IReadWriteCommand<TR, TW>, new() where TW : IReadWriteCommand<TR, TW>, new()
    {
        int size { get; }
        void parse(CTurboDataTable a_commandTable, int a_nRow, Dictionary<string, CParameter<TR, TW>> a_parameterDict);
        void addTableColumns(CTurboDataTable a_commandTable);
        void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow);
        void saveCommandBinary(BinaryWriter a_writer);
        void loadCommandBinary(BinaryReader a_reader, Dictionary<string, CParameter<TR, TW>> a_parameterDict);
    }
}
