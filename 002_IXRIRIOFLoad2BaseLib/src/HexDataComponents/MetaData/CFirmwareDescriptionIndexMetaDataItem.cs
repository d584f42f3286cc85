namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Implements the meta data item of the firmware description index; its presence marks a file
  /// of a multi-processor device
  /// </summary>
  public class CFirmwareDescriptionIndexMetaDataItem : CBaseMetaDataItem<ushort>
  {
    /// <summary>Constant for the key of <see cref ="CFirmwareDescriptionIndexMetaDataItem"/></summary>
    public const string ITEM_KEY = "FW_DESC_INDEX";

    public override string key
    {
      get { return CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY; }
    }

    /// <summary>
    /// Sets the value by parsing the string to a ushort value
    /// </summary>
    public override void setValue(string a_strValue)
    {
      try
      {
        this.value = ushort.Parse(a_strValue);
      }
      catch (System.Exception ex)
      {
        throw new System.InvalidOperationException("The item could not be parsed from the string!", ex);
      }
    }
  }
}
