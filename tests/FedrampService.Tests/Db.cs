/*
 * Runs raw SQL against the database UserModel connects to, so tests can seed users, logins and
 * settings and read back status without the code under test. Each call opens its own connection,
 * binds values as @p0, @p1, ... and returns ExecuteScalar's result, which statements without rows
 * leave unused.
 */
using System;
using System.Data.SqlClient;
using Model;

namespace FedrampService.Tests
{
    /// <summary>
    /// Test data in the stand-in's database, written with parameters @p0, @p1, ...
    /// </summary>
    internal static class Db
    {
        public static object Scalar(string sql, params object[] values)
        {
            using (SqlConnection connection = new UserModel().OpenConnection())
            {
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    // Position decides the name: the value at index 2 is bound as @p2, so SQL that
                    // names a placeholder twice passes its value once.
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Adds an Active user of the given account type and role (1 SUPERADMIN, 2 ADMIN, 3 USER); its mail
        /// address is loginId@users.example.
        /// </summary>
        public static string AddUser(string accountType, int roleId, DateTime lastUpdate)
        {
            // The login is the account type followed by eight hex digits of a new GUID, so each
            // call adds a fresh user instead of colliding with earlier rows.
            string loginId = accountType + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The second INSERT finds the new row's ID through @p0, so it must follow the first in
            // the batch.
            Scalar("INSERT INTO USER_MASTER(LOGIN_ID, EMAIL_ID, ACCOUNT_TYPE, STATUS, LAST_UPDATE_DATETIME_STAMP) VALUES(@p0, @p1, @p2, 'Active', @p3);" +
                   "INSERT INTO ROLE_USER_DETAIL(USER_ID, ROLE_ID) SELECT ID, @p4 FROM USER_MASTER WHERE LOGIN_ID = @p0",
                   loginId, loginId + "@users.example", accountType, lastUpdate, roleId);
            return loginId;
        }

        public static void AddLogin(string loginId, DateTime loginTime)
        {
            Scalar("INSERT INTO USER_SESSION_LOGIN(LOGIN_ID, LOGIN_DATETIME_STAMP) VALUES(@p0, @p1)", loginId, loginTime);
        }

        public static string Status(string loginId)
        {
            return (string)Scalar("SELECT STATUS FROM USER_MASTER WHERE LOGIN_ID = @p0", loginId);
        }
    }
}
