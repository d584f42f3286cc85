/*
 * Icon kinds a provider message box can show, numbered zero to four.
 */
namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxIcon
    {
        Error = 0,
        Warning = 1,
        Exclamation = 2,
        Question = 3,
        Info = 4,
    }
}
