/*
 * Format splits a printf-style format into literal text and conversions. Each '%' is followed by
 * flags, an optional width, an optional '.' precision and skipped length modifiers, then one
 * conversion letter. formatConversion turns the argument into a sign and a body and pads them to
 * the width. padDigits, formatExponent and formatGeneral build the bodies for integer, %e and %g
 * conversions. readNumber gives -1 for a missing width or precision, and every later step treats
 * -1 as not given.
 */
using System;
using System.Globalization;
using System.Text;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Formats a value with a C printf-style format taken from the device description, used as
    /// String.Format(provider, "{0:%.1f}", value). Text around the conversions is kept, "%%" gives
    /// "%", and every conversion formats the same argument. Numbers use the invariant culture
    /// ("." as decimal point), as printf does in the C locale. A format without "%" falls back to
    /// the .NET format of the argument.
    /// </summary>
    public class CAnsiCFormatProvider : IFormatProvider, ICustomFormatter
    {
        public CAnsiCFormatProvider()
        {
        }

        /// <summary>
        /// String.Format asks for ICustomFormatter and then passes each placeholder's format text
        /// and argument to Format. Any other requested type gets null.
        /// </summary>
        public object GetFormat(Type a_formatType)
        {
            return (a_formatType == typeof(ICustomFormatter)) ? this : null;
        }

        public string Format(string a_strFormat, object a_arg, IFormatProvider a_formatProvider)
        {
            // Without '%', the .NET format is applied with the current culture rather than the
            // invariant one, so "{0:N1}" follows the user's decimal separator. A null argument
            // that is not formattable gives an empty string.
            if (a_strFormat == null || a_strFormat.IndexOf('%') < 0)
            {
                IFormattable formattable = a_arg as IFormattable;
                if (formattable != null)
                {
                    return formattable.ToString(a_strFormat, CultureInfo.CurrentCulture);
                }
                return (a_arg == null) ? string.Empty : a_arg.ToString();
            }

            StringBuilder result = new StringBuilder();
            int nPos = 0;
            while (nPos < a_strFormat.Length)
            {
                char c = a_strFormat[nPos];
                if (c != '%')
                {
                    result.Append(c);
                    ++nPos;
                    continue;
                }
                ++nPos;
                if (nPos < a_strFormat.Length && a_strFormat[nPos] == '%')
                {
                    result.Append('%');
                    ++nPos;
                    continue;
                }

                // flags, width, precision, length modifier, conversion
                string strFlags = string.Empty;
                while (nPos < a_strFormat.Length && "-+ 0#".IndexOf(a_strFormat[nPos]) >= 0)
                {
                    strFlags += a_strFormat[nPos];
                    ++nPos;
                }
                // A '*' width is not a digit, so it is read as the conversion letter and raises
                // the unknown-conversion error.
                int nWidth = readNumber(a_strFormat, ref nPos);
                int nPrecision = -1;
                if (nPos < a_strFormat.Length && a_strFormat[nPos] == '.')
                {
                    ++nPos;
                    // A '.' with no digits gives precision 0, as in C, so "%.f" of 2.6 prints "3".
                    nPrecision = Math.Max(0, readNumber(a_strFormat, ref nPos));
                }
                // Length modifiers are skipped: the argument's own type decides the value, not the
                // modifier.
                while (nPos < a_strFormat.Length && "hlLqjzt".IndexOf(a_strFormat[nPos]) >= 0)
                {
                    ++nPos;
                }
                // A format that ends before a conversion letter, such as "%5", throws.
                if (nPos >= a_strFormat.Length)
                {
                    throw new FormatException("Incomplete C format: " + a_strFormat);
                }
                char cConversion = a_strFormat[nPos];
                ++nPos;

                result.Append(formatConversion(cConversion, strFlags, nWidth, nPrecision, a_arg));
            }
            return result.ToString();
        }

        private static int readNumber(string a_strFormat, ref int a_nPos)
        {
            int nStart = a_nPos;
            while (a_nPos < a_strFormat.Length && char.IsDigit(a_strFormat[a_nPos]))
            {
                ++a_nPos;
            }
            // Returns -1 when there is no digit, and moves a_nPos past every digit it read.
            return (a_nPos == nStart) ? -1 : int.Parse(a_strFormat.Substring(nStart, a_nPos - nStart), CultureInfo.InvariantCulture);
        }

        private static string formatConversion(char a_cConversion, string a_strFlags, int a_nWidth, int a_nPrecision, object a_arg)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            bool bNumeric = true;
            bool bNegative = false;
            string strBody;

            switch (a_cConversion)
            {
                case 'd':
                case 'i':
                case 'u':
                {
                    // Integers come from the double value truncated toward zero, so 3.7 prints 3
                    // and -3.7 prints -3. %u does not wrap negatives, so -5 stays "-5".
                    long nValue = (long)Math.Truncate(Convert.ToDouble(a_arg, invariant));
                    bNegative = nValue < 0;
                    // The absolute value goes through decimal because Math.Abs on long.MinValue
                    // throws OverflowException.
                    strBody = Math.Abs((decimal)nValue).ToString(invariant);
                    strBody = padDigits(strBody, a_nPrecision);
                    break;
                }
                case 'x':
                case 'X':
                case 'o':
                {
                    // Negative values get no sign here and print as 64-bit two's complement, so -1
                    // with %x gives "ffffffffffffffff".
                    long nValue = (long)Math.Truncate(Convert.ToDouble(a_arg, invariant));
                    strBody = (a_cConversion == 'o') ? Convert.ToString(nValue, 8) : nValue.ToString(a_cConversion == 'x' ? "x" : "X", invariant);
                    strBody = padDigits(strBody, a_nPrecision);
                    // The prefix goes before the precision padding and is left off for zero: %#.4x
                    // of 255 gives "0x00ff", and of 0 gives "0000".
                    if (a_strFlags.IndexOf('#') >= 0 && nValue != 0)
                    {
                        strBody = ((a_cConversion == 'o') ? "0" : (a_cConversion == 'x' ? "0x" : "0X")) + strBody;
                    }
                    break;
                }
                case 'f':
                case 'F':
                case 'e':
                case 'E':
                case 'g':
                case 'G':
                {
                    // The sign is split off first so that padding can go between sign and digits.
                    // Precision defaults to 6, so %f of 1.5 gives "1.500000".
                    double dValue = Convert.ToDouble(a_arg, invariant);
                    bNegative = dValue < 0;
                    dValue = Math.Abs(dValue);
                    int nPrecision = (a_nPrecision < 0) ? 6 : a_nPrecision;
                    if (double.IsNaN(dValue) || double.IsInfinity(dValue))
                    {
                        // NaN and infinity print as text, upper-case for F, E and G. Negative
                        // infinity still gets '-' because bNegative was set before Abs.
                        strBody = double.IsNaN(dValue) ? "nan" : "inf";
                        if (char.IsUpper(a_cConversion))
                        {
                            strBody = strBody.ToUpperInvariant();
                        }
                    }
                    else if (a_cConversion == 'f' || a_cConversion == 'F')
                    {
                        strBody = dValue.ToString("F" + nPrecision, invariant);
                    }
                    else if (a_cConversion == 'e' || a_cConversion == 'E')
                    {
                        strBody = formatExponent(dValue, nPrecision, a_cConversion);
                    }
                    else
                    {
                        strBody = formatGeneral(dValue, nPrecision, a_cConversion, a_strFlags.IndexOf('#') >= 0);
                    }
                    break;
                }
                case 'c':
                {
                    bNumeric = false;
                    // %c of a string takes its first character, or nothing for an empty string. A
                    // number is taken as a character code, so 65 gives "A".
                    strBody = (a_arg is string) ? ((string)a_arg).Substring(0, Math.Min(1, ((string)a_arg).Length)) : ((char)Convert.ToInt32(a_arg, invariant)).ToString();
                    break;
                }
                case 's':
                {
                    bNumeric = false;
                    IFormattable formattable = a_arg as IFormattable;
                    // Formattable values use their default invariant text, so 1.5 prints "1.5" in
                    // any culture. Null prints "(null)", and a precision cuts the text, so %.3s of
                    // "abcdef" gives "abc".
                    strBody = (formattable != null) ? formattable.ToString(null, invariant) : (a_arg == null ? "(null)" : a_arg.ToString());
                    if (a_nPrecision >= 0 && strBody.Length > a_nPrecision)
                    {
                        strBody = strBody.Substring(0, a_nPrecision);
                    }
                    break;
                }
                default:
                    throw new FormatException("Unknown C conversion: %" + a_cConversion);
            }

            string strSign = string.Empty;
            // %c and %s never get a sign. '+' wins over ' ', and %x, %X and %o get neither.
            if (bNumeric)
            {
                if (bNegative)
                {
                    strSign = "-";
                }
                else if (a_strFlags.IndexOf('+') >= 0 && a_cConversion != 'x' && a_cConversion != 'X' && a_cConversion != 'o')
                {
                    strSign = "+";
                }
                else if (a_strFlags.IndexOf(' ') >= 0 && a_cConversion != 'x' && a_cConversion != 'X' && a_cConversion != 'o')
                {
                    strSign = " ";
                }
            }

            // Width counts sign and body together. An absent width is -1, so nPad is never
            // positive then.
            int nPad = a_nWidth - strSign.Length - strBody.Length;
            if (nPad <= 0)
            {
                return strSign + strBody;
            }
            // '-' left-justifies with trailing spaces and takes priority over '0'.
            if (a_strFlags.IndexOf('-') >= 0)
            {
                return strSign + strBody + new string(' ', nPad);
            }
            // '0' pads between sign and digits, but not when an integer precision is given
            bool bZeroPad = bNumeric && a_strFlags.IndexOf('0') >= 0
                && !(a_nPrecision >= 0 && "diuxXo".IndexOf(a_cConversion) >= 0);
            // For example, %05.1f of -2.5 has sign "-", body "2.5" and nPad 1, giving "-02.5".
            // %06.3d of 7 gives "   007" because the precision turns zero padding off.
            if (bZeroPad)
            {
                return strSign + new string('0', nPad) + strBody;
            }
            // Space padding goes before the sign, so %6.1f of -2.5 gives "  -2.5".
            return new string(' ', nPad) + strSign + strBody;
        }

        private static string padDigits(string a_strDigits, int a_nPrecision)
        {
            // Precision is a minimum digit count: %.3d of 7 gives "007", and zero with precision 0
            // prints nothing, as in C.
            if (a_nPrecision == 0 && a_strDigits == "0")
            {
                return string.Empty;
            }
            return (a_nPrecision > a_strDigits.Length) ? a_strDigits.PadLeft(a_nPrecision, '0') : a_strDigits;
        }

        /// <summary>
        /// %e: one digit, a_nPrecision decimals, exponent with sign and at least two digits.
        /// </summary>
        private static string formatExponent(double a_dValue, int a_nPrecision, char a_cConversion)
        {
            // Precision 3 gives the pattern "0.000e+00", so 12345.678 prints "1.235e+04".
            // Precision 0 drops the point and gives "1e+04".
            string strPattern = ((a_nPrecision > 0) ? "0." + new string('0', a_nPrecision) : "0") + "e+00";
            string strResult = a_dValue.ToString(strPattern, CultureInfo.InvariantCulture);
            return (a_cConversion == 'E') ? strResult.ToUpperInvariant() : strResult;
        }

        /// <summary>
        /// %g: %e if the exponent is below -4 or not below the precision, else %f; trailing zeros
        /// are removed unless '#' is given.
        /// </summary>
        private static string formatGeneral(double a_dValue, int a_nPrecision, char a_cConversion, bool a_bAlternate)
        {
            // Precision counts significant digits, with 0 taken as 1. The exponent is read from
            // the %e text after rounding to that many digits.
            int nPrecision = (a_nPrecision == 0) ? 1 : a_nPrecision;
            string strExp = formatExponent(a_dValue, nPrecision - 1, 'e');
            int nExponent = int.Parse(strExp.Substring(strExp.IndexOf('e') + 1), CultureInfo.InvariantCulture);
            string strResult;
            string strExponentPart = string.Empty;
            // With precision 6, 0.0001234 has exponent -4, so it prints fixed with 9 decimals,
            // "0.000123400", trimmed to "0.0001234". 1234567 has exponent 6 and prints
            // "1.23457e+06".
            if (nExponent < -4 || nExponent >= nPrecision)
            {
                int nIndex = strExp.IndexOf('e');
                strResult = strExp.Substring(0, nIndex);
                strExponentPart = strExp.Substring(nIndex);
            }
            else
            {
                strResult = a_dValue.ToString("F" + (nPrecision - 1 - nExponent), CultureInfo.InvariantCulture);
            }
            // Only text with a decimal point is trimmed, so "100" keeps its zeros while "2.00000"
            // becomes "2".
            if (!a_bAlternate && strResult.IndexOf('.') >= 0)
            {
                strResult = strResult.TrimEnd('0').TrimEnd('.');
            }
            // The exponent is added after trimming, so its own zeros, as in "e+00", are kept.
            strResult += strExponentPart;
            return (a_cConversion == 'G') ? strResult.ToUpperInvariant() : strResult;
        }
    }
}
