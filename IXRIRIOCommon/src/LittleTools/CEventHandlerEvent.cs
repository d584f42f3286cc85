using System;

namespace IXRIRIO.LittleTools
{
    //! Queued event that calls an EventHandler; the handler is the one subscribed when the event was created
    public class CEventHandlerEvent : CBaseEvent
    {
        private object m_sender;
        private EventHandler m_handler;
        private string m_strId;

        public CEventHandlerEvent(object a_sender, EventHandler a_handler, string a_strId)
        {
            m_sender = a_sender;
            m_handler = a_handler;
            m_strId = a_strId;
        }

        public override string id
        {
            get { return m_strId; }
        }

        protected override void raise()
        {
            if (m_handler != null)
            {
                m_handler(m_sender, EventArgs.Empty);
            }
        }
    }
}
