/*
 * Runs one static function of the TrovisE71Functions assembly without its host and prints what it
 * did. Main reads the leading "-" options, splits Class.Method at its last dot and finds the
 * method by reflection. It turns every remaining argument into a CTreeItem and builds a
 * CApplicationInfo from the language and action. After invoking the method it prints the result
 * and each item's name, value and hidden state. CTreeItem keeps each value as text and converts it
 * in the invariant culture. CApplicationInfo answers the function's lookups, and its
 * CConsoleMessageBoxProvider prints each message instead of asking. Exit codes: 0 success, 1 when
 * the function throws, 2 on a usage or lookup error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Examples
{
    /// <summary>
    /// Does the host's part for the device functions of TrovisE71Functions: builds the tree items
    /// and the application info, calls the function named on the command line and prints the
    /// items afterwards.
    /// Usage: DeviceFunctions [-lang=eng] [-action=WRITE|EEPROM|0] Class.Method [name=]value ...
    /// Class is relative to IXRIRIO.TrovisE71Functions (e.g. CRange, DistrictHeating.CConvert).
    /// </summary>
    public static class CProgram
    {
        public static int Main(string[] a_args)
        {
            string strLanguage = "eng";
            // A literal 0 converts to any enum, so without -action the function sees the enum's
            // zero value.
            TTV4Action action = 0;
            int nArg = 0;
            // Parsing stops at the first argument that does not start with "-", and unknown
            // options are skipped without a message. A value like "-5" is only read as an option
            // if it comes before the function name.
            for (; nArg < a_args.Length && a_args[nArg].StartsWith("-"); ++nArg)
            {
                if (a_args[nArg].StartsWith("-lang="))
                {
                    // 6 is the length of "-lang=", so "-lang=deu" gives "deu".
                    strLanguage = a_args[nArg].Substring(6);
                }
                else if (a_args[nArg].StartsWith("-action="))
                {
                    // 8 is the length of "-action=". Enum.Parse ignores case here and also takes a
                    // number such as "0". An unknown name throws ArgumentException, and nothing
                    // here catches it.
                    action = (TTV4Action)Enum.Parse(typeof(TTV4Action), a_args[nArg].Substring(8), true);
                }
            }
            // The function name must contain a dot, because the class part is everything before
            // the last dot.
            if (nArg >= a_args.Length || a_args[nArg].LastIndexOf('.') < 0)
            {
                Console.Error.WriteLine("usage: DeviceFunctions [-lang=eng] [-action=WRITE|EEPROM] Class.Method [name=]value ...");
                return 2;
            }

            string strFunction = a_args[nArg];
            // Example: "DistrictHeating.CConvert.M" splits at its last dot into class
            // "IXRIRIO.TrovisE71Functions.DistrictHeating.CConvert" and method "M".
            string strClass = "IXRIRIO.TrovisE71Functions." + strFunction.Substring(0, strFunction.LastIndexOf('.'));
            string strMethod = strFunction.Substring(strFunction.LastIndexOf('.') + 1);
            Assembly functions = Assembly.Load("TrovisE71Functions");
            // With false, GetType returns null for an unknown name instead of throwing. Reflection
            // names nested types with '+', not '.'.
            Type type = functions.GetType(strClass, false);
            // Looks for a public static method that accepts these two parameter types. The return
            // type is not checked, so void methods are found too.
            MethodInfo method = (type == null) ? null : type.GetMethod(strMethod, BindingFlags.Public | BindingFlags.Static,
                null, new Type[] { typeof(IList<ITreeItem>), typeof(IApplicationInfo) }, null);
            if (method == null)
            {
                Console.Error.WriteLine("no function " + strClass + "." + strMethod + "(IList<ITreeItem>, IApplicationInfo)");
                return 2;
            }

            // Only the first '=' splits an argument: "x=a=b" gives name "x" and value "a=b". An
            // argument without '=' is named after the current count; for example, the arguments
            // "a=1 5" give "a"="1" and "item1"="5". A leading '=' (index 0) counts as unnamed and
            // keeps the whole text as the value.
            List<ITreeItem> items = new List<ITreeItem>();
            for (int i = nArg + 1; i < a_args.Length; ++i)
            {
                int nEquals = a_args[i].IndexOf('=');
                items.Add((nEquals > 0)
                    ? new CTreeItem(a_args[i].Substring(0, nEquals), a_args[i].Substring(nEquals + 1))
                    : new CTreeItem("item" + items.Count, a_args[i]));
            }
            CApplicationInfo info = new CApplicationInfo(strLanguage, action);

            object result;
            try
            {
                // The same list object is passed in, so values and flags the function changes show
                // up in the printout below. Exceptions inside the function arrive wrapped in
                // TargetInvocationException.
                result = method.Invoke(null, new object[] { items, info });
            }
            catch (TargetInvocationException exception)
            {
                // Only the inner exception's type and message are printed, on standard output, and
                // the items are not listed.
                Console.WriteLine("exception: " + exception.InnerException.GetType().Name + ": " + exception.InnerException.Message);
                return 1;
            }

            if (result is TConvertInResult)
            {
                TConvertInResult convertResult = (TConvertInResult)result;
                Console.WriteLine("result: Value=\"" + convertResult.Value + "\" iconIndex=" + convertResult.iconIndex);
            }
            else
            {
                // Invoke returns null for a void method, so such functions print "result: null".
                // Any other result prints through its ToString in quotes.
                Console.WriteLine("result: " + (result == null ? "null" : "\"" + result + "\""));
            }
            for (int i = 0; i < items.Count; ++i)
            {
                Console.WriteLine("[" + i + "] " + items[i].name + " = \"" + items[i].Value + "\"" +
                    (((items[i].treeItemFlags & TTreeItemFlags.Visible) == 0) ? " (hidden)" : string.Empty));
            }
            return 0;
        }
    }

    /// <summary>
    /// A parameter of the host's tree: a text value that the functions also read and write as
    /// integer or number (invariant culture; text that is no number reads as 0).
    /// </summary>
    internal class CTreeItem : ITreeItem
    {
        /// <summary>
        /// The starting text also becomes defaultValue, and every item starts visible.
        /// </summary>
        public CTreeItem(string a_strName, string a_strValue)
        {
            name = a_strName;
            Value = a_strValue;
            defaultValue = a_strValue;
            treeItemFlags = TTreeItemFlags.Visible;
        }

        public string Value { get; set; }
        public string name { get; private set; }
        public string defaultValue { get; private set; }
        /// <summary>
        /// Every item reports icon 0.
        /// </summary>
        public int iconIndex { get { return 0; } }
        public TTreeItemFlags treeItemFlags { get; set; }

        public int intValue
        {
            // Rounds the parsed number with Math.Round's default to-even rule: "2.5" gives 2 and
            // "3.5" gives 4. Text that is no number gives 0.
            get { return (int)Math.Round(doubleValue); }
            // Stores invariant text, so -300 becomes "-300".
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double doubleValue
        {
            get
            {
                double dValue;
                // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding
                // blanks, but no thousands separators. So "1e3" reads as 1000, while "1,5" fails
                // and reads as 0.0.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) ? dValue : 0.0;
            }
            // Invariant formatting always writes '.' as the decimal separator, e.g. 0.5 becomes
            // "0.5".
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// What the host hands to every function: the display language and additional values.
    /// The message box provider writes to the console; there is no device connection, so the
    /// communication adapter is null.
    /// </summary>
    internal class CApplicationInfo : IApplicationInfo, IOperatingMode
    {
        public CApplicationInfo(string a_strLanguage, TTV4Action a_action)
        {
            language = a_strLanguage;
            m_action = a_action;
        }

        public string language { get; private set; }

        public TTV4Action getAction()
        {
            return m_action;
        }

        public object getAdditionalValue(string a_strKey)
        {
            // Keys match exactly and case-sensitively, and any other key gives null.
            // "OperatingMode" returns this object, so the function reads the -action value through
            // getAction.
            switch (a_strKey)
            {
                case "MessageBoxProvider":
                    return m_messageBoxProvider;
                case "OperatingMode":
                    return this;
                case "ModuleDirectory":
                    return AppDomain.CurrentDomain.BaseDirectory;
                default:
                    return null;
            }
        }

        private TTV4Action m_action;
        /// <summary>
        /// Each CApplicationInfo owns one provider and returns the same instance on every lookup.
        /// </summary>
        private CConsoleMessageBoxProvider m_messageBoxProvider = new CConsoleMessageBoxProvider();
    }

    /// <summary>
    /// Prints every message box to the console and answers without waiting for input. The overloads
    /// without a detail text pass null on to the six-argument overload, which omits the " / detail"
    /// part.
    /// </summary>
    internal class CConsoleMessageBoxProvider : IMessageBoxProvider
    {
        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
        {
            return Show(a_strText, null, a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            return Show(a_strText, null, a_strCaption, a_buttons, a_icon, a_defaultButton);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDetail, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            Console.WriteLine("message box [" + a_icon + "] " + a_strCaption + ": " + a_strText + (a_strDetail == null ? string.Empty : " / " + a_strDetail));
            // Returns OK whatever buttons were asked for, so the function always sees OK as the
            // user's answer.
            return ProviderMessageBoxResultEx.OK;
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDetail, string a_strCaption, string[] a_buttonTexts, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            Console.WriteLine("message box [" + a_icon + "] " + a_strCaption + ": " + a_strText + " / " + a_strDetail + " (" + string.Join(", ", a_buttonTexts) + ")");
            // With custom button texts, the answer is always the first button.
            return ProviderMessageBoxResultEx.Button1;
        }

        public ProviderMessageBoxResultEx Show(string a_strText, Exception a_exception)
        {
            Console.WriteLine("message box: " + a_strText + ": " + a_exception.Message);
            return ProviderMessageBoxResultEx.OK;
        }
    }
}
