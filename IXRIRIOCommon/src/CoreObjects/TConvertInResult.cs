/*
 * Value type that returns an icon index and a string value together.
 */
namespace IXRIRIO.CoreObjects
{
    public struct TConvertInResult
    {
        public int iconIndex;
        public string Value;
    }
}
