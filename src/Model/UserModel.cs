/*
 * Reads and updates user, settings and service-status rows in SQL Server for code that disables
 * user accounts and notifies people by email. Most single-value getters read the first row of
 * TIME_SPENT, such as disable limits, sleep and wake times, the log name and the last-run stamp.
 * The list getters select active non-admin users and session logins, and DisableUser changes one
 * user's status. The two mail senders take a Hashtable whose keys "TempUser",
 * "RegUserWithLastUpdateTime" and "RegUserWithCreateTime" each hold a List<UserDTO>. They build
 * HTML through AddHeaderandFooter, embed a logo under content id myImageID, send with SmtpClient,
 * and record each sent mail or write failures to the service log table through InsertMsLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SMART.Common.Model;
using FedrampService.DTO;
using System.Data.SqlClient;
using SMART.Common.Util;
using System.Collections;
using SMART.Common.DTO;
using SMART.Common.WCF_Exception;
using System.Net.Mail;
using System.IO;
using System.Drawing;
using log4net;

namespace Model
{
    /// <summary>
    /// Each method that calls OpenConnection here wraps the connection and its reader in using
    /// blocks, so they are disposed before the method returns. The only per-instance state set in
    /// this class is the inherited dbName, chosen by the constructor.
    /// </summary>
    public class UserModel : BaseModel
    {
        /// <summary>
        /// One static logger is shared by every instance; most methods bracket their work with
        /// Start and End debug lines so a trace shows where a call stopped.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(UserModel));
        /// <summary>
        /// With no argument, the database name comes from the inherited SMART_WEB_DB value.
        /// </summary>
        public UserModel()
        {
            this.dbName = SMART_WEB_DB;
        }
        /// <summary>
        /// Lets the caller point the same queries at another database by name.
        /// </summary>
        public UserModel(string db)
        {
            this.dbName = db;
        }
        /// <summary>
        /// Retrieves User Temporary Disable Time Column from Time_Spent table
        /// </summary>
        /// <returns>returns User temoprary disable time stored in database.</returns>
        public int GetUserDisableTime()
        {
            log.Debug("UserModel GetUserDisableTime() Start");
            // Stays 0 when TIME_SPENT has no rows, so callers cannot tell an empty table from a
            // stored zero.
            int userDisableTime = 0;
            String sql = "Select TEMPORARY_USER_DISABLE_TIME from TIME_SPENT";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    // Only the first row is read, so TIME_SPENT is treated as a one-row settings
                    // table and any extra rows are ignored.
                    if (Reader.Read())
                    {
                        // The column is turned into text and then parsed by ToInteger. The mail
                        // text in SendInfoMailService and SendInfoMailServicetoUsers reports this
                        // value as minutes.
                        userDisableTime = ValidationUtility.ToInteger(Reader["TEMPORARY_USER_DISABLE_TIME"].ToString());
                    }
                }
            }
            log.Debug("UserModel GetUserDisableTime() End");
            return userDisableTime;
        }

        /// <summary>
        /// Retrieves log file name from time_spent table.
        /// </summary>
        /// <returns> Returns LogFileName Column from the time_spent table.</returns>
        public string GetLogFileName()
        {
            log.Debug("UserModel GetLogFileName() Start");
            // Returned unchanged as an empty string when TIME_SPENT has no rows.
            string logFileName = "";
            String sql = "Select LOG_FILE_NAME from TIME_SPENT";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (Reader.Read())
                    {
                        logFileName = ValidationUtility.ToString(Reader["LOG_FILE_NAME"]);
                    }
                }
            }
            log.Debug("UserModel GetLogFileName() End");
            return logFileName;
        }

        /// <summary>
        /// Retrieves last updated time stamp from time_spent table.
        /// </summary>
        /// <returns>Returns the last update datetimestamp.</returns>
        public DateTime GetLastUpdateDataTime()
        {
            log.Debug("UserModel GetLastUpdateDataTime() Start");
            String sql = "Select FEDRAMP_LAST_UPDATE_DATETIME_STAMP from TIME_SPENT";
            // new DateTime() equals DateTime.MinValue, which is what comes back when TIME_SPENT
            // has no row.
            DateTime lastUpdateTimeStamp = new DateTime();

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (Reader.Read())
                    {
                        lastUpdateTimeStamp = ValidationUtility.ToDateTime(Reader["FEDRAMP_LAST_UPDATE_DATETIME_STAMP"].ToString());
                    }
                }
            }
            log.Debug("UserModel GetLastUpdateDataTime() End");
            return lastUpdateTimeStamp;
        }

        /// <summary>
        /// Calculates the total number of minuets between  current date time and the last update date time in the database( time_spent table).
        /// </summary>
        /// <param name="lastUpdateTimeStamp">Last update Date time in the database(time_pent table).</param>
        /// <returns>total number of minuets between  current date time and the last update date time in the database( time_spent table).</returns>
        public TimeSpan GetTimeDiff(DateTime lastUpdateTimeStamp)
        {
            log.Debug("UserModel GetTimeDiff() Start");
            log.Debug("UserModel GetTimeDiff() End");
            // Uses local time. For example, with now at 10:45 and a stamp of 10:15 the result is a
            // 30-minute TimeSpan whose TotalMinutes is 30. A stamp in the future gives a negative
            // span, and DateTime.MinValue gives a very large one.
            return DateTime.Now.Subtract(lastUpdateTimeStamp);
        }

        /// <summary>
        /// get the Permenant User(Regular User) Timeout from Database.
        /// </summary>
        /// <returns> returns  REGULAR_USER_DISABLE_TIME column from the time spend table.</returns>
        public int GetPermanentUserDisableTime()
        {
            log.Debug("UserModel GetPermanentUserDisableTime() Start");
            // Stays 0 when TIME_SPENT is empty. The mail text treats the value as minutes for
            // permanent accounts.
            int userPerDisableTime = 0;
            String sql = "Select REGULAR_USER_DISABLE_TIME from TIME_SPENT";
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (Reader.Read())
                    {
                        userPerDisableTime = ValidationUtility.ToInteger(Reader["REGULAR_USER_DISABLE_TIME"].ToString());
                    }
                }
            }
            log.Debug("UserModel GetPermanentUserDisableTime() End");
            return userPerDisableTime;
        }

        /// <summary>
        /// Get the User Details in temporary and Emergency account type.
        /// </summary>
        /// <returns>Returns a list of LoginIds, EmailIds, and LAstUpdateTimeStamp from USER_MASTER table.</returns>
        public List<UserDTO> GetTempLoginId()
        {
            log.Debug("UserModel GetTempLoginId() Start");
            List<UserDTO> tempLoginIdList = new List<UserDTO>();
            // Selects ACTIVE users whose type is Temporary or Emergency and who hold at least one
            // role other than SUPERADMIN or ADMIN. A user holding both an admin role and another
            // role still matches.
            String sql = "Select LOGIN_ID, EMAIL_ID, LAST_UPDATE_DATETIME_STAMP from USER_MASTER where " +
                         "[ACCOUNT_TYPE] in ('Temporary', 'Emergency') and [STATUS] = 'ACTIVE' AND ID IN (SELECT USER_ID FROM ROLE_USER_DETAIL WHERE role_ID NOT IN (SELECT ID FROM ROLE_MASTER WHERE ROLE_NAME IN ('SUPERADMIN', 'ADMIN')))";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    // Reads every row, with one DTO per user carrying login, email and last update
                    // time.
                    while (Reader.Read())
                    {
                        UserDTO user = new UserDTO();
                        user.LoginId = ValidationUtility.ToString(Reader["LOGIN_ID"]);
                        user.EmailId = ValidationUtility.ToString(Reader["EMAIL_ID"]);
                        user.LastUpdateDatetimeStamp = ValidationUtility.ToDateTime(Reader["LAST_UPDATE_DATETIME_STAMP"].ToString());
                        tempLoginIdList.Add(user);
                    }
                }
            }
            log.Debug("UserModel GetTempLoginId() End");
            return tempLoginIdList;
        }

        /// <summary>
        /// Retrieves Login ids for an account type of Permanent.
        /// </summary>
        /// <returns>Returns a list of LoginIds from USER_MASTER table.</returns>
        public List<string> GetRegLoginId()
        {
            log.Debug("UserModel GetRegLoginId() Start");
            List<string> regLoginIdList = new List<string>();
            // Uses the same role filter as GetTempLoginId, but only for ACTIVE users whose account
            // type is Permanent.
            String sql = "Select LOGIN_ID from USER_MASTER where [ACCOUNT_TYPE] = 'Permanent' AND [STATUS] = 'ACTIVE' AND ID IN (SELECT USER_ID FROM ROLE_USER_DETAIL WHERE role_ID NOT IN (SELECT ID FROM ROLE_MASTER WHERE ROLE_NAME IN ('SUPERADMIN', 'ADMIN')))";
            // Reused for each row; the list gets the string value, so reuse does not alias
            // entries.
            string loginID = "";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    while (Reader.Read())
                    {
                        loginID = ValidationUtility.ToString(Reader["LOGIN_ID"]);
                        regLoginIdList.Add(loginID);
                    }
                }
            }
            log.Debug("UserModel GetRegLoginId() End");
            return regLoginIdList;
        }
        
        /// <summary>
        /// Get Login Id from the user session login table.
        /// </summary>
        /// <returns>return the distinct login Ids found in the user session login table.</returns>
        public List<string> GetallLoginIDofUserSession()
        {
            log.Debug("UserModel GetallLoginIDofUserSession() Start");
            List<string> allLoginIdList = new List<string>();
            // GROUP BY on the single column returns each login id once, no matter how many
            // sessions it has.
            String sql = "Select LOGIN_ID from USER_SESSION_LOGIN GROUP BY LOGIN_ID";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    string loginID = "";
                    while (Reader.Read())
                    {
                        loginID = ValidationUtility.ToString(Reader["LOGIN_ID"]);
                        allLoginIdList.Add(loginID);
                    }
                }
            }
            log.Debug("UserModel GetallLoginIDofUserSession() End");
            return allLoginIdList;
        }

        /// <summary>
        /// Gets the details of user for which last login datetimestamp is maximum for specific login ids.
        /// </summary>
        /// <param name="loginList">string of stringbuilder format containing login ids</param>
        /// <returns>List of user table Entries for which last login datetime stamp is maximum</returns>
        public List<UserDTO> GetLoginAsLastLogin(StringBuilder loginList)
        {
            log.Debug("UserModel GetLoginAsLastLogin() Start");
            List<UserDTO> loginListsessionlogin = new List<UserDTO>();
            // loginList is inserted as raw SQL text, so it must already hold quoted ids each
            // followed by a comma. The trailing '' then closes the list: "'u1','u2'," becomes IN
            // ('u1','u2',''). An empty builder gives IN (''), which matches only an empty login
            // id. Logins with no session rows are absent from the result.
            String sql = "select LOGIN_ID, MAX(LOGIN_DATETIME_STAMP) as CREATE_DATETIME_STAMP from USER_SESSION_LOGIN where LOGIN_ID in (" + loginList + "'') group by LOGIN_ID";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {

                    while (Reader.Read())
                    {

                        UserDTO User = new UserDTO();
                        User.LoginId = ValidationUtility.ToString(Reader["LOGIN_ID"]);
                        // CreateDatetimeStamp receives MAX(LOGIN_DATETIME_STAMP) through its
                        // alias, so it holds the latest login time and not a creation time.
                        User.CreateDatetimeStamp = ValidationUtility.ToDateTime(Reader["CREATE_DATETIME_STAMP"].ToString());
                        loginListsessionlogin.Add(User);
                    }
                }
            }
            log.Debug("UserModel GetLoginAsLastLogin() End");
            return loginListsessionlogin;
        }

        /// <summary>
        /// Returns login id, email id and last update time of the users with the given login ids.
        /// </summary>
        /// <returns>List of user details.</returns>
        public List<UserDTO> GetUserDetailLoginId(StringBuilder loginList)
        {
            log.Debug("UserModel GetUserDetailLoginId() Start");
            List<UserDTO> loginIdList = new List<UserDTO>();
            // Expects the same loginList format as GetLoginAsLastLogin, quoted ids each ending in
            // a comma, closed by the appended ''. Ids with no USER_MASTER row produce no entry.
            String userPermSql = "select LOGIN_ID, EMAIL_ID, LAST_UPDATE_DATETIME_STAMP from USER_MASTER where LOGIN_ID in (" + loginList + "'')";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(userPermSql, sqlConnection))
                {
                    while (Reader.Read())
                    {
                        UserDTO User = new UserDTO();
                        User.LoginId = ValidationUtility.ToString(Reader["LOGIN_ID"]);
                        User.EmailId = ValidationUtility.ToString(Reader["EMAIL_ID"]);
                        User.LastUpdateDatetimeStamp = ValidationUtility.ToDateTime(Reader["LAST_UPDATE_DATETIME_STAMP"].ToString());
                        loginIdList.Add(User);
                    }
                }
            }
            log.Debug("UserModel GetUserDetailLoginId() End");
            return loginIdList;
        }
        
        /// <summary>
        /// Updates the user status to disable and its last update timestamp in the database for specific login id.
        /// </summary>
        /// <param name="loginId">Login Id to update in the user table.</param>
        public void DisableUser(String loginId)
        {
            log.Debug("UserModel DisableUser() Start");
            // Writing 'Disable' means the user no longer matches the STATUS = 'ACTIVE' filters in
            // GetTempLoginId and GetRegLoginId on later runs. The row's last update stamp is set
            // to the current local time. An unknown login id makes the UPDATE affect no rows.
            string sql = "Update USER_MASTER set Status='Disable', Last_Update_DateTime_Stamp= " + SQLUtility.getDateTime(DateTime.Now) + " where LOGIN_ID=" + SQLUtility.getString(loginId);
            ExecuteUpdate(sql);
            log.Debug("UserModel DisableUser() End");
        }

        /// <summary>
        /// getting a wake up time from database.
        /// </summary>
        /// <returns>retun a WAKE_UP_TIME from the time_spent.</returns>
        public int GetWakeUpTime()
        {
            log.Debug("UserModel GetWakeUpTime() Start");
            // Stays 0 when TIME_SPENT has no rows.
            int wakeUpTime = 0;
            String sql = "Select WAKE_UP_TIME from TIME_SPENT";
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (Reader.Read())
                    {
                        wakeUpTime = ValidationUtility.ToInteger(Reader["WAKE_UP_TIME"].ToString());
                    }
                }
            }
            log.Debug("UserModel GetWakeUpTime() End");
            return wakeUpTime;
        }

        /// <summary>
        /// Returns the email of the first row matching the login id, or an empty string when none
        /// matches.
        /// </summary>
        public string GetEmailId(string loginId)
        {
            log.Debug("UserModel GetEmailId() Start");
            string sql = "Select EMAIL_ID from USER_MASTER where LOGIN_ID = " + SQLUtility.getString(loginId);
            string emailId = "";
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (Reader.Read())
                    {
                        emailId = ValidationUtility.ToString(Reader["EMAIL_ID"]);
                    }
                }
            }
            log.Debug("UserModel GetEmailId() End");
            return emailId;
        }

        /// <summary>
        /// gets the service sleep time from database.
        /// </summary>
        /// <returns>returns a SLEEP_TIME from the time_spent table.</returns>
        public int GetSleepTime()
        {
            log.Debug("UserModel GetSleepTime() Start");
            // Stays 0 when TIME_SPENT has no rows.
            int sleepTime = 0;
            string sql = "Select SLEEP_TIME from TIME_SPENT";
            using (SqlConnection sqlConnection = OpenConnection())
            {

                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (Reader.Read())
                    {
                        sleepTime = ValidationUtility.ToInteger(Reader["SLEEP_TIME"].ToString());
                    }
                }
            }
            log.Debug("UserModel GetSleepTime() End");
            return sleepTime;
        }
        /// <summary>
        /// Get last service status
        /// </summary>
        /// <param name="serviceName"> name of the service</param>
        /// <returns>service status </returns>
        public ServiceStatusTableDTO GetServiceLastUpdateTime(String serviceName)
        {
            log.Debug("UserModel GetServiceLastUpdateTime() Start");
            // The row mapper turns the SERVICE_STATUS_TABLE row for this service name into the DTO
            // returned to the caller.
            String sql = "select * from dbo.SERVICE_STATUS_TABLE where SERVICE_NAME = " + SQLUtility.getString(serviceName) + " ";
            ServiceStatusTableRowMapper userRowMapper = new ServiceStatusTableRowMapper();
            ServiceStatusTableDTO dto = this.ExecuteQueryObject<ServiceStatusTableDTO>(sql, userRowMapper);
            return dto;
        }
        /// <summary>
        /// Update service status
        /// </summary>
        public void UpdateServiceStatus(String serviceName, int serviceInterval, int downCount)
        {
            // Overwrites the down count, the interval and the last update stamp in one statement.
            // For example, downCount 0 and serviceInterval 60 store 0 and 60 together with the
            // current local time.
            String sql = "update SERVICE_STATUS_TABLE set DOWN_COUNT = " + SQLUtility.getInteger(downCount) + " , LAST_UPDATE_DATETIME_STAMP = " + SQLUtility.getDateTime(DateTime.Now) + " , SERVICE_INTERVEL_SEC = " + SQLUtility.getInteger(serviceInterval) + " where SERVICE_NAME = " + SQLUtility.getString(serviceName) + " ";
            this.ExecuteUpdate(sql);
            log.Debug("UserModel UpdateServiceStatus() End");
        }
        public void InsertMsLog(string process, string description)
        {
            log.Debug("UserModel InsertMsLog() Start");
            // Both texts go through TruncateString with limits of 50 and 250 before they are
            // placed in the insert.
            process = ValidationUtility.TruncateString(process, 50);
            description = ValidationUtility.TruncateString(description, 250);
            // Each DateTime.Now is evaluated separately, so the three stamps can differ slightly.
            // DeleteWebServiceStatus later removes these rows by CREATE_DATEtIME_STAMP.
            string sql = "INSERT INTO [GL_FEDRAMP_SERVICE_LOG]([PROCESS_TIME] ,[PROCESS],[PROCESS_DESCRIPTION],[CREATE_DATEtIME_STAMP],[LAST_UPDATE_DATETIME_STAMP])" +
                         "  VALUES(" + SQLUtility.getDateTime(DateTime.Now) + "," + SQLUtility.getString(process) + "," + SQLUtility.getString(description) + "," +
                                    SQLUtility.getDateTime(DateTime.Now) + "," + SQLUtility.getDateTime(DateTime.Now) + ")";
            this.ExecuteUpdate(sql);
            log.Debug("UserModel InsertMsLog() End");
        }
        public List<string> GetReceiverList()
        {
            // Selects active users holding SUPERADMIN or ADMIN. The join yields one row per
            // matching role, so a user with both roles appears twice in the list.
            string sql = "SELECT RUD.USER_ID, UM.EMAIL_ID FROM ROLE_USER_DETAIL RUD INNER JOIN USER_MASTER UM ON RUD.USER_ID = UM.ID " +
                         " WHERE UM.STATUS = 'Active' AND (ROLE_ID IN (SELECT ID FROM ROLE_MASTER WHERE ROLE_NAME IN ('SUPERADMIN', 'ADMIN')))";
            List<string> receiverList = new List<string>();
            string emailId = "";
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {
                    while (Reader.Read())
                    {
                        emailId = ValidationUtility.ToString(Reader["EMAIL_ID"]);
                        receiverList.Add(emailId);
                    }
                }
            }
            return receiverList;
        }
        /// <summary>
        /// This method to send an email notification to admin team that users are disabled from service.
        /// </summary>
        /// <param name="DisabledDetail">hashtable with user detail</param>
        /// <param name="receiverList">list of admin user to send an email</param>
        public void SendInfoMailService(Hashtable DisabledDetail, List<string> receiverList)
        {
            // Builds one summary mail for all receivers, sends it, and then records it. Any
            // failure along the way, including a bad address, a missing logo file or an SMTP
            // error, is caught at the bottom and logged.
            log.Info("UserModel SendInfoMailService method is Start.");
            EmailModel emailModel = new EmailModel();
            try
            {
                // The parameterless SmtpClient takes host and credentials from the application's
                // mail configuration. The Timeout of 10000 ms is 10 seconds.
                System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
                smtp.Timeout = 10000;
                System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                mail.IsBodyHtml = true;
                foreach (var id in receiverList)
                {
                    // A malformed address makes the MailAddress constructor throw. An empty
                    // receiverList leaves no recipients, and Send then throws. Both cases end in
                    // the catch below.
                    mail.To.Add(new System.Net.Mail.MailAddress(id));
                }
                string serverName = WellatoPropertyReader.GetInstance().GetValue("server");
                StringBuilder sb = new StringBuilder();
                string suffix = "";
                // Count is the number of Hashtable keys, meaning categories, not users. One key
                // holding five users gives no "s", while two keys holding one user each give "s".
                if (DisabledDetail.Count > 1)
                {
                    suffix = "s";
                }
                mail.Subject = "OPTIAM To Notify: The User" + suffix + " disabled in HECMTEST " + serverName;
                sb.Append("<strong> Hi Team, </strong> <br/> <br/>");
                sb.Append("The user" + suffix + " has been disabled successfully in OPTIAM <br/><br/> ");

                // Each category block is independent, so a missing key simply skips that section
                // of the body.
                if (DisabledDetail.ContainsKey("TempUser"))
                {
                    List<UserDTO> tempUserReason = null;
                    // The limit is queried again for every mail, so a changed TIME_SPENT value
                    // shows up in the next mail.
                    int userDisPeriod = GetUserDisableTime();
                    tempUserReason = (List<UserDTO>)DisabledDetail["TempUser"];
                    sb.Append("<b>Following temporary user has been disabled:- </b> <br/><br/> ");
                    // Numbering restarts at 1 in each section, so items read 1), 2), and so on per
                    // category.
                    int j = 0;
                    foreach (UserDTO userreasontemp in tempUserReason)
                    {
                        j++;
                        sb.Append(j.ToString() + ") Login ID:- " + userreasontemp.LoginId + " <br/> ");
                        sb.Append("Reason:- The " + userreasontemp.LoginId + " is a temporary user and was added in our OPTIAM system at " + userreasontemp.LastUpdateDateTimeString + " which exceeds the temporary time limit ( i.e. " + userDisPeriod.ToString() + " minutes). Hence " + userreasontemp.LoginId + " has been disabled. <br/><br/>");
                    }
                    sb.Append("<br/><br/>");
                }

                // Reads the list stored under this key and prints the permanent limit read fresh
                // from TIME_SPENT.
                if (DisabledDetail.ContainsKey("RegUserWithLastUpdateTime"))
                {
                    List<UserDTO> RegUserReason = null;
                    sb.Append("<b>Following permanent user disabled :- </b><br/><br/> ");
                    int permanentUserDPT = GetPermanentUserDisableTime();
                    RegUserReason = (List<UserDTO>)DisabledDetail["RegUserWithLastUpdateTime"];
                    int j = 0;
                    foreach (UserDTO userreasonper in RegUserReason)
                    {
                        j++;
                        sb.Append(j.ToString() + ") Login ID:- " + userreasonper.LoginId + " <br/> ");
                        sb.Append("Reason:- The " + userreasonper.LoginId + " is a permanent user and was added OPTIAM at " + userreasonper.LastUpdateDateTimeString + " and he/she has not been logged in since then . So we have taken the create_date (ie. the date of User being added to the system) which exceeds the permanent time limit (i.e. " + permanentUserDPT.ToString() + " minutes). Hence " + userreasonper.LoginId + " has been disabled. <br/><br/> ");
                    }
                    sb.Append("<br/> <br/> ");
                }
                // Reads the list stored under its own key, separately from the block above, again
                // with a freshly read permanent limit.
                if (DisabledDetail.ContainsKey("RegUserWithCreateTime"))
                {
                    List<UserDTO> RegUserReason = null;
                    sb.Append("<b> Following permanent user disabled :-</b> <br/><br/> ");
                    int permanentUserDisPeriod = GetPermanentUserDisableTime();
                    RegUserReason = (List<UserDTO>)DisabledDetail["RegUserWithCreateTime"];
                    int j = 0;
                    foreach (UserDTO userreasonper in RegUserReason)
                    {
                        j++;
                        sb.Append(j.ToString() + ") Login ID:- " + userreasonper.LoginId + " <br/> ");
                        sb.Append("Reason:- The " + userreasonper.LoginId + " is a permanent user and last login time of " + userreasonper.LoginId
                            + " (" +userreasonper.LastUpdateDateTimeString  + ") in our OPTIAM system exceeds the permanent time limit (i.e. " + permanentUserDisPeriod.ToString() + " minutes). Hence " + userreasonper.LoginId + " has been disabled. <br/><br/> ");
                    }
                    sb.Append("<br/><br/>");
                }
               
                // The body is wrapped in the shared HTML frame, which holds the img tag that
                // points at cid:myImageID.
                string content = AddHeaderandFooter(sb.ToString());
                // A null encoding passes no encoding of its own for the view, and the HTML is sent
                // with the text/html media type.
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(content, null, "text/html");

                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                // The logo is loaded from a resource folder under the application base directory.
                // If the file is missing, Image.FromFile throws and no mail is sent.
                Image img = Image.FromFile(Path.Combine(basePath, "resource", "HECMLogoxl.png"));
                ImageConverter converter = new ImageConverter();
                // The image is converted to bytes and wrapped in a MemoryStream, because
                // LinkedResource needs a stream to embed.
                byte[] bytes = (byte[])converter.ConvertTo(img, typeof(byte[]));
                var stream = new MemoryStream(bytes);
                LinkedResource image = new LinkedResource(stream);
                // This ContentId must equal the cid:myImageID reference written by
                // AddHeaderandFooter; changing one without the other leaves a broken image in the
                // mail.
                image.ContentId = "myImageID";
                image.ContentType.MediaType = "image/png";
                image.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
                htmlView.LinkedResources.Add(image);
                mail.AlternateViews.Add(htmlView);
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
                // The recipients are joined into one comma-separated string before disposal, for
                // use in the sent-mail record.
                string userEmailId = string.Join(", ", receiverList);
                // The finally block disposes the client and message even when Send throws. The
                // exception still reaches the outer catch, so the record below is skipped.
                try
                {
                    smtp.Send(mail);
                }
                finally
                {
                    smtp.Dispose();
                    mail.Dispose();
                }
                // Only reached after a successful Send, so each saved record stands for a mail
                // that went out.
                emailModel.SaveSentEmailWithEmailId("User Notification", mail.Subject, userEmailId, "service.admin@notify.example", "Fedramp Service", DateTime.Now, DateTime.Now);
            }
            catch (Exception emailException)
            {
                log.Error("Exception during SendInfoMailService-->>", emailException);
                // The stored text is fixed whatever the real cause was, and the exception details
                // exist only in the log. An exception thrown by InsertMsLog here leaves the
                // method.
                InsertMsLog("Exception", "Mail does not sent due to sender is not authenticated.");
            }
        }


        /// <summary>
        /// Wraps the given HTML fragment in a fixed layout with the logo, a link, the contact
        /// details and a footer stamp. The fragment is inserted as-is, so it must already be valid
        /// HTML.
        /// </summary>
        public string AddHeaderandFooter(string msg)
        {
            // Loads the email settings on every call, which is one extra query per mail built.
            EmailDTO eDto = EmailSetting();
            StringBuilder strbodyMesg = new StringBuilder();
            strbodyMesg.Append("<html><body><table border='0' cellspacing='0' cellpadding='10' width='600'>");
            strbodyMesg.Append("<tbody><tr><td>");
            // cid:myImageID refers to the LinkedResource that both senders attach with the same
            // ContentId.
            strbodyMesg.Append(
                    "<div style='padding:10px'><img src=cid:myImageID /></div><div style='height:25px;background-color:#10528f'></div><br></tr></td>");
            strbodyMesg.Append("<table style='width:100%;font-size:12px'>");
            strbodyMesg.Append("<tbody><tr><td style='text-align:left;padding-top:0px'>");
            strbodyMesg.Append(msg);
            strbodyMesg.Append("</td></tr><tr><td style='text-align:left;padding-top:0px'><br>");
            // Url, EmailAddress and PhoneNo come from EmailSetting and are placed into the markup
            // without changes.
            strbodyMesg.Append("<a href= '" + eDto.Url + "' target='_blank'>View Now</a></td></tr><tr>");
            strbodyMesg.Append("</tr> <tr><td style='text-align:left;padding-top:0px'> <br>Thank you,<br>OPTIAM Customer Service<br>");
            strbodyMesg.Append("<a href='mailTo:" + eDto.EmailAddress + "' target='_blank'>" + eDto.EmailAddress + "</a>");
            DateTime now = DateTime.Now;
            string monthName = now.ToString("MMMM");
            string time = now.ToString("hh:mm tt");
            // Stamps the local time in the form weekday, month name, day and year, then a 12-hour
            // time such as 14:05 written as 02:05 PM. The text EST is appended whatever the
            // server's time zone is.
            strbodyMesg.Append("</td></tr></tbody></table><p style='font-size:12px'><br><br>This email was sent on " + now.DayOfWeek.ToString() + " " + monthName + " " + now.Day.ToString() + ", " + now.Year.ToString() + " @ " + time + " EST");
            strbodyMesg.Append("</p><br>This message is intended for designated recipients only.  If you have received this message in error, please delete the original and all copies and notify the sender immediately.  Federal law prohibits the disclosure or other use of this information.<br><br><br>");
            strbodyMesg.Append("<p style='text-align:center;margin:auto;padding:10px 20px 10px;border-top:1px solid #c2c2c2;font-size:12px;background:#efefef;color:#777'>This notification email was sent from an authorized system");
            strbodyMesg.Append("<br>QUESTIONS? <a href='tel:" + eDto.PhoneNo + "' value='" + eDto.PhoneNo + "' target='_blank'>" + eDto.PhoneNo + "</a></p>");
            strbodyMesg.Append("<span class='HOEnZb'><font color='#888888'><p></p></font></span>");
            strbodyMesg.Append("</td></tr></tbody>");
            strbodyMesg.Append("</table></body></html>");
            return strbodyMesg.ToString();
        }

        /// <summary>
        /// Builds the URL, phone and address used by AddHeaderandFooter from the EMAIL_SETTINGS
        /// table.
        /// </summary>
        public EmailDTO EmailSetting()
        {
            String sql = "Select * from [EMAIL_SETTINGS]";
            EmailDTO dto = new EmailDTO();

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader Reader = ExecuteQuery(sql, sqlConnection))
                {

                    // Every row overwrites the same DTO, so the last row read wins. An empty table
                    // leaves the fields as a new EmailDTO sets them.
                    while (Reader.Read())
                    {

                        dto.Url = ValidationUtility.ToString(Reader["URL"]);
                        dto.PhoneNo = ValidationUtility.ToString(Reader["PHONE_NO"]);
                        dto.EmailAddress = ValidationUtility.ToString(Reader["EMAIL_ADDRESS"]);
                    }
                }
            }
            return dto;
        }
        /// <summary>
        /// This method to email to users about their status on application.
        /// </summary>
        /// <param name="UserDetail">details of the disabled user</param>
        /// <param name="status">account type of the user (Temporary or Permanent)</param>
        /// <param name="DisableTime">time limit in minutes that was exceeded</param>
        public void SendInfoMailServicetoUsers(UserDTO UserDetail, string status, int DisableTime)
        {
            // Sends one personal mail to a single disabled user, using the same HTML frame and
            // logo embedding as SendInfoMailService.
            log.Info("UserModel SendInfoMailServicetoUsers method is Start.");
            EmailModel emailModel = new EmailModel();
            try
            {
                System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
                smtp.Timeout = 10000;
                System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                mail.IsBodyHtml = true;
                // The string overload parses the address, and an empty or malformed address throws
                // into the catch below.
                mail.To.Add(UserDetail.EmailId);
                string serverName = WellatoPropertyReader.GetInstance().GetValue("server");
                StringBuilder sb = new StringBuilder();
                mail.Subject = "OPTIAM To Notify: You are disabled in " + serverName;
                sb.Append("<strong> Hi " + UserDetail.LoginId + ", </strong> <br/> <br/>");
                sb.Append("Unfortunately, you are being disabled due to Security services.<br/><br/>");
                // The comparison is exact and case-sensitive. "Temporary" gets the temporary text,
                // and any other value, including the "Permanent" passed by SendEmailToUsers, gets
                // the permanent text.
                if (status == "Temporary")
                    sb.Append("As you are the temporary user, you are added in our system at " + UserDetail.LastUpdateDateTimeString + " which exceeds the temporary time limit (i.e. " + DisableTime.ToString() + " minutes). So you have been disabled in OPTIAM.<br/>");
                else
                    sb.Append("As you are the permanent user, your last login time ( " + UserDetail.LastUpdateDateTimeString + " ) in our system exceeds the permanent time limit ( i.e. " + DisableTime.ToString() + " minutes). So you have been disabled in OPTIAM.<br/>");
                sb.Append("<br/><br/>");
                string content = AddHeaderandFooter(sb.ToString());
                AlternateView htmlView = AlternateView.CreateAlternateViewFromString(content, null, "text/html");

                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                Image img = Image.FromFile(Path.Combine(basePath, "resource", "HECMLogoxl.png"));
                ImageConverter converter = new ImageConverter();
                byte[] bytes = (byte[])converter.ConvertTo(img, typeof(byte[]));
                var stream = new MemoryStream(bytes);
                LinkedResource image = new LinkedResource(stream);
                // Must match cid:myImageID in AddHeaderandFooter, as in SendInfoMailService.
                image.ContentId = "myImageID";
                image.ContentType.MediaType = "image/png";
                image.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
                htmlView.LinkedResources.Add(image);
                mail.AlternateViews.Add(htmlView);
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
                // The finally block always disposes the client and message. A failed Send skips
                // the sent-mail record and goes to the catch.
                try
                {
                    smtp.Send(mail);
                }
                finally
                {
                    smtp.Dispose();
                    mail.Dispose();
                }
                // Records the single recipient address for a mail that was sent successfully.
                emailModel.SaveSentEmailWithEmailId("User Notification", mail.Subject, UserDetail.EmailId, "service.admin@notify.example", "Fedramp Service", DateTime.Now, DateTime.Now);
                log.Info("UserModel SendInfoMailServicetoUsers method is End.");

            }
            catch (Exception emailException)
            {
                log.Error("Exception during SendInfoMailServicetoUsers-->>", emailException);
                // The log insert is wrapped so that a DatabaseException while logging does not
                // escape. Other exception types from InsertMsLog still propagate.
                try
                {
                    InsertMsLog("Exception", "Mail does not sent to user.");
                }
                catch (DatabaseException exception)
                {
                    log.Error(exception);
                }
            }
        }

        /// <summary>
        /// get the email detail from user table and send an email to users.
        /// </summary>
        /// <param name="DisabledDetail">hashtable with user related detail.</param>
        public string SendEmailToUsers(Hashtable DisabledDetail)
        {
            // Goes through the three category keys in a fixed order and mails each listed user.
            // Because SendInfoMailServicetoUsers catches its own failures, one failed user mail
            // does not stop the loop.
            log.Info("UserModel SendEmailToUsers method is Start.");
            try { 
                    if (DisabledDetail.ContainsKey("TempUser") )
                        {
                            List<UserDTO> tempUserReason = (List<UserDTO>)DisabledDetail["TempUser"];
                            // The limit is read once per category, and every user in that category
                            // is reported with the same value.
                            int userDisPeriod = GetUserDisableTime();
                            foreach (UserDTO userreasontemp in tempUserReason)
                            {
                                SendInfoMailServicetoUsers(userreasontemp, "Temporary", userDisPeriod);
                            }
                        }
                    // Both permanent categories pass "Permanent", so their users get the same
                    // permanent wording.
                    if (DisabledDetail.ContainsKey("RegUserWithLastUpdateTime"))
                        {
                            List<UserDTO> RegUserReason = (List<UserDTO>)DisabledDetail["RegUserWithLastUpdateTime"];
                            int permanentUserDisPeriod = GetPermanentUserDisableTime();
                            foreach (UserDTO userreasonreg in RegUserReason)
                            {
                                SendInfoMailServicetoUsers(userreasonreg, "Permanent", permanentUserDisPeriod);
                            }
                        }
                        // Runs independently of the block above, and a user listed under both keys
                        // is mailed twice.
                        if (DisabledDetail.ContainsKey("RegUserWithCreateTime"))
                        {
                            int permanentUserDisPeriod = GetPermanentUserDisableTime();
                            List<UserDTO> RegUserReason = (List<UserDTO>)DisabledDetail["RegUserWithCreateTime"];
                            foreach (UserDTO userreasonreg in RegUserReason)
                            {
                                SendInfoMailServicetoUsers(userreasonreg, "Permanent", permanentUserDisPeriod);
                            }
                        }

            } catch (Exception emailException)
            {
                log.Error("Exception occured in SendEmailToUsers", emailException);
                try
                {
                    InsertMsLog("Exception", "Mail does not sent to user.");
                }
                catch (DatabaseException exception)
                {
                    log.Error(exception);
                }
            }
            log.Info("UserModel SendEmailToUsers method is End.");
            // Always returns null, whether or not any mail was sent.
            return null;

        }
        /// <summary>
        /// This method to delete previous data from the log table.
        /// </summary>
        /// <param name="previousDate">to delete previous data from the log table.</param>
        public void DeleteWebServiceStatus(DateTime previousDate)
        {
            log.Info("UserModel DeleteWebServiceStatus method is Start.");
            // Removes log rows created before previousDate. Rows stamped exactly at previousDate
            // are kept, because the comparison is strict.
            string sql = "delete from GL_FEDRAMP_SERVICE_LOG where CREATE_DATEtIME_STAMP < " + SQLUtility.getDateTime(previousDate);
            this.ExecuteUpdate(sql);
            log.Info("UserModel DeleteWebServiceStatus method is End.");
        }
        /// <summary>
        /// Get a ismailsend value.
        /// </summary>
        /// <returns>return a IS_MAIL_SEND value.</returns>
        public bool GetIsMailSendValue()
        {
            string sql = "SELECT IS_MAIL_SEND FROM TIME_SPENT";
            bool isMailSend = false;
            using (SqlConnection sqlConnection = OpenConnection())
            {

                 using (SqlDataReader reader = ExecuteQuery(sql, sqlConnection))
                    {
                        // Unlike the other TIME_SPENT getters, this loops over every row, so the
                        // last row wins. It stays false when the table is empty.
                        while (reader.Read())
                        {

                        // The text is converted by ToY_NBool.
                        isMailSend = ValidationUtility.ToY_NBool(reader["IS_MAIL_SEND"].ToString());
                        }

                   }
            }
            return isMailSend;
        }

        public ErrorDTO GetErrorDetailbyUniqueErrorCode(string errorCode)
        {
            ErrorDTO dto = new ErrorDTO();
            // NOLOCK reads without taking shared locks. Ordering by ID descending makes the single
            // read below take the matching row with the highest ID.
            String sql = "select * from dbo.ERROR_MASTER WITH(NOLOCK) where UNIQUE_ERROR_CODE = " + SQLUtility.getString(errorCode) + " order by ID desc";

            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader reader = ExecuteQuery(sql, sqlConnection))
                {
                    if (reader.Read())
                    {
                        dto.Id = ValidationUtility.ToInteger(reader["ID"].ToString());
                        dto.ExceptionErrorcode = ValidationUtility.ToString(reader["ERROR_CODE"]);
                        dto.Errormessage = ValidationUtility.ToString(reader["ERROR_MESSAGE"]);
                        dto.Errortype = ValidationUtility.ToString(reader["ERROR_TYPE"]);
                        dto.CreateDatetimeStamp = ValidationUtility.ToDateTime(reader["CREATE_DATE"].ToString());
                        dto.Createuser = ValidationUtility.ToString(reader["CREATE_USER"]);
                        dto.LastUpdateDatetimeStamp = ValidationUtility.ToDateTime(reader["LAST_UPDATE"].ToString());
                        dto.Lastupdateuser = ValidationUtility.ToString(reader["LAST_UPDATE_USER"]);
                        dto.Description = ValidationUtility.ToString(reader["DESCRIPTION"]);
                        dto.Solution = ValidationUtility.ToString(reader["SOLUTIONS"]);
                        // ShowErrorMessages is filled from the same ERROR_MESSAGE column as
                        // Errormessage.
                        dto.ShowErrorMessages = ValidationUtility.ToString(reader["ERROR_MESSAGE"]);
                        dto.Reason = ValidationUtility.ToString(reader["REASON"]);
                        dto.UsedIn = ValidationUtility.ToString(reader["USED_IN"]);
                        dto.LogicalError = ValidationUtility.ToString(reader["LOGICAL_ERRORS"]);
                        dto.ServiceName = ValidationUtility.ToString(reader["SERVICE_NAME"]);
                    }
                }
            }

            // When no row matches, an empty ErrorDTO with default fields is returned, not null.
            return dto;
        }
    }
}
