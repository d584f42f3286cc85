using System;

namespace IXRIRIO.LittleTools
{
    //! A command processed by CAsyncCommandsProcessingQueue
    public interface IAsyncProcessingQueueCommand
    {
        //! Milliseconds the queue waits before it processes the command
        int asyncDelay { get; set; }
        //! True: processed on the queue's thread; false: processed on the thread that queues it
        bool isAsync { get; set; }
        bool isCancelled { get; set; }
        void process();
    }
}
