/*
 * Combinable flags: WRITE is bit value 2 and EEPROM is 4, and 0 has no name.
 */
using System;

namespace IXRIRIO.CoreObjects
{
    [Flags] public enum TTV4Action
    {
        WRITE = 2,
        EEPROM = 4,
    }
}
