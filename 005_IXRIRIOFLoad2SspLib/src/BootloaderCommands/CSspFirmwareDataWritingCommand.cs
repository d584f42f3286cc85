/*
 * Writes a firmware hex file to the connected device in portions. initialize must run first: it
 * stops with an error if no "SSPBootloaderInfo" bootloader data is present or if the file's
 * address range lies outside the bootloader's start and end addresses. Otherwise it splits the
 * file into CHexDataBlock portions using the bootloader's sspDataLength and pageSize. execute then
 * sends each portion as an address write followed by a data write, and counts one progress step
 * per portion. progressStepsCount reads the portion array and so depends on initialize having
 * completed.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{

    /// <summary>
    /// 
    /// </summary>
    public class CSspFirmwareDataWritingCommand : CSspBaseIndexOfCountBootloaderCommand
    {
        /// <summary>
        /// 
        /// </summary>
        private CSspBootloaderInfo m_bootloaderInfo;

        /// <summary>
        /// 
        /// </summary>
        private CBaseHexFile m_firmwareFile;

        /// <summary>
        /// 
        /// </summary>
        private CHexDataBlock[] m_hexDataBlockPortions;

        /// <summary>
        /// 
        /// </summary>
        private int m_nFirmwareIndex;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_bootloaderCommandActions"></param>
        /// <param name="a_affectedBootloaderInfo"></param>
        /// <param name="a_firmwareFile"></param>
        /// <param name="a_nFirmwareIndex"></param>
        /// <param name="a_nCurrentIndex"></param>
        /// <param name="a_nTotalCount"></param>
        public CSspFirmwareDataWritingCommand(IBootloaderCommandActions a_bootloaderCommandActions, CSspBootloaderInfo a_affectedBootloaderInfo, CBaseHexFile a_firmwareFile, int a_nFirmwareIndex, int a_nCurrentIndex, int a_nTotalCount)
            : base(a_bootloaderCommandActions, a_nCurrentIndex, a_nTotalCount)
        {
            this.m_bootloaderInfo = a_affectedBootloaderInfo;
            this.m_firmwareFile = a_firmwareFile;
            this.m_nFirmwareIndex = a_nFirmwareIndex;
        }

        /// <summary>
        /// 
        /// </summary>
        public override string indexOfCountActionInfoText
        { get { return CSspLibLanguageManager.getString("strFirmwareDataWritingAction"); } }

        /// <summary>
        /// 
        /// </summary>
        public override string indexOfCountExecutedInfoText
        { get { return CSspLibLanguageManager.getString("strFirmwareDataWritingExecuted"); } }

        /// <summary>
        /// 
        /// </summary>
        public override string indexOfCountExecutingInfoText
        { get { return CSspLibLanguageManager.getString("strFirmwareDataWritingExecuting"); } }

        /// <summary>
        /// 
        /// </summary>
        public override int progressStepsCount
        {
            get
            {
                // The portion array is assigned only at the end of initialize, so it stays null if
                // initialize has not run or stopped on an error.
                return this.m_hexDataBlockPortions.Length;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string id
        { get { return "CSspFirmwareDataWritingCommand"; } }

        /// <summary>
        /// 
        /// </summary>
        protected override void execute()
        {
            // The finally block below traces the method end, so begin and end stay paired even on
            // an early return or an exception.
            CTracer.traceMethodBegin("CSspFirmwareDataWritingCommand.execute", new object[0]);
            try
            {
              // Cancellation is checked here and again before each portion, so a cancel takes
              // effect between portions and not between a portion's address write and data write.
              if (this.isCancelled)
              {
                return;
              }

              CReadWriteParameter rwPar = null;
              foreach (CHexDataBlock curPortion in this.m_hexDataBlockPortions)
              {
                if (this.isCancelled)
                {
                  return;
                }

                // The start address is written first, formatted with ToString.
                rwPar = new CReadWriteParameter { id = "$$BOOTLOADER_218_ADDR", data = curPortion.startAddress.ToString() };
                this.bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() { rwPar });
                // The data is sent only if the address write succeeded. rwPar then holds whichever
                // write ran last, so the check below catches a failure of either write.
                if (rwPar.errorEnum == RWParameterErrorEnum.NoError)
                {
                  rwPar = new CReadWriteParameter {id = "$$BOOTLOADER_218_RW_FIRMWARE_DATA", data = CHexEncoding.getString(curPortion.data)};
                  this.bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() { rwPar });
                }

                if(rwPar.errorEnum != RWParameterErrorEnum.NoError)
                {
                  // The first failing portion ends the command: later portions are not written and
                  // the progress count is not advanced for it.
                  handleParameterError(rwPar);
                  return;
                }

                // One step per fully written portion, so a file split into 3 portions ends at 3,
                // matching progressStepsCount.
                this.finishedProgressStepsCount++;
              }
            }
            finally
            {
              CTracer.traceMethodEnd("CSspFirmwareDataWritingCommand.execute", new object[0]);
            }
          }

      /// <summary>
      /// 
      /// </summary>
      protected override void initialize()
      {
        // Without bootloader data the command sets an error and returns before the portions are
        // created.
        if(this.bootloaderCommandActions.getBootloaderData("SSPBootloaderInfo") == null)
        {
          this.setError(CSspLibLanguageManager.getString("strBootloaderNotConnected"));
          return;
        }

        // The device range must enclose the file range. For example, a bootloader range
        // 0x1000–0x7FFF rejects a file starting at 0x0800 and a file ending at 0x8000.
        if(this.m_bootloaderInfo.startAddress > this.m_firmwareFile.range.startAddress || this.m_bootloaderInfo.endAddress < this.m_firmwareFile.range.endAddress)
        {
          this.setError(CSspLibLanguageManager.getString("strDeviceRangeViolation"));
          return;
        }

        // The portion sizes come from the device's sspDataLength and pageSize, and 0xFF is passed
        // as the third argument.
        this.m_hexDataBlockPortions = this.m_firmwareFile.splitData(this.m_bootloaderInfo.sspDataLength, this.m_bootloaderInfo.pageSize, 0xFF);
      }
    }
}
