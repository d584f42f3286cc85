/*
 * Exposes the language, the current main, tree and parameter tables and the version table. It also
 * offers languageChangedEvent and extra values looked up by key.
 */
using System;

namespace IXRIRIO.CoreObjects
{
    public interface IBaseDatabase
    {
        string language { get; }
        IBaseMainTable currentMainTable { get; }
        IBaseTreeTable currentTreeTable { get; }
        IBaseParameterTable currentParameterTable { get; }
        IBaseVersionTable versionTable { get; }
        event EventHandler languageChangedEvent;
        object getAdditionalValue(string a_strKey);
    }
}
