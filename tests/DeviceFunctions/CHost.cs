/*
 * Acts as the host for the device function tests. One object serves as application info, operating
 * mode and message box provider. It builds tree items from plain values and reads their text back.
 * Instead of showing message boxes, it records the detail text of each one. A test sets action and
 * builds the items before calling the code under test, then checks shownMessages and the item
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Tests.DeviceFunctions
{
    /// <summary>
    /// The host's side of a call: tree items with text values (read as numbers in the invariant
    /// culture) and an application info whose message box provider records the captions shown.
    /// </summary>
    internal class CHost : IApplicationInfo, IOperatingMode, IMessageBoxProvider
    {
        /// <summary>
        /// getAction returns this unchanged, so a test sets it before the call to choose the action
        /// the code sees.
        /// </summary>
        public TTV4Action action;
        /// <summary>
        /// Gets one entry per Show call: the detail text, or the plain text for the exception
        /// overload.
        /// </summary>
        public List<string> shownMessages = new List<string>();

        public string language { get { return "eng"; } }

        /// <summary>
        /// Each value becomes text in the invariant culture, so 2.5 becomes "2.5" whatever the
        /// current culture, and a null element gives an empty string.
        /// </summary>
        public static IList<ITreeItem> items(params object[] a_values)
        {
            return a_values.Select(v => (ITreeItem)new CItem(Convert.ToString(v, CultureInfo.InvariantCulture))).ToList();
        }

        public static string[] values(IList<ITreeItem> a_items)
        {
            return a_items.Select(i => i.Value).ToArray();
        }

        /// <summary>
        /// Both keys return this object itself, so the code under test finds the message box
        /// provider and the operating mode here; any other key gives null.
        /// </summary>
        public object getAdditionalValue(string a_strKey)
        {
            return (a_strKey == "MessageBoxProvider" || a_strKey == "OperatingMode") ? this : null;
        }

        public TTV4Action getAction() { return action; }

        /// <summary>
        /// The two short overloads pass null as the detail, so their calls add null to
        /// shownMessages and answer OK.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon) { return Show(a_strText, null, a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1); }
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) { return Show(a_strText, null, a_strCaption, a_buttons, a_icon, a_defaultButton); }
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDetail, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) { shownMessages.Add(a_strDetail); return ProviderMessageBoxResultEx.OK; }
        /// <summary>
        /// The overload with custom button texts answers Button1; the others answer OK.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDetail, string a_strCaption, string[] a_buttonTexts, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) { shownMessages.Add(a_strDetail); return ProviderMessageBoxResultEx.Button1; }
        public ProviderMessageBoxResultEx Show(string a_strText, Exception a_exception) { shownMessages.Add(a_strText); return ProviderMessageBoxResultEx.OK; }

        private class CItem : ITreeItem
        {
            public CItem(string a_strValue) { Value = a_strValue; treeItemFlags = TTreeItemFlags.Visible; }
            public string Value { get; set; }
            public string name { get { return "item"; } }
            public string defaultValue { get { return null; } }
            public int iconIndex { get { return 3; } }
            public TTreeItemFlags treeItemFlags { get; set; }
            /// <summary>
            /// Rounds the parsed number with Math.Round, which rounds halves to even, so "2.5"
            /// reads as 2 and "3.5" as 4.
            /// </summary>
            public int intValue { get { return (int)Math.Round(doubleValue); } set { Value = value.ToString(CultureInfo.InvariantCulture); } }
            public double doubleValue
            {
                // Text that is not an invariant-culture number, such as "abc" or an empty value,
                // reads as 0.
                get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
                set { Value = value.ToString(CultureInfo.InvariantCulture); }
            }
        }
    }
}
