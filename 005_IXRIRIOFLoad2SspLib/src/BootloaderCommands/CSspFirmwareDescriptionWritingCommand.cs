/*
 * Writes a firmware description record for one firmware index on the device. The three progress
 * texts use the validation wording when the description's status is 1 and the normal writing
 * wording otherwise. execute builds nine parameters from the description, the current time and the
 * index. It writes the index alone first and sends the remaining eight as one batch only if that
 * write succeeded, then reports any error through handleParameterError.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{

    /// <summary>
    /// 
    /// </summary>
    public class CSspFirmwareDescriptionWritingCommand : CSspBaseIndexOfCountBootloaderCommand
    {

        /// <summary>
        /// 
        /// </summary>
        private CSspFirmwareDescription m_firmwareDescription;

        /// <summary>
        /// 
        /// </summary>
        private int m_nFirmwareIndex;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_bootloaderCommandActions"></param>
        /// <param name="a_nFirmwareIndex"></param>
        /// <param name="a_firmwareDescription"></param>
        /// <param name="a_nCurrentIndex"></param>
        /// <param name="a_nTotalCount"></param>
        public CSspFirmwareDescriptionWritingCommand(IBootloaderCommandActions a_bootloaderCommandActions, int a_nFirmwareIndex, CSspFirmwareDescription a_firmwareDescription, int a_nCurrentIndex, int a_nTotalCount)
            : base(a_bootloaderCommandActions, a_nCurrentIndex, a_nTotalCount)
        {
            this.m_nFirmwareIndex = a_nFirmwareIndex;
            this.m_firmwareDescription = a_firmwareDescription;
        }

        /// <summary>
        /// 
        /// </summary>
        public override string indexOfCountActionInfoText
        {
            get
            {
                // Only status 1 selects the validation text. Every other status value gets the
                // plain writing text, and the two getters below follow the same rule.
                if (this.m_firmwareDescription.status != 1)
                {
                    return CSspLibLanguageManager.getString("strFirmwareDescriptionWritingAction");
                }
                else
                {
                    return CSspLibLanguageManager.getString("strFirmwareDescriptionWritingValidationAction");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string indexOfCountExecutedInfoText
        {
            get
            {
                if (this.m_firmwareDescription.status != 1)
                {
                    return CSspLibLanguageManager.getString("strFirmwareDescriptionWritingExecuted");
                }
                else
                {
                    return CSspLibLanguageManager.getString("strFirmwareDescriptionWritingValidationExecuted");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string indexOfCountExecutingInfoText
        {
            get
            {
                if (this.m_firmwareDescription.status != 1)
                {
                    return CSspLibLanguageManager.getString("strFirmwareDescriptionWritingExecuting");
                }
                else
                {
                    return CSspLibLanguageManager.getString("strFirmwareDescriptionWritingValidationExecuting");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string id
        { get { return "CSspFirmwareDescriptionWritingCommand"; } }

      /// <summary>
      /// 
      /// </summary>
      protected override void execute()
      {

        // All nine parameters are built before anything is sent, even though the second batch may
        // never be written.
        CReadWriteParameter cntPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_COUNT", data = this.m_firmwareDescription.areasCount.ToString() };
        CReadWriteParameter vrsPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_VERSION", data = this.m_firmwareDescription.version.ToString() };
        CReadWriteParameter stAddrPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_STARTADDR", data = this.m_firmwareDescription.startAddress.ToString() };
        CReadWriteParameter lgthPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_LENGTH", data = this.m_firmwareDescription.length.ToString() };
        // The CRC is encoded as text with CHexEncoding.getString, while the numeric fields use
        // ToString.
        CReadWriteParameter crcPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_CRC", data = CHexEncoding.getString(this.m_firmwareDescription.crc) };
        CReadWriteParameter stPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_STATE", data = this.m_firmwareDescription.status.ToString() };
        // Minutes are counted from CSspFirmwareDescription.INITIAL_DATE_TIME using local time.
        // Convert.ToInt32 rounds the double to the nearest integer, with halves going to the even
        // value (90.5 becomes 90, 91.5 becomes 92). It throws OverflowException if the value does
        // not fit in an int.
        int nMinutes = System.Convert.ToInt32((System.DateTime.Now - CSspFirmwareDescription.INITIAL_DATE_TIME).TotalMinutes);
        CReadWriteParameter minPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_MINUTES_SINCE_1_1_2000", data = nMinutes.ToString() };
        CReadWriteParameter updPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_UPDATE_COUNTER", data = this.m_firmwareDescription.updateCount.ToString() };
        CReadWriteParameter indPar = new CReadWriteParameter { id = "$$BOOTLOADER_217_FIRMWARE_INDEX", data = this.m_nFirmwareIndex.ToString() };

        // The index goes in its own write before the batch, and its error state decides whether
        // the batch is sent at all.
        this.bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() { indPar });
        //setting up the device index firmware which should be changed
        if (indPar.errorEnum == RWParameterErrorEnum.NoError)
        {
          // indPar is pointed at the count parameter so that the single check below looks at the
          // batch result whenever the index write succeeded. Within the batch, only the count
          // parameter's error state is examined there.
          indPar = cntPar;

          // The eight fields go in one writeParameters call, in this order, after the index.
          this.bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() { cntPar, vrsPar, stAddrPar, lgthPar, crcPar, stPar, minPar, updPar });
        }

        if(indPar.errorEnum  != RWParameterErrorEnum.NoError)
        {
          // Reports whichever parameter indPar refers to (the index on an index failure, otherwise
          // the count) and ends the command.
          handleParameterError(indPar);
          return;
        }
      }
    }
}
