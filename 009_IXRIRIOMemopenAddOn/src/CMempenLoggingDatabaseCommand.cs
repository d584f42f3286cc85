/*
 * Provides a command type that carries no data, so the logging database generic can be
 * instantiated. Parsing reads nothing and the size is zero. The table column, row item and binary
 * save and load operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.MemopenAddOn
{
  public class CMempenLoggingDatabaseCommand : IReadWriteCommand<CMempenLoggingDatabaseCommand,CMempenLoggingDatabaseCommand>
  {

    /// <summary>
    /// Reads nothing from the row, so parsing yields no command data.
    /// </summary>
    public void parse( CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<CMempenLoggingDatabaseCommand,CMempenLoggingDatabaseCommand>> a_parameterDict )
    {
    }

    public int size
    {
      get { return 0; }
    }

    public void addTableColumns( CTurboDataTable a_commandTable )
    {
      throw new NotSupportedException();
    }

    public void setTableRowItems( CTurboDataTable a_commandTable, int a_nRow )
    {
      throw new NotSupportedException();
    }

    public void saveCommandBinary( BinaryWriter a_binaryWriter )
    {
      throw new NotSupportedException();
    }

    public void loadCommandBinary( BinaryReader a_binaryReader, Dictionary<string, CParameter<CMempenLoggingDatabaseCommand,CMempenLoggingDatabaseCommand>> a_parameterDict )
    {
      throw new NotSupportedException();
    }
  }
}
