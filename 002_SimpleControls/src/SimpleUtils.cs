/*
 * Helpers that treat both null and DBNull as missing. The IfNull overload is chosen by the static
 * type of defaultValue, so IfNull(o, 5) converts to Int32 and IfNull(o, 5L) converts to Int64.
 * Each returns the default for a missing value and otherwise converts o. The numeric, DateTime and
 * enum overloads fall back to the default when conversion fails.
 */
using System;
namespace SimpleControls
{
    public class SimpleUtils
    {
        public static bool IsNull(object o)
        {
            return ((o == null) || Convert.IsDBNull(o));
        }

        public static Object IfNull(Object o, Object defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            // o is returned as is, with no conversion.
            return o;
        }
        public static String IfNull(Object o, String defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            return o.ToString();
        }
        public static Boolean IfNull(Object o, Boolean defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            String tmp = o.ToString();
            bool boolFlag;
            // Boolean.TryParse accepts "true" or "false" in any case. Otherwise integer text gives
            // true for any nonzero value, so "2" is true and "0" is false.
            if (Boolean.TryParse(tmp, out boolFlag))
            {
                return boolFlag;
            }
            int intFlag;
            if (Int32.TryParse(tmp, out intFlag))
            {
                return !(intFlag == 0);
            }
            else
            {
                // Reached for text that is neither a boolean word nor an integer.
                // Convert.ToBoolean can throw here, for example FormatException on "yes", instead
                // of returning the default.
                return Convert.ToBoolean(o);
            }
        }

        public static Int32 IfNull(Object o, Int32 defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            // A boxed Int32 is unboxed directly. Other types go through their string form, so a
            // boxed double 3.0 becomes "3" and parses to 3, while 3.5 returns the default.
            if (o is Int32) return (Int32)o;
            String tmp = o.ToString();
            Int32 ret;
            // Out-of-range text such as "3000000000" also returns the default.
            if (Int32.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }
        public static Double IfNull(Object o, Double defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            if (o is Double) return (Double)o;
            String tmp = o.ToString();
            Double ret;
            // Parsing uses the current culture, so "1.5" and "1,5" are read according to the
            // machine's decimal separator.
            if (Double.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }
        public static Decimal IfNull(Object o, Decimal defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            if (o is Decimal) return (Decimal)o;
            String tmp = o.ToString();
            Decimal ret;
            if (Decimal.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }

        public static Int64 IfNull(Object o, Int64 defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            if (o is Int64) return (Int64)o;
            String tmp = o.ToString();
            Int64 ret;
            if (Int64.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }

        public static UInt32 IfNull(Object o, UInt32 defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            if (o is UInt32) return (UInt32)o;
            String tmp = o.ToString();
            UInt32 ret;
            // Negative text such as "-1" fails to parse here and returns the default.
            if (UInt32.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }

        public static UInt64 IfNull(Object o, UInt64 defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            if (o is UInt64) return (UInt64)o;
            String tmp = o.ToString();
            UInt64 ret;
            if (UInt64.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }

        public static DateTime IfNull(Object o, DateTime defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            // Unboxing keeps the full value, whereas the string path below would drop fractions of
            // a second.
            if (o is DateTime) return (DateTime)o;
            String tmp = o.ToString();
            DateTime ret;
            if (DateTime.TryParse(tmp, out ret))
            {
                return ret;
            }
            else
            {
                return defaultValue;
            }
        }

        public static Object IfNull(Object o, Type enumType, Object defaultValue)
        {
            if (IsNull(o)) return defaultValue;
            Object ret;
            try
            {
                string tmp = o.ToString();
                var tmpInt = 0;
                // Integer text goes through Enum.ToObject, which accepts values with no named
                // member, so "42" yields that numeric value. Other text is matched to member names
                // ignoring case.
                if (Int32.TryParse(tmp, out tmpInt))
                {
                    ret = Enum.ToObject(enumType, tmpInt);
                }
                else
                {
                    ret = Enum.Parse(enumType, o.ToString(), true);
                }
            }
            catch
            {
                // Any failure, including an enumType that is not an enum or an unknown name,
                // returns the default.
                ret = defaultValue;
            }
            return ret;
        }
    }
}
