namespace MemopenAddOn
{
  /// <summary>
  /// The logging header of a large pen: serial number (l2), version (l6) and begin time (l8).
  /// </summary>
  internal class TLoggingHeader
  {
    public int nSerialNumber;
    public ushort nVersion;
    public uint nBeginTime;
  }
}
