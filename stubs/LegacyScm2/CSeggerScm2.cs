// Stand-in for the legacy bootloader's SCM (driver) together with the device it talks to.
namespace IXRIRIO.SeggerScm2
{
}
