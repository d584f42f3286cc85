/*
 * Results a provider message box returns: OK or one of two buttons.
 */
namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxResultEx
    {
        OK = 0,
        Button1 = 1,
        Button2 = 2,
    }
}
