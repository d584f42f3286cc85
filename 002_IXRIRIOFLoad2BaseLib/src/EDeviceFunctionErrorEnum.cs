namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Contains the possible error occurred while execution device functions
  /// </summary>
  public enum EDeviceFunctionErrorEnum
  {    
    /// <summary>
    /// NoError is the first member and so the default value of an unset field of this type.
    /// </summary>
    NoError,
    OtherError,
    Exception,
    Cancelled,
    CommunicationError,
    DeviceRangeViolation,
    FirmwareRangeOverlapping,
    ChecksumError,
    UnknownChecksumStatus,
    IncompatibleFirmware,
    FirmwareAreaNotEmpty,
    NoFirmwareAvailable,
    Timeout,
    NotSupported,
    NotConnected
  }
}
