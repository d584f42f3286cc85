/*
 * Converts parameter values between two list layouts when a conversion moves from one index to
 * another. It reads and writes entries of a_List by position. a_List[0] and a_List[1] hold the
 * source and target indexes, and each if-block handles a different source/target pair, so at most
 * one block runs per call. Both methods set the shared language manager to a_Info.language before
 * any message text is fetched. Warnings go through the message box provider taken from a_Info, and
 * every path returns true.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects.ModularDevice;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions
{
    public class CConversion
    {
        /// <summary>
        /// Moving from 200 to 210 saves entries 4 and 5 into entries 7 and 8, and entry 6 records
        /// whether they were saved; moving from 210 back to 200 restores them. The 110-to-200 pair
        /// only shows a warning.
        /// </summary>
        public static bool Conversion5724_8(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_Info.getAdditionalValue("MessageBoxProvider");
            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_Info.language);

            int inputIndex = a_List[0].intValue;
            int outputIndex = a_List[1].intValue;

            // Read once up front, but only the 210-to-200 block uses it.
            TTV4Action opModeValue =((IOperatingMode)a_Info.getAdditionalValue("OperatingMode")).getAction();

            if (inputIndex == 110 && outputIndex == 200)
            {
                messageBoxProvider.Show(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                             CTrovisE71LanguageManager.ressourceManager.getString("strConversionKommunikation"),
                                             CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                             ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
            }
            if (inputIndex == 200 && outputIndex == 210)
            {
                // Entries 4 and 5 are kept only when entries 2 and 3 are both 1; otherwise entry 6
                // becomes 1 and entries 7 and 8 keep their old values.
                if (a_List[2].intValue == 1 && a_List[3].intValue == 1)
                {
                    // Any pair other than exactly 9600 and 0 is saved and flagged with 2. For
                    // example, 4800 and 0 give entry 6 = 2, entry 7 = 4800 and entry 8 = 0. The
                    // pair 9600 and 0 is flagged with 1 and not copied.
                    if (a_List[4].intValue != 9600 || a_List[5].intValue != 0)
                    {
                        a_List[6].intValue = 2;
                        a_List[7].intValue = a_List[4].intValue;
                        a_List[8].intValue = a_List[5].intValue;
                    }
                    else
                    {
                        a_List[6].intValue = 1;
                    }

                }
                else
                {
                    a_List[6].intValue = 1;
                }
                
                }
            if (inputIndex == 210 && outputIndex == 200)
            {
                // The warning and the restore both run only when the operating mode action has
                // neither the WRITE flag nor the EEPROM flag set.
                if((opModeValue & TTV4Action.WRITE)!=TTV4Action.WRITE && (opModeValue & TTV4Action.EEPROM)!=TTV4Action.EEPROM)
                {
                // A flag of 0 or 1 means no pair was saved, so the user is warned. The restore
                // below still runs and copies entries 7 and 8 as they are.
                if (a_List[6].intValue == 1 || a_List[6].intValue==0)
                {
                    messageBoxProvider.Show(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                           CTrovisE71LanguageManager.ressourceManager.getString("strConversionKommunikation"),
                                           CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                           ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);

                }

                a_List[2].intValue = 1;
                a_List[3].intValue = 1;
                a_List[4].intValue = a_List[7].intValue;
                a_List[5].intValue = a_List[8].intValue;
                }


            }
            

            return true;
        }

        /// <summary>
        /// Copies entries 2 and 3 out to entries 4 and 5 and back again, and encodes their state as
        /// a step code in entry 7. 100 to 200 copies the values out and sets entry 6 to 1, 200 to
        /// 210 derives the code, 210 to 200 rebuilds entries 4 to 6 from it, and 200 to 100 copies
        /// entries 4 and 5 back.
        /// </summary>
        public static bool Conversion5724_3_5757_3(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_Info.getAdditionalValue("MessageBoxProvider");
            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_Info.language);

            int inputIndex = a_List[0].intValue;
            int outputIndex = a_List[1].intValue;

           
    
            if (inputIndex == 100 && outputIndex == 200)
            {
                a_List[6].intValue = 1; 
                a_List[4].intValue = a_List[2].intValue;
                a_List[5].intValue = a_List[3].intValue;
            }
            if (inputIndex == 200 && outputIndex == 210)
            {
             
                // The code is 0 unless entry 6 is 1. Otherwise it is 4 when entries 4 and 5 are
                // both 0, 5 when entry 4 is 0 and entry 5 is not, and 6 when entry 4 is non-zero.
                // For example, 0 and 3 give 5.
                int nMessageStep = 0;
                if (a_List[6].intValue == 1)
                {
                    if (a_List[4].intValue == 0)
                    {
                        if (a_List[5].intValue == 0)
                        {
                            nMessageStep = 4;
                        }
                        else
                        {
                            nMessageStep = 5;
                        }
                       

                    }
                    else
                    {
                        nMessageStep = 6;
                    }


                }
                a_List[7].intValue = nMessageStep;
                
            }
            if (inputIndex == 210 && outputIndex == 200)
            {
                // Only the listed codes change anything; any other code leaves entries 4 to 6
                // untouched. Code 6 sets entry 4 to 1, so a saved value such as 3 comes back as 1,
                // and entry 5 is left as it is.
                switch (a_List[7].intValue)
                {
                    case 0:
                        a_List[6].intValue = 0;
                        break;
                    case 6:
                        a_List[4].intValue = 1;
                        a_List[6].intValue = 1;
                        break;
                    case 4:
                        a_List[4].intValue = 0;
                        a_List[5].intValue = 0;
                        a_List[6].intValue = 1;
                        break;
                    case 5:
                        a_List[4].intValue = 0;
                        a_List[5].intValue = 1;
                        a_List[6].intValue = 1;
                        break;
                    // Code 1 clears entry 6 and warns; the 200-to-210 block never writes 1.
                    case 1:
                        a_List[6].intValue = 0;
                        messageBoxProvider.Show(CTrovisE71LanguageManager.ressourceManager.getString("strConversion"),
                                             CTrovisE71LanguageManager.ressourceManager.getString("strConversionSchaltausgang"),
                                             CTrovisE71LanguageManager.ressourceManager.getString("strWarning"),
                                             ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                        break;

                }
            }

            if (inputIndex == 200 && outputIndex == 100)
            {
                a_List[2].intValue = a_List[4].intValue;
                a_List[3].intValue = a_List[5].intValue;

          
            }

            return true;
        }

    }

}
