/*
 * Drives FedrampService end to end: a pass reads users and settings, disables stale accounts,
 * writes a heartbeat and, when IS_MAIL_SEND is Y, mails the admins and each disabled user. Tests
 * seed rows dated a year back or now, run Start or RunPass, then check status columns, log and
 * sent-mail rows, or the Maildir files new since the pass.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace FedrampService.Tests
{
    /// <summary>
    /// The service as the host creates it, against the SQL Server stand-in and the SMTP server.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// A year before today, a date every pass is expected to treat as expired.
        /// </summary>
        private static readonly DateTime old = DateTime.Today.AddYears(-1);

        [Fact]
        public void StartRunsOnePassInTheBackgroundAndOnlyOnce()
        {
            // A long SLEEP_TIME keeps the started loop from running another pass within this test,
            // so the user added after the second Start stays Active only if that Start launched
            // nothing.
            Db.Scalar("UPDATE TIME_SPENT SET SLEEP_TIME = 3600, IS_MAIL_SEND = 'N'");
            string temporary = Db.AddUser("Temporary", 3, old);
            string loggedInLongAgo = Db.AddUser("Permanent", 3, DateTime.Now);
            // Updated now but last logged in a year ago, so the login time, not the update time,
            // must decide.
            Db.AddLogin(loggedInLongAgo, old);
            string neverLoggedIn = Db.AddUser("Permanent", 3, old);
            string freshTemporary = Db.AddUser("Temporary", 3, DateTime.Now);
            string loggedInLately = Db.AddUser("Permanent", 3, old);
            Db.AddLogin(loggedInLately, DateTime.Now);
            string admin = Db.AddUser("Temporary", 2, old);

            // The flag is read on fresh instances, so what Start sets must outlive its instance;
            // the first assertion holds only if no earlier test in the process called Start.
            Assert.False(new FedrampService().CheckFlag());
            new FedrampService().Start();
            Assert.True(new FedrampService().CheckFlag());
            // Polls every 100 ms, up to 300 times or 30 seconds, until the background pass
            // disables neverLoggedIn.
            for (int i = 0; i < 300 && Db.Status(neverLoggedIn) == "Active"; i++)
            {
                Thread.Sleep(100);
            }

            Assert.Equal("Disable", Db.Status(temporary));
            Assert.Equal("Disable", Db.Status(loggedInLongAgo));
            Assert.Equal("Disable", Db.Status(neverLoggedIn));
            Assert.Equal("Active", Db.Status(freshTemporary));
            Assert.Equal("Active", Db.Status(loggedInLately));
            Assert.Equal("Active", Db.Status(admin));
            string again = Db.AddUser("Temporary", 3, old);
            new FedrampService().Start();
            Thread.Sleep(2000);
            Assert.Equal("Active", Db.Status(again));
        }

        [Fact]
        public void ServiceStatusSaysWhetherTheHeartbeatIsFresh()
        {
            // RunPass writes a fresh heartbeat; moving it a year back must make ServiceStatus say
            // not running, with that time in DateTime's default string form.
            new FedrampService().RunPass();
            Assert.StartsWith("FedrampService is running. Last update: ", new FedrampService().ServiceStatus());
            Db.Scalar("UPDATE SERVICE_STATUS_TABLE SET LAST_UPDATE_DATETIME_STAMP = @p0", old);
            Assert.Equal("FedrampService is not running. Last update: " + old, new FedrampService().ServiceStatus());
        }

        [Fact]
        public void MailsGoToTheAdminsAndEachDisabledUserOnlyWhenIsMailSendIsY()
        {
            string admin = Db.AddUser("Permanent", 2, DateTime.Now);
            Db.Scalar("UPDATE TIME_SPENT SET IS_MAIL_SEND = 'N'");
            Db.AddUser("Temporary", 3, old);
            string[] before = MailFiles();
            new FedrampService().RunPass();
            // With IS_MAIL_SEND N the pass still disables the user, but the mail folder must not
            // change.
            Assert.Equal(before, MailFiles());

            Db.Scalar("UPDATE TIME_SPENT SET IS_MAIL_SEND = 'Y'");
            string temporary = Db.AddUser("Temporary", 3, old);
            string permanent = Db.AddUser("Permanent", 3, old);
            new FedrampService().RunPass();

            // Quoted-printable soft line breaks are joined and =3D turned back into = so text
            // wrapped across lines can be matched.
            string[] mails = MailFiles().Except(before).Select(file => Regex.Replace(File.ReadAllText(file), "=\r?\n", "").Replace("=3D", "=")).ToArray();
            // The admin notice is the one mail naming this temporary user; its To header must hold
            // the role-2 user's address and it lists both users with their dates.
            string adminMail = Assert.Single(mails, mail => mail.Contains("disabled in HECMTEST") && mail.Contains(temporary));
            Assert.Matches("(?m)^To: .*" + admin + "@users.example", adminMail);
            Assert.Contains(temporary + " is a temporary user and was added in our OPTIAM system at " + old, adminMail);
            Assert.Contains(permanent + " is a permanent user and was added OPTIAM at " + old, adminMail);
            foreach (string user in new[] { temporary, permanent })
            {
                string userMail = Assert.Single(mails, mail => Regex.IsMatch(mail, "(?m)^To: " + user + "@users.example"));
                Assert.Contains("Subject: OPTIAM To Notify: You are disabled in localhost", userMail);
                Assert.Contains(" " + old + " ", userMail);
                // Each disabled user gets exactly one mail of their own and one SENT_EMAIL row for
                // that address.
                Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM SENT_EMAIL WHERE EMAIL_ID = @p0", user + "@users.example"));
            }
        }

        [Fact]
        public void AMailThatCannotBeSentLeavesALogRow()
        {
            Db.Scalar("UPDATE TIME_SPENT SET IS_MAIL_SEND = 'Y'");
            string user = Db.AddUser("Temporary", 3, old);
            // Sending to this address fails, yet the user must still be disabled and exactly one
            // log row with that description added.
            Db.Scalar("UPDATE USER_MASTER SET EMAIL_ID = 'no address' WHERE LOGIN_ID = @p0", user);
            string sql = "SELECT COUNT(*) FROM GL_FEDRAMP_SERVICE_LOG WHERE PROCESS_DESCRIPTION = 'Mail does not sent to user.'";
            int before = (int)Db.Scalar(sql);
            new FedrampService().RunPass();
            Assert.Equal("Disable", Db.Status(user));
            Assert.Equal(before + 1, Db.Scalar(sql));
        }

        [Fact]
        public void TheFourClientContractsReachTheService()
        {
            // ServiceHost.Open leaves a completed TransactionScope on its thread under Mono, which would
            // break every later SqlConnection.Open there: host on a thread of its own.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                string address = "http://127.0.0.1:8081/FedrampService.svc";
                ServiceHost host = new ServiceHost(typeof(FedrampService), new Uri(address));
                host.AddServiceEndpoint(typeof(IFedrampService), new BasicHttpBinding(), "");
                host.Open();
                // Assertion failures on this thread would not reach xUnit, so they are caught and
                // checked after Join; the host closes either way.
                try
                {
                    bool flag = new FedrampService().CheckFlag();
                    Assert.StartsWith("FedrampService is", new ChannelFactory<SelfCall.IFedrampService>(new BasicHttpBinding(), address).CreateChannel().ServiceStatus());
                    Assert.StartsWith("FedrampService is", new ChannelFactory<FedrampSelfCall.IFedrampService>(new BasicHttpBinding(), address).CreateChannel().ServiceStatus());
                    Assert.Equal(flag, new ChannelFactory<ServiceReference1.IFedrampService>(new BasicHttpBinding(), address).CreateChannel().CheckFlag());
                    Assert.Equal(flag, new ChannelFactory<ServiceReference2.IFedrampService>(new BasicHttpBinding(), address).CreateChannel().CheckFlag());
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
                host.Close();
            });
            thread.Start();
            thread.Join();
            Assert.Null(failure);
        }

        /// <summary>
        /// The files of the mails that the SMTP server has kept.
        /// </summary>
        private static string[] MailFiles()
        {
            // MAILDIR names the SMTP server's Maildir, whose new folder holds one file per
            // delivered message.
            return Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("MAILDIR"), "new"));
        }
    }
}
