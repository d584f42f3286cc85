/*
 * Polls device items through an IEasyCommunicationAdapter and pushes the values into registered
 * manual level controls. registerManualLevelControl maps four ids of a control to that control and
 * to the role of each id, but queues only the local-operation-enabled and current-value ids for
 * polling. startCyclicReading sends the first asynchronous read. After that, each read result or
 * read error issues the next read, so one read is in flight at a time and the list is walked
 * round-robin. Controls should be registered before the start, because an empty list makes the
 * first read throw.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisE71Functions
{
    internal class CAlmostEasyCommunicationAdapter
    {

        #region definitions
        /// <summary>
        /// Serves both the blocking reads and the asynchronous polling chain; the constructor wires
        /// its three events to the handlers below.
        /// </summary>
        private IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter m_easyCommunicationAdapter;        
        /// <summary>
        /// Position in m_cyclicReadingItemsList of the item read last; it wraps to 0 after the last
        /// entry.
        /// </summary>
        private int m_nCyclicReadingItemIndex;
        /// <summary>
        /// Stays false until startCyclicReading has sent its first read.
        /// </summary>
        private bool m_bCyclicReadingStarted;
        /// <summary>
        /// Maps each registered id to its control and role. Dictionary.Add throws ArgumentException
        /// if an id is registered twice, even for a different control.
        /// </summary>
        private Dictionary<string, TSspIdInfoItem> m_sspIdInfoItemDic = new Dictionary<string, TSspIdInfoItem>();
        private List<string> m_cyclicReadingItemsList = new List<string>();
        #endregion // definitions
        #region interface / implementation
        public CAlmostEasyCommunicationAdapter(IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter a_easyCommunicationAdapter)
        {
            m_easyCommunicationAdapter = a_easyCommunicationAdapter;       
            m_easyCommunicationAdapter.readAsyncResultEvent += m_easyCommunicationAdapter_readAsyncResultEvent;
            m_easyCommunicationAdapter.writeAsyncResultEvent += m_easyCommunicationAdapter_writeAsyncResultEvent;
            m_easyCommunicationAdapter.errorResultEvent += m_easyCommunicationAdapter_errorResultEvent;
        }

        internal int readItemAsInt(string a_strItemId)
        {
            // Blocking read. Int32.Parse throws FormatException when the returned text is not an
            // integer.
            return Int32.Parse(m_easyCommunicationAdapter.readSyncWithMessageQueue(a_strItemId));
        }
        internal void registerManualLevelControl(IManualLevelControl a_manualLevelControl, string a_strLocalOperationEnabledSspId, string a_strRemoteOperationEnabledSspId, string a_strRemoteOperationValueSspId, string a_strCurrentOperationValueSspId)
        {
            m_sspIdInfoItemDic.Add(a_strLocalOperationEnabledSspId, new TSspIdInfoItem() { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.localOperationEnabled });                       
            m_sspIdInfoItemDic.Add(a_strRemoteOperationEnabledSspId, new TSspIdInfoItem() { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.remoteOperationEnabled });            
            m_sspIdInfoItemDic.Add(a_strRemoteOperationValueSspId, new TSspIdInfoItem() { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.remoteOperationValue });
            m_sspIdInfoItemDic.Add(a_strCurrentOperationValueSspId, new TSspIdInfoItem() { manualLevelControl = a_manualLevelControl, sspIdInfoItemType = sspIdInfoItemType.currentOperationValue });

            // Only these two ids are polled; the remote ids stay in the map but are never read
            // cyclically here.
            m_cyclicReadingItemsList.Add(a_strLocalOperationEnabledSspId);
            m_cyclicReadingItemsList.Add(a_strCurrentOperationValueSspId);            
        }

        internal void startCyclicReading()
        {
            // Reads whichever entry the index points at, which is 0 on the first call; the rest of
            // the chain runs from the event handlers.
            m_easyCommunicationAdapter.readAsync(m_cyclicReadingItemsList[m_nCyclicReadingItemIndex]);
            m_bCyclicReadingStarted = true;
        }


        private void m_easyCommunicationAdapter_errorResultEvent(object a_Sender, IXRIRIO.TV4Interfaces.IErrorEventArg a_EventArgs)
        {
            // A failed read still advances the cycle so polling keeps running; errors of the
            // blocking reads before the start begin no chain.
            if (!m_bCyclicReadingStarted)
            {
                return;
            }
            readNextCyclicItem();
        }

        private void m_easyCommunicationAdapter_writeAsyncResultEvent(object a_Sender, IXRIRIO.TV4Interfaces.IWriteItemEventArg a_EventArgs)
        {
        }

        private void m_easyCommunicationAdapter_readAsyncResultEvent(object a_Sender, TV4Interfaces.IReadItemEventArg a_ReadEventArgs)
        {
            // A result for an id that is not in the map returns before readNextCyclicItem, so it
            // does not advance the cycle.
            if (!m_sspIdInfoItemDic.ContainsKey(a_ReadEventArgs.item))
            {
                return;
            }
            TSspIdInfoItem sspIdInfoItem = m_sspIdInfoItemDic[a_ReadEventArgs.item];

            switch (sspIdInfoItem.sspIdInfoItemType)            
            {
                case sspIdInfoItemType.localOperationEnabled:
                {
                    // Only the exact text "1" enables local operation; any other value sets it
                    // false.
                    sspIdInfoItem.manualLevelControl.isLocalOperationEnabled = (a_ReadEventArgs.Value == "1");
                    break;
                }
                case sspIdInfoItemType.currentOperationValue:
                {
                    sspIdInfoItem.manualLevelControl.currentOperationValue = a_ReadEventArgs.Value;
                    break;
                }
                // Remote ids never arrive here through polling, but a result for one would still
                // advance the cycle below.
                default:
                {
                    break;
                }
            }
            readNextCyclicItem();
        }

        private void readNextCyclicItem()
        {
            // Example: with two controls the list holds four ids. Index 3 wraps to 0, and any
            // lower index moves up by one.
            m_nCyclicReadingItemIndex = ((m_nCyclicReadingItemIndex == (m_cyclicReadingItemsList.Count - 1)) ? 0 : m_nCyclicReadingItemIndex + 1);
            m_easyCommunicationAdapter.readAsync(m_cyclicReadingItemsList[m_nCyclicReadingItemIndex]);            
        }

        internal enum sspIdInfoItemType
        {
            localOperationEnabled,
            remoteOperationEnabled,
            remoteOperationValue,
            currentOperationValue
        }
        private struct TSspIdInfoItem
        {
            internal IManualLevelControl manualLevelControl {get; set;}
            internal sspIdInfoItemType sspIdInfoItemType {get; set;}
        }
        #endregion  // interface / implementation
    }
}
