using System;

namespace IXRIRIO.LittleTools
{
    //! An event that is queued and raised later by CAsyncEventsProcessingQueue
    public abstract class CBaseEvent
    {
        protected CBaseEvent()
        {
        }

        //! Gets the identifier of the event
        public abstract string id { get; }

        //! Raises the event
        protected abstract void raise();

        //! Lets the events queue raise the event
        internal void raiseQueued()
        {
            raise();
        }
    }
}
