/*
 * A read item's name and value, exposed as string, double and int.
 */
namespace IXRIRIO.TV4Interfaces
{
    public interface IReadItemEventArg
    {
        string item { get; }
        string Value { get; }
        double doubleValue { get; }
        int intValue { get; }
    }
}
