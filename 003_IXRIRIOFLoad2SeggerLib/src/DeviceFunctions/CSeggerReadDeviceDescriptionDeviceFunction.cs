/*
 * Reads the bootloader's device description and parses it into a dictionary. The start command
 * carries the current password, hex-encoded. A one-byte reply switches on password mode, and each
 * later run then tries the next entry of the list given to setBootloaderPasswords. If the parsed
 * bootloader string differs from the tried entry's key, the run ends with an empty dictionary.
 * STRUCT_BROKEN raises communicationErrorEvent and stops. DATA stops without retry. Other errors
 * are retried up to 30 times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// Reads the device description
    /// </summary>
    public class CSeggerReadDeviceDescriptionDeviceFunction : CBaseResultDeviceFunction<Dictionary<string, string>>
    {
        /// <summary>
        /// Dictionary keys; the version and both addresses are stored as decimal strings.
        /// </summary>
        public const string BOOTLOADER_STRING_TAG = "BootloaderString";
        public const string BOOTLOADER_VERSION_TAG = "BootloaderVersion";
        public const string CPU_DESCRIPTION_TAG = "CPUDescription";
        public const string END_ADDRESS_TAG = "EndAddress";
        public const string START_ADDRESS_TAG = "StartAddress";

        public event System.EventHandler communicationErrorEvent;

        /// <summary>
        /// -1 means no list entry is in use; each run in password mode advances it by one.
        /// </summary>
        private int m_nCurrentPasswordIndex = -1;
        private string m_strCurrentPassword = string.Empty;
        private bool m_bPasswordModeEnabled;
        /// <summary>
        /// Each pair holds the expected bootloader string as Key and the password as Value.
        /// </summary>
        private List<KeyValuePair<string, string>> m_bootloaderPasswordsList;

        /// <summary>
        /// Raised synchronously on the thread running runInternal.
        /// </summary>
        private void onCommunicationErrorEvent()
        {
            if (communicationErrorEvent != null)
            {
               communicationErrorEvent(this, System.EventArgs.Empty);
            }
        }

        public override string name
        {
            get
            {
                return "CSeggerReadDeviceDescriptionDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            // Den Status der Operationen auf 50% setzen
            statusInfo.progress = 50;
            // Cleared so that null at the end means no reply was turned into a dictionary; the
            // reset at the end depends on this.
            this.result = null;
            // handle with encrypted/password protected descriptions
            if (this.m_bPasswordModeEnabled && this.m_bootloaderPasswordsList != null)
            {
                // Example with two entries: successive runs send entry 0, entry 1, then no
                // password (index -1), then entry 0 again.
                m_nCurrentPasswordIndex++;
                if (m_nCurrentPasswordIndex < this.m_bootloaderPasswordsList.Count)
                {
                    System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                    // The password's ASCII bytes are hex-encoded into the start command data.
                    m_strCurrentPassword = CHexEncoding.getString(ascii.GetBytes(this.m_bootloaderPasswordsList[m_nCurrentPasswordIndex].Value));
                }
                else
                {
                    m_nCurrentPasswordIndex = -1;
                    m_strCurrentPassword = string.Empty;
                }                
            }
            
            // Description von der Geraet lesen
            CReadWriteParameter rwParameter;
            // Retries for errors other than DATA and STRUCT_BROKEN.
            const int startCounter = 30;
            int counter = startCounter;

            do
            {
                if (this.isCancelled)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.CANCELED;
                    return;
                }
                rwParameter = new CReadWriteParameter()
                {
                    id = "$$BOOTLOADER_00_START_DEVICE_DESCRIPTION",
                    data = this.m_strCurrentPassword
                };
                writeParams(new List<CReadWriteParameter> { rwParameter });
                if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                {
                    rwParameter = new CReadWriteParameter()
                    {
                        id = "$$BOOTLOADER_00_DEVICE_DESCRIPTION"
                    };
                    readParams(new List<CReadWriteParameter> { rwParameter });
                    if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR && !string.IsNullOrEmpty(rwParameter.data))
                    {
                        // Created before parsing, so a one-byte reply or a rejected password
                        // leaves an empty dictionary, not null.
                        result = new Dictionary<string, string>();
                        // Vom HexString in den Byte-Array umwandlen
                        byte[] descriptionBytes = CHexEncoding.getBytes(rwParameter.data);

                        // determine if password is mandatory
                        if (descriptionBytes.Length == 1)
                        {
                            // remember that password is mandatory
                            m_bPasswordModeEnabled = true;
                        }
                        else
                        {
                            // Layout: version in 4 bytes from offset 1, CPU text length at 5, CPU
                            // text from 6, then the bootloader text length byte and text, then a
                            // 4-byte start and a 4-byte length. Example: CPU length 3 and
                            // bootloader length 2 put the start at offset 12 and the length at 16.
                            int nBootloaderVersion = BitConverter.ToInt32(descriptionBytes, 1);
                            int nCpuDescriptionLength = descriptionBytes[5];
                            string strCpuDescription = new System.Text.ASCIIEncoding().GetString(descriptionBytes, 6, nCpuDescriptionLength);
                            int nBootloaderDescriptionLength = descriptionBytes[6 + nCpuDescriptionLength];
                            string strBootLoaderDescription = new System.Text.ASCIIEncoding().GetString(descriptionBytes, 7 + nCpuDescriptionLength, nBootloaderDescriptionLength);
                            // The match is checked only when a list entry was actually sent.
                            if (this.m_bPasswordModeEnabled && this.m_bootloaderPasswordsList != null && m_nCurrentPasswordIndex >= 0)
                            {
                                // check if the password (m_strCurrentPassword) is a valid one
                                if (this.m_bootloaderPasswordsList[m_nCurrentPasswordIndex].Key != strBootLoaderDescription)
                                {
                                    // Returns with an empty dictionary, so the password index is
                                    // kept and the next run tries the next entry.
                                    return;
                                }
                            }
                            int nAddressCounter = 7 + nCpuDescriptionLength + nBootloaderDescriptionLength;
                            uint nStart = BitConverter.ToUInt32(descriptionBytes, nAddressCounter); ;
                            uint nLength = BitConverter.ToUInt32(descriptionBytes, nAddressCounter + 4);
                            
                            result.Add(BOOTLOADER_STRING_TAG, strBootLoaderDescription);
                            result.Add(BOOTLOADER_VERSION_TAG, nBootloaderVersion.ToString());
                            result.Add(CPU_DESCRIPTION_TAG, strCpuDescription);
                            // Inclusive end: start 4096 and length 1024 give 5119.
                            result.Add(END_ADDRESS_TAG, (nStart + nLength - 1).ToString());
                            result.Add(START_ADDRESS_TAG, nStart.ToString());                                                                                                      
                            // Password mode is switched off, but the index and password are kept,
                            // so later runs send the same password again.
                            m_bPasswordModeEnabled = false;
                        }
                    }
                }

                // STRUCT_BROKEN is not retried and sets no status error here.
                if (rwParameter.errorEnum == RWParameterErrorEnum.STRUCT_BROKEN)
                {
                    onCommunicationErrorEvent();
                    return;                
                }
                // DATA ends the loop without costing an attempt, as do success and STRUCT_BROKEN.
                if (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR && rwParameter.errorEnum != RWParameterErrorEnum.DATA)
                {
                    counter--;
                    CTracer.traceError(string.Format("{0}; Left Retries: {1}", rwParameter.errorEnum, counter), "CSeggerReadDeviceDescriptionDeviceFunction.runInternal");
                }
            } while (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR && rwParameter.errorEnum != RWParameterErrorEnum.DATA && counter > 0);

            // When nothing was parsed, the password state is reset so the next password-mode run
            // starts at the first entry.
            if (result == null)
            {
                m_strCurrentPassword = string.Empty;
                m_nCurrentPasswordIndex = -1;
            }
        }

        /// <summary>
        /// Replaces the list and resets the password state, so the next password-mode run starts at
        /// index 0.
        /// </summary>
        internal void setBootloaderPasswords(List<KeyValuePair<string, string>> a_bootloaderPasswordsList)
        {
            this.m_bootloaderPasswordsList = a_bootloaderPasswordsList;
            this.m_strCurrentPassword = string.Empty;
            this.m_nCurrentPasswordIndex = -1;
        }
    }
}
