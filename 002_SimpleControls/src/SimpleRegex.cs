/*
 * Static checks that tell whether a string has the form of an email address, an integer, a number,
 * a currency amount, a date, a time or a date with time. Each check returns false for null or
 * empty input and then matches a constant pattern. The numeric checks also require the framework
 * parser to accept the text, and the date checks build a DateTime so that impossible days fail.
 * The date-time checks split the text at a space and reuse the date and time checks, and no state
 * is kept between calls.
 */
using System;
using System.Text.RegularExpressions;

namespace SimpleControls
{
    public class SimpleRegex
    {
        /// <summary>
        /// Local part of letters, digits, underscore, hyphen or dot; the domain is three bracketed
        /// numeric groups or dotted labels, then 1 to 10 letters or 1 to 3 digits, with an optional
        /// closing bracket.
        /// </summary>
        private const string REGEX_EMAIL = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{1,10}|[0-9]{1,3})(\]?)$";
        private const string REGEX_INTEGER = @"^\s*[-\+]?\d+\s*$";
        /// <summary>
        /// Every part is optional, so text such as "." or "+" matches here and is turned away only
        /// by double.TryParse.
        /// </summary>
        private const string REGEX_DOUBLE = @"^\s*([-\+])?(\d+)?(\.(\d+))?\s*$";
        /// <summary>
        /// Digits are either plain or in comma groups of exactly three after a first group of 1 to
        /// 3, so "-$1,234.50" matches but "1,23" does not.
        /// </summary>
        private const string REGEX_CURRENCY = @"^\s*([-\+])?\$?(\d{1,3},(\d{3},)*\d{3}|\d+)(\.(\d+))?\s*$";
        /// <summary>
        /// The \4 backreference makes the second separator equal the first, so "2024-01-05" matches
        /// and "2024-01/05" does not. Group 2 holds a four-digit year, group 3 a two-digit one,
        /// group 5 the month and group 6 the day.
        /// </summary>
        private const string REGEX_DATEYMD = @"^\s*((\d{4})|(\d{2}))([-./])(\d{1,2})\4(\d{1,2})\s*$";
        private const string REGEX_DATEYM = @"^\s*((\d{4})|(\d{2}))([-./])(\d{1,2})\s*$";
        private const string REGEX_TIMEHHMM = @"^\s*([0-1]\d|2[0-3]):([0-5]\d)\s*$";
        private const string REGEX_TIMEHHMMSS = @"^\s*([0-1]\d|2[0-3]):([0-5]\d):([0-5]\d)\s*$";

        public static bool IsEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) return false;
            Regex reg1 = new Regex(REGEX_EMAIL);
            // Only this check trims its input; the other patterns allow surrounding whitespace
            // themselves.
            if (reg1.IsMatch(email.Trim()))
            {
                return true;
            }
            return false;
        }
        public static bool IsInteger(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Regex reg1 = new Regex(REGEX_INTEGER);
            int ret;
            // The pattern accepts any number of digits, so the parse sets the range: "2147483648"
            // fails here but passes IsLong.
            return (reg1.IsMatch(val) && int.TryParse(val, out ret));
        }
        public static bool IsLong(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Regex reg1 = new Regex(REGEX_INTEGER);
            long ret;
            return (reg1.IsMatch(val) && long.TryParse(val, out ret));
        }
        public static bool IsDouble(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Regex reg1 = new Regex(REGEX_DOUBLE);
            double ret;
            return (reg1.IsMatch(val) && double.TryParse(val, out ret));
        }
        public static bool IsCurrency(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Regex reg1 = new Regex(REGEX_CURRENCY);
            double ret;
            // double.TryParse takes no "$", so the number is parsed without it.
            return (reg1.IsMatch(val) && double.TryParse(val.Replace("$", ""), out ret));
        }
        public static bool IsDateYMD(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Match m = Regex.Match(val, REGEX_DATEYMD);
            if (m.Success)
            {
                try
                {
                    int d = int.Parse(m.Groups[6].Value);
                    int M = int.Parse(m.Groups[5].Value);
                    // A two-digit year below 50 lands in 2000 to 2049, and any other in 1950 to
                    // 1999: "99" gives 99 + 2000 - 100 = 1999.
                    int y = m.Groups[2].Length == 4 ?
                        int.Parse(m.Groups[2].Value) :
                        int.Parse(m.Groups[3].Value) + 2000 -
                            (int.Parse(m.Groups[3].Value) < 50 ? 0 : 100);

                    //0001/01/01 00:00:00000 - 9999/12/31 23:59:59999
                    DateTime dAux = new DateTime(y, M, d);
                    return y == dAux.Year && M == dAux.Month && d == dAux.Day;
                }
                catch
                {
                    // The DateTime constructor throws for a month of 13 or a day such as 30
                    // February, and that ends here.
                    return false;
                }
            }
            return false;
        }
        public static bool IsDateYM(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Match m = Regex.Match(val, REGEX_DATEYM);
            if (m.Success)
            {
                try
                {
                    // The day is fixed at 1, so only the year and month are tested.
                    int d = 1;
                    int M = int.Parse(m.Groups[5].Value);
                    int y = m.Groups[2].Length == 4 ?
                        int.Parse(m.Groups[2].Value) :
                        int.Parse(m.Groups[3].Value) + 2000 -
                           (int.Parse(m.Groups[3].Value) < 50 ? 0 : 100);

                    DateTime dAux = new DateTime(y, M, d);
                    return y == dAux.Year && M == dAux.Month && d == dAux.Day;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }
        public static bool IsTimeHM(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Regex reg1 = new Regex(REGEX_TIMEHHMM);
            // Hours need two digits from 00 to 23, so "9:30" fails.
            if (reg1.IsMatch(val))
            {
                return true;
            }
            return false;
        }
        public static bool IsTimeHMS(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            Regex reg1 = new Regex(REGEX_TIMEHHMMSS);
            if (reg1.IsMatch(val))
            {
                return true;
            }
            return false;
        }
        public static bool IsDateTimeYMDHM(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            // The date and time must be separated by exactly one space; two spaces give three
            // parts and fail.
            string[] strs = val.Split(' ');
            if (strs == null || strs.Length != 2)
            {
                return false;
            }
            if (!IsDateYMD(strs[0]))
            {
                return false;
            }
            if (!IsTimeHM(strs[1]))
            {
                return false;
            }
            return true;
        }
        public static bool IsDateTimeYMDHMS(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            string[] strs = val.Split(' ');
            if (strs == null || strs.Length != 2)
            {
                return false;
            }
            if (!IsDateYMD(strs[0]))
            {
                return false;
            }
            if (!IsTimeHMS(strs[1]))
            {
                return false;
            }
            return true;
        }
    }
}
