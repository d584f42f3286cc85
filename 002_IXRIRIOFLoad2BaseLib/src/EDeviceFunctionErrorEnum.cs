/*
 * Lists the error outcomes of device functions, numbered from zero in declaration order; the last
 * line only adds alias names for existing values.
 */
namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Contains the possible error occurred while execution device functions
  /// </summary>
  public enum EDeviceFunctionErrorEnum
  {    
    /// <summary>
    /// As value 0, NoError is also what an unassigned field of this type holds.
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
    NotConnected,
    /// <summary>
    /// Each alias shares a value with a member, and UserAbort chains through INCORRECT_DATA to
    /// OtherError, so comparisons and ToString cannot tell aliases apart.
    /// </summary>
    NOERROR = NoError, None = NoError, Success = NoError, CANCELED = Cancelled, COMMAND_CANCELED = Cancelled, FATAL = Exception, VALIDATION_FAILED = ChecksumError, FLASH_MEMORY_NOT_ERASED = FirmwareAreaNotEmpty, COMPATIBILITY_CODE_MISMATCH = IncompatibleFirmware, DEVICE_FW_MEMORYSIZE_TOO_SMALL = DeviceRangeViolation, DEVICE_FUNCTION_FAILED = CommunicationError, COMMAND_INDICATED_ERROR = CommunicationError, Failed = OtherError, INCORRECT_DATA = OtherError, UserAbort = INCORRECT_DATA
  }
}
