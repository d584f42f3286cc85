/*
 * Button sets for IMessageBoxProvider.Show, with explicit values 0 and 1.
 */
namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxButtons
    {
        OK = 0,
        OK_Cancel = 1,
    }
}
