/*
 * Checks that the asynchronous command queue runs one command at a time, cancels its automatic
 * command when another is queued, drops older waiting commands, and starts the automatic command
 * again once idle. A nested test command counts its starts, completions and cancellations. Through
 * a static counter shared by all instances, it also records the most commands seen running at
 * once. The test holds the first queued command on an event so later commands pile up while the
 * queue is busy, then releases it and polls the counters.
 */
using System;
using System.Threading;
using IXRIRIO.LittleTools;
using Xunit;

namespace IXRIRIO.Tests.FLoad2Ssp
{
    public class CAsyncCommandsProcessingQueueTests
    {
        //! Runs until cancelled (automatic command) or once; like the bootloader commands, process() resets the cancel flag
        private class CLoopCommand : IAsyncProcessingQueueCommand
        {
            /// <summary>
            /// Shared by every instance, so it counts all commands running in the queue at the same
            /// moment, not just this one.
            /// </summary>
            private static int m_nRunningCount;
            public static int maxRunningCount;
            private bool m_bLoop;
            private ManualResetEvent m_release;

            public CLoopCommand(bool a_bLoop, ManualResetEvent a_release = null)
            {
                m_bLoop = a_bLoop;
                m_release = a_release;
                isAsync = true;
            }

            public int asyncDelay { get; set; }
            public bool isAsync { get; set; }
            public bool isCancelled { get; set; }
            public int startedCount;
            public int processedCount;
            public int cancelledCount;

            public void process()
            {
                isCancelled = false;
                startedCount++;
                // The highest value of the shared count is kept for the final assertion, which
                // expects 1.
                maxRunningCount = Math.Max(maxRunningCount, Interlocked.Increment(ref m_nRunningCount));
                Thread.Sleep(10);
                if (m_release != null)
                {
                    // Holds the command until the test sets the event, so commands queued
                    // meanwhile must wait; after 5 s it goes on regardless.
                    m_release.WaitOne(5000);
                }
                // Only the looping command spins here, until the queue sets isCancelled; one-shot
                // commands fall straight through.
                while (m_bLoop && !isCancelled)
                {
                    Thread.Sleep(5);
                }
                if (isCancelled)
                {
                    cancelledCount++;
                }
                processedCount++;
                Interlocked.Decrement(ref m_nRunningCount);
            }
        }

        [Fact]
        public void queuedCommandsCancelTheAutomaticCommandAndNeverRunWithIt()
        {
            ManualResetEvent release = new ManualResetEvent(false);
            CLoopCommand autoCommand = new CLoopCommand(true);
            CLoopCommand first = new CLoopCommand(false, release);
            CLoopCommand second = new CLoopCommand(false);
            CLoopCommand third = new CLoopCommand(false);
            using (CAsyncCommandsProcessingQueue queue = new CAsyncCommandsProcessingQueue(autoCommand) { maxCommandsCount = 1 })
            {
                Assert.True(CSspTestHelper.waitFor(() => autoCommand.startedCount == 1, 1000));
                queue.queueCommand(first);
                Assert.True(CSspTestHelper.waitFor(() => first.startedCount == 1, 5000));
                // Queueing first made the queue cancel the looping automatic command before first
                // started.
                Assert.Equal(1, autoCommand.cancelledCount);

                // a busy queue keeps one waiting command: the older one is dropped and cancelled
                queue.queueCommand(third);
                queue.queueCommand(second);
                release.Set();
                Assert.True(CSspTestHelper.waitFor(() => second.processedCount == 1, 5000));
                Assert.Equal(0, third.processedCount);
                Assert.True(third.isCancelled);
                // With nothing left queued, the queue starts the automatic command a second time.
                Assert.True(CSspTestHelper.waitFor(() => autoCommand.startedCount == 2, 5000));
            }
            // Checked after the queue is disposed, so it covers the whole run.
            Assert.Equal(1, CLoopCommand.maxRunningCount);
        }
    }
}
