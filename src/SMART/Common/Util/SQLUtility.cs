using System;
using System.Globalization;

namespace SMART.Common.Util
{
    /// <summary>
    /// Writes values as T-SQL literals.
    /// </summary>
    public static class SQLUtility
    {
        /// <summary>
        /// Quoted text with its quotes doubled; NULL for null.
        /// </summary>
        public static string getString(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Quoted 'yyyy-MM-dd HH:mm:ss', which also sorts correctly as text.
        /// </summary>
        public static string getDateTime(DateTime value)
        {
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        public static string getInteger(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
