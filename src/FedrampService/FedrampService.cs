using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using FedrampService.DTO;
using Model;
using SMART.Common.Util;
using log4net;

[assembly: log4net.Config.XmlConfigurator]

namespace FedrampService
{
    /// <summary>
    /// Keeps the user accounts in line with the account rules: once started, each pass disables the
    /// expired temporary, emergency and permanent users, tells the admins and the users by mail, and
    /// writes the service's heartbeat; then it sleeps SLEEP_TIME seconds.
    /// </summary>
    public class FedrampService : IFedrampService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FedrampService));

        /// <summary>
        /// The service's row in SERVICE_STATUS_TABLE.
        /// </summary>
        public const string ServiceName = "FedrampService";

        /// <summary>
        /// Set by the first Start; the run goes on while the process lives.
        /// </summary>
        private static bool _flag = false;

        private static readonly object _flagLock = new object();

        /// <summary>
        /// Starts the run on a background thread, unless it is already going.
        /// </summary>
        public void Start()
        {
            log.Debug("FedrampService Start() Start");
            lock (_flagLock)
            {
                if (_flag)
                {
                    return;
                }
                _flag = true;
            }
            new Thread(Run) { IsBackground = true }.Start();
            log.Debug("FedrampService Start() End");
        }

        /// <summary>
        /// Says whether the service's heartbeat is fresh, with its last update time.
        /// </summary>
        public string ServiceStatus()
        {
            log.Debug("FedrampService ServiceStatus() Start");
            UserModel userModel = new UserModel();
            ServiceStatusTableDTO status = userModel.GetServiceLastUpdateTime(ServiceName);
            if (status == null || status.LastUpdateDatetimeStamp == new DateTime())
            {
                return ServiceName + " is not running: it has never run.";
            }
            string state = userModel.GetTimeDiff(status.LastUpdateDatetimeStamp).TotalSeconds <= 2 * status.ServiceIntervelSec ? " is running." : " is not running.";
            return ServiceName + state + " Last update: " + status.LastUpdateDatetimeStamp;
        }

        /// <summary>
        /// True once Start has started the run.
        /// </summary>
        public bool CheckFlag()
        {
            return _flag;
        }

        /// <summary>
        /// Runs a pass every SLEEP_TIME seconds; an exception in a pass is logged and the run goes on.
        /// </summary>
        private void Run()
        {
            while (true)
            {
                int sleepTime = 60;
                try
                {
                    sleepTime = RunPass();
                }
                catch (Exception exception)
                {
                    log.Error("Exception in FedrampService pass", exception);
                    try
                    {
                        new UserModel().InsertMsLog("Exception", exception.Message);
                    }
                    catch (Exception logException)
                    {
                        log.Error(logException);
                    }
                }
                Thread.Sleep(sleepTime * 1000);
            }
        }

        /// <summary>
        /// One pass: disables the expired users, mails about them when IS_MAIL_SEND is 'Y', and writes
        /// the heartbeat.
        /// </summary>
        /// <returns>the seconds to sleep until the next pass.</returns>
        internal int RunPass()
        {
            log.Debug("FedrampService RunPass() Start");
            UserModel userModel = new UserModel();
            Hashtable disabledDetail = new Hashtable();
            DisableExpired(userModel, disabledDetail, "TempUser", userModel.GetTempLoginId(), userModel.GetUserDisableTime(), false);

            int permanentLimit = userModel.GetPermanentUserDisableTime();
            List<string> sessionLoginIds = userModel.GetallLoginIDofUserSession();
            StringBuilder loggedIn = new StringBuilder();
            StringBuilder neverLoggedIn = new StringBuilder();
            foreach (string loginId in userModel.GetRegLoginId())
            {
                (sessionLoginIds.Contains(loginId) ? loggedIn : neverLoggedIn).Append(SQLUtility.getString(loginId) + ",");
            }
            DisableExpired(userModel, disabledDetail, "RegUserWithCreateTime", userModel.GetLoginAsLastLogin(loggedIn), permanentLimit, true);
            DisableExpired(userModel, disabledDetail, "RegUserWithLastUpdateTime", userModel.GetUserDetailLoginId(neverLoggedIn), permanentLimit, false);

            if (disabledDetail.Count > 0 && userModel.GetIsMailSendValue())
            {
                userModel.SendInfoMailService(disabledDetail, userModel.GetReceiverList());
                userModel.SendEmailToUsers(disabledDetail);
            }
            int sleepTime = userModel.GetSleepTime();
            userModel.UpdateServiceStatus(ServiceName, sleepTime, 0);
            log.Debug("FedrampService RunPass() End");
            return sleepTime;
        }

        /// <summary>
        /// Disables the users whose time (last login, else last update) is more than limitMinutes ago,
        /// and files them under key when there are any.
        /// </summary>
        private void DisableExpired(UserModel userModel, Hashtable disabledDetail, string key, List<UserDTO> users, int limitMinutes, bool lastLogin)
        {
            List<UserDTO> disabled = new List<UserDTO>();
            foreach (UserDTO user in users)
            {
                DateTime time = lastLogin ? user.CreateDatetimeStamp : user.LastUpdateDatetimeStamp;
                if (userModel.GetTimeDiff(time).TotalMinutes > limitMinutes)
                {
                    if (lastLogin)
                    {
                        user.EmailId = userModel.GetEmailId(user.LoginId);
                    }
                    userModel.DisableUser(user.LoginId);
                    user.LastUpdateDateTimeString = time.ToString();
                    disabled.Add(user);
                }
            }
            if (disabled.Count > 0)
            {
                disabledDetail.Add(key, disabled);
            }
        }
    }
}
