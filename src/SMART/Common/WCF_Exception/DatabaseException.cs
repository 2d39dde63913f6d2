using System;

namespace SMART.Common.WCF_Exception
{
    /// <summary>
    /// A SQL error raised by the data layer.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
