namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// Formats a firmware version for display: the version holds the major number and two minor digits
    /// (105 = "1.05", see CVersionMetaDataItem), the sub version follows, e.g. "1.05.3".
    /// </summary>
    internal static class CVersionFormatter
    {
        public static string getVersionText(ushort a_nVersion, ushort a_nSubVersion)
        {
            return string.Format("{0}.{1:00}.{2}", a_nVersion / 100, a_nVersion % 100, a_nSubVersion);
        }
    }
}
