using System;

namespace SMART.Common.Util
{
    /// <summary>
    /// Converts values read from the database; a value that can't be converted gives the type's default.
    /// </summary>
    public static class ValidationUtility
    {
        public static int ToInteger(string value)
        {
            int result = 0;
            int.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Text of the value; "" for null and DBNull.
        /// </summary>
        public static string ToString(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static DateTime ToDateTime(string value)
        {
            DateTime result = new DateTime();
            DateTime.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// True for "Y" (any case), false for anything else.
        /// </summary>
        public static bool ToY_NBool(string value)
        {
            return "Y".Equals(ToString(value).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first maxLength characters of the value; "" for null.
        /// </summary>
        public static string TruncateString(string value, int maxLength)
        {
            value = ToString(value);
            return value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }
    }
}
