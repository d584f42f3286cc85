/*
 * Callback that takes a password by ref and returns a bool.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public delegate bool RequestPasswordDelegate(object a_sender, ref string a_strPassword);
}
