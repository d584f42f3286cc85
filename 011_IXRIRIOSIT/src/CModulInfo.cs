using System;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// One row of a module's _Dependency table: a module it needs, at least in this version.
    /// </summary>
    public class CModulInfo
    {
        public string strModuleName;
        public int nVersion;
        public string strDisplayName;
    }
}
