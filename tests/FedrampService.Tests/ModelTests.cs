/*
 * Checks UserModel's queries and updates, and UserContext's ini reading and logging, against a
 * live database seeded through Db. Tests share that database and its TIME_SPENT settings row, so
 * the assembly attribute turns off parallel runs. Assertions look only for the login ids, codes
 * and GUID text each test creates, not for whole-table counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FedrampService.DTO;
using Model;
using SMART.Common.DTO;
using SMART.Common.WCF_Exception;
using Wellato.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FedrampService.Tests
{
    /// <summary>
    /// UserModel's and UserContext's calls against the SQL Server stand-in.
    /// </summary>
    public class ModelTests
    {
        private readonly UserModel userModel = new UserModel();

        [Fact]
        public void SettingsLookupsReturnTheTimeSpentRow()
        {
            // The UPDATE has no WHERE, so it sets every TIME_SPENT row; each getter below reads
            // one of these columns back.
            Db.Scalar("UPDATE TIME_SPENT SET TEMPORARY_USER_DISABLE_TIME = 120, REGULAR_USER_DISABLE_TIME = 4320, WAKE_UP_TIME = 5, SLEEP_TIME = 30, " +
                      "LOG_FILE_NAME = 'fedramp.log', FEDRAMP_LAST_UPDATE_DATETIME_STAMP = @p0, IS_MAIL_SEND = 'N'", new DateTime(2026, 1, 2, 3, 4, 5));
            Assert.Equal(120, userModel.GetUserDisableTime());
            Assert.Equal(4320, userModel.GetPermanentUserDisableTime());
            Assert.Equal(5, userModel.GetWakeUpTime());
            Assert.Equal(30, userModel.GetSleepTime());
            Assert.Equal("fedramp.log", userModel.GetLogFileName());
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), userModel.GetLastUpdateDataTime());
            Assert.False(userModel.GetIsMailSendValue());
            // 'N' reads as false and 'Y' as true; the test leaves 'Y' behind, so later tests set
            // the flag themselves.
            Db.Scalar("UPDATE TIME_SPENT SET IS_MAIL_SEND = 'Y'");
            Assert.True(userModel.GetIsMailSendValue());
            // DateTime.Now is read here and again inside GetTimeDiff, so a time 90 minutes back
            // can come out a little over 90; the range allows up to 91.
            Assert.InRange(userModel.GetTimeDiff(DateTime.Now.AddMinutes(-90)).TotalMinutes, 90, 91);
        }

        [Fact]
        public void TemporaryUsersExcludeAdminsAndDisabledOnesUntilDisabled()
        {
            DateTime added = DateTime.Today.AddDays(-3);
            string temporary = Db.AddUser("Temporary", 3, added);
            string emergency = Db.AddUser("Emergency", 3, added);
            string admin = Db.AddUser("Temporary", 2, added);
            string permanent = Db.AddUser("Permanent", 3, added);

            // Single fails if the new user is missing or listed twice; rows left by other tests
            // are ignored.
            UserDTO user = userModel.GetTempLoginId().Single(u => u.LoginId == temporary);
            Assert.Equal(temporary + "@users.example", user.EmailId);
            Assert.Equal(added, user.LastUpdateDatetimeStamp);
            userModel.DisableUser(temporary);

            Assert.Equal("Disable", Db.Status(temporary));
            // After DisableUser the list still holds the Active Emergency user but not the
            // disabled one, the role-2 user or the Permanent one.
            string[] loginIds = userModel.GetTempLoginId().Select(u => u.LoginId).ToArray();
            Assert.Contains(emergency, loginIds);
            Assert.DoesNotContain(temporary, loginIds);
            Assert.DoesNotContain(admin, loginIds);
            Assert.DoesNotContain(permanent, loginIds);
        }

        [Fact]
        public void PermanentUsersAreReadWithTheirLastLoginOrLastUpdate()
        {
            DateTime added = DateTime.Today.AddDays(-50);
            string loggedIn = Db.AddUser("Permanent", 3, added);
            string neverLoggedIn = Db.AddUser("Permanent", 3, added.AddDays(1));
            string admin = Db.AddUser("Permanent", 1, added);
            // Logins are added out of order, at days 2, 5 and 3, so the last-login lookup must
            // pick the newest (day 5), not the last inserted.
            Db.AddLogin(loggedIn, added.AddDays(2));
            Db.AddLogin(loggedIn, added.AddDays(5));
            Db.AddLogin(loggedIn, added.AddDays(3));

            // Both new Permanent ids must be among those returned; the role-1 user must not be.
            Assert.Subset(userModel.GetRegLoginId().ToHashSet(), new[] { loggedIn, neverLoggedIn }.ToHashSet());
            Assert.DoesNotContain(admin, userModel.GetRegLoginId());
            Assert.Contains(loggedIn, userModel.GetallLoginIDofUserSession());
            Assert.DoesNotContain(neverLoggedIn, userModel.GetallLoginIDofUserSession());

            // Ids go in as quoted, comma-separated text with a trailing comma; only loggedIn has
            // session rows, so one DTO returns, its CreateDatetimeStamp holding the newest login.
            UserDTO lastLogin = Assert.Single(userModel.GetLoginAsLastLogin(new StringBuilder("'" + loggedIn + "','" + neverLoggedIn + "',")));
            Assert.Equal(loggedIn, lastLogin.LoginId);
            Assert.Equal(added.AddDays(5), lastLogin.CreateDatetimeStamp);
            Assert.Equal(loggedIn + "@users.example", userModel.GetEmailId(loggedIn));

            UserDTO detail = Assert.Single(userModel.GetUserDetailLoginId(new StringBuilder("'" + neverLoggedIn + "',")));
            Assert.Equal(neverLoggedIn + "@users.example", detail.EmailId);
            Assert.Equal(added.AddDays(1), detail.LastUpdateDatetimeStamp);
        }

        [Fact]
        public void ServiceLogRowsAreTruncatedAndOnlyOlderOnesDeleted()
        {
            // A 36-character GUID plus 300 'x' makes 336 characters, so InsertMsLog must keep only
            // the first 250; the GUID prefix, matched with LIKE, finds only this test's rows.
            string description = Guid.NewGuid() + new string('x', 300);
            Db.Scalar("INSERT INTO GL_FEDRAMP_SERVICE_LOG(PROCESS, PROCESS_DESCRIPTION, CREATE_DATETIME_STAMP) VALUES('Old', @p0, @p1)", "old " + description, DateTime.Now.AddDays(-40));
            userModel.InsertMsLog("Test", description);

            Assert.Equal(description.Substring(0, 250), Db.Scalar("SELECT PROCESS_DESCRIPTION FROM GL_FEDRAMP_SERVICE_LOG WHERE PROCESS = 'Test' AND PROCESS_DESCRIPTION LIKE @p0", description.Substring(0, 36) + "%"));
            // The 'Old' row is 40 days back and the cutoff 30, so it is deleted while the row just
            // written survives.
            userModel.DeleteWebServiceStatus(DateTime.Now.AddDays(-30));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM GL_FEDRAMP_SERVICE_LOG WHERE PROCESS = 'Old'"));
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM GL_FEDRAMP_SERVICE_LOG WHERE PROCESS = 'Test' AND PROCESS_DESCRIPTION LIKE @p0", description.Substring(0, 36) + "%"));
        }

        [Fact]
        public void ErrorLookupTakesTheNewestRowOfTheCode()
        {
            string code = Guid.NewGuid().ToString("N");
            string sql = "INSERT INTO ERROR_MASTER(UNIQUE_ERROR_CODE, ERROR_CODE, ERROR_MESSAGE, CREATE_DATE, SOLUTIONS, SERVICE_NAME) VALUES(@p0, @p1, @p2, @p3, 'Retry', 'FedrampService')";
            // Both rows share one unique code; the lookup must return the one with the later
            // CREATE_DATE, yesterday's E2.
            Db.Scalar(sql, code, "E1", "old message", DateTime.Today.AddDays(-2));
            Db.Scalar(sql, code, "E2", "new message", DateTime.Today.AddDays(-1));

            ErrorDTO error = userModel.GetErrorDetailbyUniqueErrorCode(code);
            Assert.Equal("E2", error.ExceptionErrorcode);
            Assert.Equal("new message", error.Errormessage);
            Assert.Equal(DateTime.Today.AddDays(-1), error.CreateDatetimeStamp);
            Assert.Equal("Retry", error.Solution);
            Assert.Equal("FedrampService", error.ServiceName);
            // An unknown code yields a DTO with an empty message rather than null.
            Assert.Equal("", userModel.GetErrorDetailbyUniqueErrorCode("no such code").Errormessage);
        }

        [Fact]
        public void UserContextReadsItsIniAndAppendsToItsLog()
        {
            // The folder path ends with a separator because file paths are built by appending
            // names to it, and the log folder exists before UserContext writes there.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path + "log");
            File.WriteAllText(path + "client.ini", "db.connection.string=Data Source=db1\nmode = batch\n");

            UserContext context = new UserContext(path, "client.ini");
            // Spaces around '=' are trimmed and a value that itself contains '=' is kept whole;
            // CurrentDatabase is absent from the file, so SMART_WEB comes from UserContext.
            Assert.Equal("batch", context.GetProperty("mode"));
            Assert.Equal("Data Source=db1", context.DBConnectionString1);
            Assert.Equal("SMART_WEB", context.CurrentDatabase);
            context.logMessage("first");
            context.logMessage("second");

            // Each logMessage call appends one line ending in a colon and the message, so two
            // calls leave two lines in order.
            string[] lines = File.ReadAllLines(Path.Combine(path, "log", "Web_Client_Error.log"));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(":second", lines[1]);
        }

        [Fact]
        public void SqlErrorsSurfaceAsDatabaseException()
        {
            Assert.Throws<DatabaseException>(() => userModel.ExecuteUpdate("UPDATE NO_SUCH_TABLE SET X = 1"));
            Assert.Throws<DatabaseException>(() => userModel.ExecuteQueryObject("SELECT * FROM NO_SUCH_TABLE", new ServiceStatusTableRowMapper()));
            // ExecuteUpdate returns the affected-row count; this no-op update giving 1 means
            // TIME_SPENT holds exactly one row.
            Assert.Equal(1, userModel.ExecuteUpdate("UPDATE TIME_SPENT SET WAKE_UP_TIME = WAKE_UP_TIME"));
        }
    }
}
