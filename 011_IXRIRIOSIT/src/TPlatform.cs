using System;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Platform a module is built for; selects the Program Files folder and the registry view.
    /// </summary>
    public enum TPlatform
    {
        x86 = 0,
        x64 = 1,
        msil = 2,
    }
}
