using System;

namespace IXRIRIO.LittleTools
{
    //! Progress of a command with the text of its current action
    public class CProgressChangedEventArgs : EventArgs
    {
        public CProgressChangedEventArgs(int a_nProgress, string a_strActionText, bool a_bIsError)
        {
            progress = a_nProgress;
            actionText = a_strActionText;
            isError = a_bIsError;
        }

        public int progress { get; private set; }
        public string actionText { get; private set; }
        public bool isError { get; private set; }
    }
}
