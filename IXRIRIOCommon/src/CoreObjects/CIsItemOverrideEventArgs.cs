/*
 * Event arguments that carry one boolean result a handler may set.
 */
using System;

namespace IXRIRIO.CoreObjects
{
    public class CIsItemOverrideEventArgs : EventArgs
    {
        public bool result { get; set; }
    }
}
