// Stand-in for System.GACManagedAccess (Windows GAC API): the reference scheme the code uses.
using System;

namespace System.GACManagedAccess
{
    public static class InstallReferenceGuid
    {
        public static readonly Guid OpaqueGuid = new Guid("2ec93463-b0c3-45e1-8364-327e96aea856");
    }
}
