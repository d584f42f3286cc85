// Stand-in for System.GACManagedAccess (Windows GAC API): install flags, values of the Windows API.
namespace System.GACManagedAccess
{
    public enum AssemblyCommitFlags
    {
        Default = 1,
        Force = 2,
    }
}
