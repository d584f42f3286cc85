/*
 * Supplies the SSP-specific settings to its communication-manager base class: a list of named
 * parameter strings and the assembly-qualified name of the SCM type. Only two parameters depend on
 * runtime state. The auto-detection switch is taken from the bootloader data storage handed in at
 * construction. The database path depends on where the executing assembly lives.
 */
using System.Collections.Generic;
using IXRIRIO.FLoad2BaseLib;
using System.Reflection;
using System.IO;
using IXRIRIO.Common.Diagnostics;


namespace IXRIRIO.FLoad2SspLib
{
    //**********************************************************************
    /// <summary>
    /// Contains the SSP boot loader communication functionality.
    /// </summary>
    class CSspCommunicationManager : CBaseCommunicationManager
    //**********************************************************************
    {
        #region Member variables

        //.....................................................................
        CBootloaderDataStorage m_bootloaderDataStorage;

        #endregion

        #region Constructors

		//.....................................................................
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_bootloaderDataStorage">The storage of the SSP boot loader compatibility information.</param>
		public CSspCommunicationManager(CBootloaderDataStorage a_bootloaderDataStorage)  //->
		//.....................................................................
		{
			// Kept only to read isDataAvailable each time the parameters are built, so the switch
			// follows the storage's current state.
			m_bootloaderDataStorage = a_bootloaderDataStorage;
		}																						//<-

        #endregion

        #region Implement abstract functionality

        //.....................................................................
        /// <summary>
        /// Gets the communication parameters for the SCM based on the current bootloader.
        /// </summary>
        /// <returns>Communication parameter list.</returns>
        protected override SortedList<string, string> getCommunicationParameters()
        //.....................................................................
        {
            CTracer.traceMethodBegin("CSspCommunicationManager.getCommunicationParameters");
            // The finally block writes the end trace on both a normal return and an exception, so
            // every begin trace gets its matching end.
            try
            {
                // The database file is expected beside this library's assembly file, located
                // through its Location path. In the list below every value is a string. The
                // inverted bool gives "True" when the storage has no data, the enum becomes its
                // integer value, and 0x33 becomes "51" in decimal. SortedList keeps the keys
                // sorted whatever the initializer order, and a repeated key would throw.
                string strSspBootloaderDatabase = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SspBootloaderDatabase.xml");

                // generate a new communication parameter list
                SortedList<string, string> scmCommunicationParameters = new SortedList<string, string>
                                                                        {
                                                                            { "baud", "9600" },
                                                                            { "databasefilename", strSspBootloaderDatabase },
                                                                            { "devicetype", ((int)ESspDeviceType.eSpecify).ToString() },
                                                                            { "disableautocommunicationparameterdetection", (!m_bootloaderDataStorage.isDataAvailable).ToString() },
                                                                            { "maxerrorretries", this.maxErrorRetries.ToString() },
                                                                            { "reopen", "false" },
                                                                            { "sspversion", 0x33.ToString() },
                                                                            { "standardCommandsTimeout", 100.ToString() }
                                                                        };

                // return the communication parameter list
                return scmCommunicationParameters;
            }
            finally
            {
                CTracer.traceMethodEnd("CSspCommunicationManager.getCommunicationParameters");
            }
        }


        //.....................................................................
        /// <summary>
        /// Gets the name of the type of the SSP SCM.
        /// </summary>
        protected override string scmTypeName
        //.....................................................................
        {
            get
            {
                // Assembly-qualified form, with the type name first and the assembly name after
                // the comma, as Type.GetType accepts.
                return "IXRIRIO.SSPSCM2.CSSPSCM2, SSPSCM2";
            }
        }

        #endregion
    }
}
