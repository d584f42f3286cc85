/*
 * Exposes an application language and extra values looked up by string key.
 */
namespace IXRIRIO.CoreObjects
{
    public interface IApplicationInfo
    {
        string language { get; }
        object getAdditionalValue(string a_strKey);
    }
}
