using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.LittleTools;

namespace IXRIRIO.FLoad2SspLib
{
  //! Handles an event that the binary data of the whole flash content has been read
  public class CSspFirmwareDataReadEvent : CBaseEvent
  {
    //! Initializes a new instance of the CSspFirmwareDataReadEvent class
    /*!
     * \param a_sender The sender of the event
     * \param a_firmwareDataReadEventHandler The event handler for queued calling
     * \param a_firmwareDataReadEventArgs The event argument to supply to the event handler
     */
    public CSspFirmwareDataReadEvent(object a_sender, FirmwareDataReadEventHandler a_firmwareDataReadEventHandler, CFirmwareDataReadEventArgs a_firmwareDataReadEventArgs)
    {
      m_sender = a_sender;
      m_firmwareDataReadEventHandler = a_firmwareDataReadEventHandler;
      m_firmwareDataReadEventArgs = a_firmwareDataReadEventArgs;
    }

    #region '' m_

    //! Contains the event args for queued calling
    private CFirmwareDataReadEventArgs m_firmwareDataReadEventArgs;

    //! Contains the event handler for queued calling
    private FirmwareDataReadEventHandler m_firmwareDataReadEventHandler;

    //! Contains the sender of the event
    private object m_sender;

    #endregion

    #region '' CBaseEvent implementation

    //! Gets the unique identifier of the event
    public override string id
    {
      // Fixed id, shared by all instances of this event.
      get { return "CFirmwareDataReadEvent"; }
    }

    //! Raises this event
    protected override void raise()
    {
      // A null handler means no subscribers when the event was queued, so raising does nothing.
      if (m_firmwareDataReadEventHandler != null)
        m_firmwareDataReadEventHandler(m_sender, m_firmwareDataReadEventArgs);
    }
    #endregion
  }
}
