using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace System.GACManagedAccess
{
    public static class InstallReferenceGuid
    {
        public static readonly Guid OpaqueGuid;
    }
}
