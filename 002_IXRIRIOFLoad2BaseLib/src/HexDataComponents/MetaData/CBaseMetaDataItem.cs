namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Implements a base meta data item
  /// </summary>
  public abstract class CBaseMetaDataItem<TValueType> : IBaseMetaDataItem
  {
    /// <summary>
    /// Gets the meta data key
    /// </summary>
    public abstract string key
    {
      get;
    }

    /// <summary>
    /// Gets the value
    /// </summary>
    public TValueType value
    {
      get;
      // Only derived items assign the value, normally from setValue, so it holds the type default
      // until a string has been parsed.
      protected set;
    }
   
    /// <summary>
    /// Sets the value
    /// </summary>
    /// <param name="a_strValue">The value which should be parsed</param>
    public abstract void setValue(string a_strValue);
    
    /// <summary>
    /// Converts the meta data item to its string representation
    /// </summary>
    /// <returns>The string representation of the value.</returns>
    public override string ToString()
    {
      // The output has the form key=value, e.g. "FW_SUB_VER=3"; a null value gives an empty value
      // part.
      return string.Concat(this.key, "=", this.value);
    }
  }
}
