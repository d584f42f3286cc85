namespace IXRIRIO.FLoad2SspLib
{
  //! Device type selector of the SSP SCM ("devicetype" communication parameter)
  internal enum ESspDeviceType
  {
    //! The device type is specified by the bootloader database given to the SCM
    eSpecify = 0,
  }
}
