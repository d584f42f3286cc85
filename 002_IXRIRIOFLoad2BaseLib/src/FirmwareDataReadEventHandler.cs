namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// A delegate for indicating new firmware data 
  /// </summary>
  public delegate void FirmwareDataReadEventHandler(object a_sender, CFirmwareDataReadEventArgs a_firmwareDataReadEventArgs);  
}
