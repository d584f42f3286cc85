// Stand-in for System.GACManagedAccess (Windows GAC API): the result of AssemblyCache.UninstallAssembly,
// with the values of the Windows API.
namespace System.GACManagedAccess
{
    public enum AssemblyCacheUninstallDisposition
    {
        Unknown = 0,
        Uninstalled = 1,
        StillInUse = 2,
        AlreadyUninstalled = 3,
        DeletePending = 4,
        HasInstallReferences = 5,
        ReferenceNotFound = 6,
    }
}
