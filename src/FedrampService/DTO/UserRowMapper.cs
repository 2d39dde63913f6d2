/*
 * Maps a SqlDataReader row to a UserDTO; Map reads nothing and returns null.
 */
using System.Data.SqlClient;
using SMART.Common.DTO;


namespace FedrampService.DTO
{
    public class UserRowMapper : RowMapper<UserDTO>
    {
        public UserDTO Map(SqlDataReader reader)
        {
            return null;
        }
    }
}
