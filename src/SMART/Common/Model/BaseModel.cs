using System.Data.SqlClient;
using SMART.Common.DTO;
using SMART.Common.WCF_Exception;
using log4net;

namespace SMART.Common.Model
{
    /// <summary>
    /// Base of the models: opens connections to dbName with system.ini's db.connection.string and runs
    /// SQL on them. SQL errors surface as DatabaseException.
    /// </summary>
    public class BaseModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BaseModel));

        /// <summary>
        /// The main database, system.ini key database.main.
        /// </summary>
        public static readonly string SMART_WEB_DB = WellatoPropertyReader.GetInstance().GetValue("database.main");

        /// <summary>
        /// The database that this model's connections open.
        /// </summary>
        protected string dbName = SMART_WEB_DB;

        /// <summary>
        /// Returns an open connection to dbName; the caller disposes it.
        /// </summary>
        public SqlConnection OpenConnection()
        {
            log.Debug("BaseModel OpenConnection() Start");
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(WellatoPropertyReader.GetInstance().GetValue("db.connection.string"));
            builder.InitialCatalog = dbName;
            SqlConnection connection = new SqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch (SqlException exception)
            {
                connection.Dispose();
                throw new DatabaseException(exception.Message, exception);
            }
            log.Debug("BaseModel OpenConnection() End");
            return connection;
        }

        /// <summary>
        /// Runs a query on the connection; the caller disposes the reader.
        /// </summary>
        public SqlDataReader ExecuteQuery(string sql, SqlConnection connection)
        {
            log.Debug("BaseModel ExecuteQuery() Start");
            try
            {
                return new SqlCommand(sql, connection).ExecuteReader();
            }
            catch (SqlException exception)
            {
                log.Error(sql, exception);
                throw new DatabaseException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Runs an INSERT, UPDATE or DELETE on a connection of its own.
        /// </summary>
        /// <returns>the number of rows affected.</returns>
        public int ExecuteUpdate(string sql)
        {
            log.Debug("BaseModel ExecuteUpdate() Start");
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlCommand command = new SqlCommand(sql, sqlConnection))
                {
                    try
                    {
                        return command.ExecuteNonQuery();
                    }
                    catch (SqlException exception)
                    {
                        log.Error(sql, exception);
                        throw new DatabaseException(exception.Message, exception);
                    }
                }
            }
        }

        /// <summary>
        /// Runs a query and maps its first row.
        /// </summary>
        /// <returns>the mapped first row, or default(T) when there is none.</returns>
        public T ExecuteQueryObject<T>(string sql, RowMapper<T> rowMapper)
        {
            log.Debug("BaseModel ExecuteQueryObject() Start");
            using (SqlConnection sqlConnection = OpenConnection())
            {
                using (SqlDataReader reader = ExecuteQuery(sql, sqlConnection))
                {
                    return reader.Read() ? rowMapper.Map(reader) : default(T);
                }
            }
        }
    }
}
