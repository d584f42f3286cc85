using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SspLib
{
  public partial class CSspBootloaderManager
  {
    //! Sets the firmware files used by the next firmware update
    /*!
     * \param a_firmwareFileStorage The loaded firmware files (null: no firmware loaded)
     */
    public void setFirmwareFiles(CFirmwareFileStorage a_firmwareFileStorage)
    {
      m_firmwareFileStorage = a_firmwareFileStorage;
    }
  }
}
