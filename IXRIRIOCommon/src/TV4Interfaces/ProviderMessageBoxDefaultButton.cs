/*
 * Choices for which of two message box buttons is the default.
 */
namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxDefaultButton
    {
        Button1 = 0,
        Button2 = 1,
    }
}
