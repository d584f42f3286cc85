using System;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib
{
  public static class CBootloaderProtocol
  {
    #region Enums

    /// <summary>
    /// A flags enum: both SSP versions include the SSP bit, so SSP_5_1 is 0x06 and SSP_5_2 is 0x0A.
    /// </summary>
    [System.Flags]
    public enum Variants
    {
      /// <summary>
      /// The bootloader protocol type is not known or undefined.
      /// </summary>
      Unknown = 0x00,

      /// <summary>
      /// The original Segger bootloader protocol is to be used.
      /// </summary>
      Segger = 0x01,

      /// <summary>
      /// The SSP variant of the Segger protocol is to be used.
      /// </summary>
      SSP = 0x02,

      /// <summary>
      /// The SSP variant 5.1 is to be used.
      /// </summary>
      SSP_5_1 = Variants.SSP | 0x04,

      /// <summary>
      /// The SSP variant 5.2 is to be used.
      /// </summary>
      SSP_5_2 = Variants.SSP | 0x08,
      None = Unknown, SEGGER_J_LINK = Segger, V1 = Segger, V2 = Segger, SSP5 = SSP_5_1, SSP52 = SSP_5_2, SSP_I2C = SSP, SSP_UART = SSP_5_1, SSP_USB = SSP_5_2, SSP6 = 0x10
    };

    #endregion


    public static Variants getProtocolTypeOfFile(CBaseHexFile a_firmwareFile)
    {
      if (null == a_firmwareFile)
      {
        throw new ArgumentNullException("The firmware file may not be null!");
      }

      // This cast throws an InvalidCastException if the PROT_TYPE entry is not a
      // CProtocolTypeMetaDataItem.
      if (a_firmwareFile.metaDataDic.ContainsKey("PROT_TYPE"))
      {
        return (((CProtocolTypeMetaDataItem)(a_firmwareFile.metaDataDic["PROT_TYPE"])).value);
      }

      return (CBootloaderProtocol.Variants.Unknown);
    }

    /// <summary>
    /// True for SSP, SSP_5_1 and SSP_5_2, because each of them contains the SSP bit; false for
    /// Segger and Unknown.
    /// </summary>
    public static bool isSSP(Variants a_protocol)
    {
      return (Variants.SSP == (a_protocol & Variants.SSP));
    }
  }
}
