using System.Runtime.CompilerServices;

// The simulated legacy bootloader (stubs/LegacyScm2) computes its checksums with CSeggerChecksum.
[assembly: InternalsVisibleTo("LegacyScm2")]
