/*
 * Declares a communication database that uses the logging command for both type arguments.
 */
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.MemopenAddOn
{
  public class CMempenLoggingDatabase : CCommunicationDatabase<CMempenLoggingDatabaseCommand,CMempenLoggingDatabaseCommand>
  {
  }
}
