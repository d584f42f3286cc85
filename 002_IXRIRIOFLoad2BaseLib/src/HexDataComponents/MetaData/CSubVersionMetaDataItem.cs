namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Implements a meta data item
  /// </summary>
  public class CSubVersionMetaDataItem : CBaseMetaDataItem<ushort>
  {
    /// <summary>Constant for the key of <see cref ="CSubVersionMetaDataItem"/></summary>
    public const string ITEM_KEY = "FW_SUB_VER";

    /// <summary>
    /// Gets the meta data key
    /// </summary>
    public override string key
    {
      get { return CSubVersionMetaDataItem.ITEM_KEY; }
    }
   
    /// <summary>
    /// Sets the value by parsing the string to a ushort value
    /// </summary>
    /// <param name="a_strValue">The value which should be parsed</param>
    public override void setValue(string a_strValue)
    {
      //Updates the value
      try
      {
        // Same parsing rule as the version item: whole number 0 to 65535, otherwise the parse
        // exception is wrapped.
        this.value = ushort.Parse(a_strValue);        
      }
      catch (System.Exception ex)
      {
        throw new System.InvalidOperationException("The item could not be parsed from the string!", ex);
      }          
    }
  }
}
