/*
 * Operating mode contract that reports its action as TTV4Action flags.
 */
namespace IXRIRIO.CoreObjects
{
    public interface IOperatingMode
    {
        TTV4Action getAction();
    }
}
