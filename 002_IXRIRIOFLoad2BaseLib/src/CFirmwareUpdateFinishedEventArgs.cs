using System;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Reports whether the firmware update succeeded when the update finishes.
  /// </summary>
  public class CFirmwareUpdateFinishedEventArgs : EventArgs
  {
    #region //---   Construction   -------------------------

    public CFirmwareUpdateFinishedEventArgs(bool a_bWasFirmwareUpdateSuccessful)
    {
      this.wasFirmwareUpdateSuccessful = a_bWasFirmwareUpdateSuccessful;
    }

    #endregion //---   Construction   -------------------------



    #region //---   Properties   ---------------------------

    public bool wasFirmwareUpdateSuccessful { get; private set; }

    #endregion //---   Properties   ---------------------------
  }
}
