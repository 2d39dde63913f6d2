using System;
using System.Data.SqlClient;
using SMART.Common.Model;
using SMART.Common.WCF_Exception;
using log4net;

namespace Model
{
    /// <summary>
    /// Keeps the record of the mails sent (SENT_EMAIL).
    /// </summary>
    public class EmailModel : BaseModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EmailModel));

        /// <summary>
        /// Records one sent mail.
        /// </summary>
        /// <param name="emailType">kind of mail, e.g. "User Notification"</param>
        /// <param name="subject">subject of the mail</param>
        /// <param name="emailId">recipients, comma separated</param>
        /// <param name="senderEmail">sender's address</param>
        /// <param name="senderName">sender's name</param>
        /// <param name="sentDatetimeStamp">when the mail was sent</param>
        /// <param name="createDatetimeStamp">when the record is made</param>
        public void SaveSentEmailWithEmailId(string emailType, string subject, string emailId, string senderEmail, string senderName, DateTime sentDatetimeStamp, DateTime createDatetimeStamp)
        {
            log.Debug("EmailModel SaveSentEmailWithEmailId() Start");
            string sql = "INSERT INTO [SENT_EMAIL]([EMAIL_TYPE],[SUBJECT],[EMAIL_ID],[SENDER_EMAIL],[SENDER_NAME],[SENT_DATETIME_STAMP],[CREATE_DATETIME_STAMP])" +
                         " VALUES(@emailType, @subject, @emailId, @senderEmail, @senderName, @sentDatetimeStamp, @createDatetimeStamp)";
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlCommand command = new SqlCommand(sql, sqlConnection))
                {
                    command.Parameters.AddWithValue("@emailType", emailType);
                    command.Parameters.AddWithValue("@subject", subject);
                    command.Parameters.AddWithValue("@emailId", emailId);
                    command.Parameters.AddWithValue("@senderEmail", senderEmail);
                    command.Parameters.AddWithValue("@senderName", senderName);
                    command.Parameters.AddWithValue("@sentDatetimeStamp", sentDatetimeStamp);
                    command.Parameters.AddWithValue("@createDatetimeStamp", createDatetimeStamp);
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SqlException exception)
                    {
                        throw new DatabaseException(exception.Message, exception);
                    }
                }
            }
            log.Debug("EmailModel SaveSentEmailWithEmailId() End");
        }
    }
}
