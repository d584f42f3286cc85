/*
 * Contract for running delegates through another object; the events queue calls invoke only when
 * isInvokeRequired is true, otherwise it calls the delegate directly.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.PureBaseTools
{
    public interface IInvokeObject
    {
        bool isInvokeRequired { get; }
        object invoke(Delegate a_method);
        object invoke(Delegate a_method, params object[] a_args);
        void beginInvoke(Delegate a_method);
        void beginInvoke(Delegate a_method, params object[] a_args);
        void pumpInvokes();
    }
}
