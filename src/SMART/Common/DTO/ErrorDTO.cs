/*
 * Holds the columns of one error record in fields with get/set properties, with no checks or
 * conversion in between. Every text field starts as "", the two timestamps as new DateTime(), and
 * Id as 0. An object that was never filled therefore reads back these defaults rather than null.
 */
using System;

namespace SMART.Common.DTO
{
    /// <summary>
    /// One row of ERROR_MASTER.
    /// </summary>
    public class ErrorDTO : BaseDTO
    {
        /// <summary>
        /// Stays 0 until a caller sets it. Nothing here assigns or checks it.
        /// </summary>
        private int _id = 0;
        /// <summary>
        /// The error code is kept as text, not as a number, so a code such as "E01" fits as it
        /// stands.
        /// </summary>
        private string _exceptionErrorcode = "";
        private string _errormessage = "";
        private string _errortype = "";
        /// <summary>
        /// new DateTime() is 0001-01-01 00:00:00. Written through SQLUtility.getDateTime, it
        /// becomes '0001-01-01 00:00:00', which is below the 1753-01-01 start of SQL Server's
        /// DATETIME range.
        /// </summary>
        private DateTime _createDatetimeStamp = new DateTime();
        private string _createuser = "";
        /// <summary>
        /// Has the same 0001-01-01 default as the create time, so an unset update time can't be
        /// told apart from a minimal date.
        /// </summary>
        private DateTime _lastUpdateDatetimeStamp = new DateTime();
        private string _lastupdateuser = "";
        private string _description = "";
        private string _solution = "";
        /// <summary>
        /// Kept as text, not bool. Read through ValidationUtility.ToY_NBool, "Y" or "y" counts as
        /// true, and anything else counts as false, including the default "".
        /// </summary>
        private string _showErrorMessages = "";
        private string _reason = "";
        private string _usedIn = "";
        private string _logicalError = "";
        private string _serviceName = "";

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string ExceptionErrorcode
        {
            get { return _exceptionErrorcode; }
            set { _exceptionErrorcode = value; }
        }

        public string Errormessage
        {
            get { return _errormessage; }
            set { _errormessage = value; }
        }

        public string Errortype
        {
            get { return _errortype; }
            set { _errortype = value; }
        }

        public DateTime CreateDatetimeStamp
        {
            get { return _createDatetimeStamp; }
            set { _createDatetimeStamp = value; }
        }

        public string Createuser
        {
            get { return _createuser; }
            set { _createuser = value; }
        }

        public DateTime LastUpdateDatetimeStamp
        {
            get { return _lastUpdateDatetimeStamp; }
            set { _lastUpdateDatetimeStamp = value; }
        }

        public string Lastupdateuser
        {
            get { return _lastupdateuser; }
            set { _lastupdateuser = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Solution
        {
            get { return _solution; }
            set { _solution = value; }
        }

        public string ShowErrorMessages
        {
            get { return _showErrorMessages; }
            set { _showErrorMessages = value; }
        }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        public string UsedIn
        {
            get { return _usedIn; }
            set { _usedIn = value; }
        }

        public string LogicalError
        {
            get { return _logicalError; }
            set { _logicalError = value; }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }
    }
}
