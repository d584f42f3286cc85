/*
 * Bit flags for tree items; Visible, value 1, is the only member.
 */
using System;

namespace IXRIRIO.CoreObjects
{
    [Flags] public enum TTreeItemFlags
    {
        Visible = 1,
    }
}
