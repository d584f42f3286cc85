using System;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Source code revision an assembly was built from; the about dialog appends it to the version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class SourceCodeRevisionAttribute : Attribute
    {
        public SourceCodeRevisionAttribute(string a_strSourceCodeRevInfo)
        {
            sourceCodeRevInfo = a_strSourceCodeRevInfo;
        }

        public string sourceCodeRevInfo { get; private set; }
    }
}
