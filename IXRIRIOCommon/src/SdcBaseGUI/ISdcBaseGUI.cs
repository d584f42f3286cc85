/*
 * Contract for a communication GUI: dialog names and flags telling which dialogs exist, a settable
 * language, the remote client connection, calls that show each dialog, reading and setting
 * communication parameters, and turning parameter errors into text.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcBaseGUI
{
    public interface ISdcBaseGUI
    {
        string addressingDialogName { get; }
        string connectionDialogName { get; }
        string serverDialogName { get; }
        string[] otherDialogNames { get; }
        bool hasConnectionDialog { get; }
        bool hasAddressingDialog { get; }
        string language { get; set; }
        IRemoteClientConnection remoteClientConnection { get; }
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();
        string getParameterErrorEnumText(RWParameterErrorEnum a_error);
        string getParameterErrorText(CReadWriteParameter a_parameter);
        void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
        void showConnectionDialog();
        void showOtherDeviceDialog(int a_nIndex);
        void showServerDialog(bool a_bShowAlways);
        void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg);
        string showAddressingDialog(string a_strCurrentAddress);
    }
}
