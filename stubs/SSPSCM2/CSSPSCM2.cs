// Stand-in for the SSP bootloader's SCM (driver) together with the device it talks to.
namespace IXRIRIO.SSPSCM2
{
}
