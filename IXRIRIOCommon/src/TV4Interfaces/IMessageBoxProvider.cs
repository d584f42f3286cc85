/*
 * Message box abstraction with five Show overloads, each returning ProviderMessageBoxResultEx.
 * They differ by adding a default button, a detail text, or custom button texts in place of
 * ProviderMessageBoxButtons. One overload takes only a text and an exception.
 */
using System;

namespace IXRIRIO.TV4Interfaces
{
    public interface IMessageBoxProvider
    {
        ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strDetail, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
        ProviderMessageBoxResultEx Show(string a_strText, string a_strDetail, string a_strCaption, string[] a_buttonTexts, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
        ProviderMessageBoxResultEx Show(string a_strText, Exception a_exception);
    }
}
