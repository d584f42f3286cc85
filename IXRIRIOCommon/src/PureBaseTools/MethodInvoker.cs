/*
 * Parameterless void delegate, used to wrap raiseQueued for invoke.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.PureBaseTools
{
    public delegate void MethodInvoker();
}
