using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Implements the meta data item of the bootloader protocol
  /// </summary>
  public class CProtocolTypeMetaDataItem : CBaseMetaDataItem<CBootloaderProtocol.Variants>
  {
    /// <summary>Constant for the key of <see cref ="CProtocolTypeMetaDataItem"/></summary>
    public const string ITEM_KEY = "PROT_TYPE";

    public override string key
    {
      get { return CProtocolTypeMetaDataItem.ITEM_KEY; }
    }

    /// <summary>
    /// Sets the value from a name of <see cref="CBootloaderProtocol.Variants"/> (case is ignored)
    /// or its number
    /// </summary>
    public override void setValue(string a_strValue)
    {
      try
      {
        this.value = (CBootloaderProtocol.Variants)Enum.Parse(typeof(CBootloaderProtocol.Variants), a_strValue, true);
      }
      catch (System.Exception ex)
      {
        throw new System.InvalidOperationException("The item could not be parsed from the string!", ex);
      }
    }
  }
}
