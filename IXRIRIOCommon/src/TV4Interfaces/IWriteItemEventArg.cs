/*
 * Data of a write result, carrying only the item name.
 */
namespace IXRIRIO.TV4Interfaces
{
    public interface IWriteItemEventArg
    {
        string item { get; }
    }
}
