namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Specifies a base meta data item
  /// </summary>
  public interface IBaseMetaDataItem
  {
    /// <summary>
    /// Gets the key
    /// </summary>
    string key
    {
      // Each implementation returns a fixed key, which identifies the item kind, e.g. "FW_VER".
      get;
    }

    /// <summary>
    /// Sets the value by passing a string
    /// </summary>
    /// <param name="a_strValue">The value which should be parsed</param>
    void setValue(string a_strValue);
  }
}
