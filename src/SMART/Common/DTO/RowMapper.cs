using System.Data.SqlClient;

namespace SMART.Common.DTO
{
    /// <summary>
    /// Turns the current row of a reader into an object of type T.
    /// </summary>
    public interface RowMapper<T>
    {
        T Map(SqlDataReader reader);
    }
}
