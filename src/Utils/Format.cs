/*
 * Checks user-entered values by a one-letter type code, rewrites numbers and dates in a single
 * form, and formats database dates for display. Parsing and output both use
 * CultureInfo.CurrentCulture, so the accepted input and the written text depend on the culture of
 * the current thread.
 */
using System;
using System.Globalization;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Kontrola a formatovani hodnot v aktualni culture.
    /// </summary>
    public class Format
    {
        /// <summary>
        /// These codes are the type arguments given to SearchedColumns.AddColumn. Text values are
        /// never checked.
        /// </summary>
        public const char TypeText = 'S';
        public const char TypeNumber = 'N';
        public const char TypeDate = 'D';

        /// <summary>
        /// Zkontroluje hodnotu podle typu a zapise ji zpet v jednotnem tvaru.
        /// </summary>
        public static bool CheckAndNormalize(ref string val, char typeChar)
        {
            switch (typeChar)
            {
                case TypeNumber:
                    decimal number;
                    // NumberStyles.Number allows a sign, group separators and a decimal point, but
                    // not currency symbols or exponents.
                    if (!decimal.TryParse(val, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
                        return false;
                    // Example in en-US: "1,234.50" parses to 1234.50 and is written back as
                    // "1234.50". The group separator is dropped, and decimal keeps the trailing
                    // zero.
                    val = number.ToString(CultureInfo.CurrentCulture);
                    return true;
                case TypeDate:
                    DateTime date;
                    if (!DateTime.TryParse(val, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                        return false;
                    // "d" is the short date pattern, so any entered time part is dropped.
                    val = date.ToString("d", CultureInfo.CurrentCulture);
                    return true;
                default:
                    // Any other code, including TypeText, is accepted and left unchanged.
                    return true;
            }
        }

        public static string DateToString(object date)
        {
            if (date == null || date == DBNull.Value || date.ToString() == string.Empty)
                return string.Empty;
            // "g" is the short date followed by the short time.
            return Convert.ToDateTime(date, CultureInfo.CurrentCulture).ToString("g", CultureInfo.CurrentCulture);
        }

        public static string DateToStringShort(string date)
        {
            if (string.IsNullOrEmpty(date))
                return string.Empty;
            return Convert.ToDateTime(date, CultureInfo.CurrentCulture).ToString("d", CultureInfo.CurrentCulture);
        }
    }
}
