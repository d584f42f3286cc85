using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace System.GACManagedAccess
{
    public class InstallReference
    {
        public InstallReference(Guid a_guidScheme, string a_strIdentifier, string a_strDescription) { }
        public Guid GuidScheme { get; }
        public string Identifier { get; }
    }
}
