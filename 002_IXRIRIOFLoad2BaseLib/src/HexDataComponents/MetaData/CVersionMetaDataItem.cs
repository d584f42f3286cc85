namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Implements a meta data item
  /// </summary>
  public class CVersionMetaDataItem : CBaseMetaDataItem<ushort>
  {
    /// <summary>Constant for the key of <see cref ="CVersionMetaDataItem"/></summary>
    public const string ITEM_KEY = "FW_VER";

    /// <summary>
    /// Gets the meta data key
    /// </summary>
    public override string key
    {
      get { return CVersionMetaDataItem.ITEM_KEY; }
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
        // ushort.Parse accepts only whole numbers from 0 to 65535 with the current culture, so
        // "1.05" or "70000" fails.
        this.value = ushort.Parse(a_strValue);        
      }
      catch (System.Exception ex)
      {
        // Any parse failure, including null or overflow, is rethrown as one exception type with
        // the original as inner exception.
        throw new System.InvalidOperationException("The item could not be parsed from the string!", ex);
      }          
    }

    /// <summary>
    /// Converts a version string of format [MajorVersion].[MinorVersion] into a
    /// string version of format &lt;major version&gt; &lt;major version&gt; &lt;minor version &gt; &lt;minor version&gt;
    /// (according to the extendedNamurVersion). If the minor version is not 2-digit an exception will be thrown.
    /// </summary>
    /// <param name="a_strValue">The source string</param>
    /// <returns>Returns the converted string</returns>
    public static string convertVersionToExtendedNamurVersion(string a_strValue)
    {
        if (string.IsNullOrEmpty(a_strValue))
        {
            throw new System.ArgumentNullException("The source string may not be null or empty!");
        }

        // Empty entries are dropped, so "1..05" still yields two parts and passes this check.
        string[] parts = a_strValue.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2)
        {
            throw new System.ArgumentException("The source string must be of format \"[MajorNumber].[MinorNumber]\"!");
        }

        // Requiring exactly two minor digits keeps the concatenation unambiguous, e.g. "1.05"
        // becomes "105" and "12.34" becomes "1234".
        if (parts[1].Length != 2)
        {
            throw new System.ArgumentException("The minor number must consist of 2 diggits!");
        }

        a_strValue = a_strValue.Replace(".", string.Empty);

        ushort version = 0;        

        // The joined digits must fit a ushort, so "655.35" (65535) is the largest accepted version
        // and "655.36" fails.
        if (!ushort.TryParse(a_strValue, out version))
        {
            throw new System.ArgumentOutOfRangeException("The source version may not be negative or greater than \"655.35\"!");
        }

        // The digit string is returned rather than the parsed number, so a leading zero such as
        // "01.05" stays as "0105".
        return a_strValue;
    }
  }
}
