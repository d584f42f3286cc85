namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Implements the meta data item of the application description
  /// </summary>
  public class CBootloaderStringsMetaDataItem : CBaseMetaDataItem<string>
  {
    /// <summary>Constant for the key of <see cref ="CBootloaderStringsMetaDataItem"/></summary>
    public const string ITEM_KEY = "APP_DESC";

    public override string key
    {
      get { return CBootloaderStringsMetaDataItem.ITEM_KEY; }
    }

    /// <summary>
    /// Takes the text as it is
    /// </summary>
    public override void setValue(string a_strValue)
    {
      this.value = a_strValue;
    }
  }
}
