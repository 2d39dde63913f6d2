/*
 * Fills a ServiceStatusTableDTO from the reader's current row, looking each column up by name.
 * BaseModel.ExecuteQueryObject calls it for the first row only.
 */
using System.Data.SqlClient;
using SMART.Common.DTO;
using SMART.Common.Util;

namespace FedrampService.DTO
{
    /// <summary>
    /// Row mapper for ServiceStatusTableDTO.
    /// </summary>
    public class ServiceStatusTableRowMapper : RowMapper<ServiceStatusTableDTO>
    {
        public ServiceStatusTableDTO Map(SqlDataReader reader)
        {
            ServiceStatusTableDTO dto = new ServiceStatusTableDTO();
            dto.ServiceName = ValidationUtility.ToString(reader["SERVICE_NAME"]);
            // A NULL column gives DBNull, whose ToString is "", so ToInteger returns 0 instead of
            // throwing.
            dto.DownCount = ValidationUtility.ToInteger(reader["DOWN_COUNT"].ToString());
            // A NULL or unparsable time becomes new DateTime(), which ServiceStatus reports as
            // never run.
            dto.LastUpdateDatetimeStamp = ValidationUtility.ToDateTime(reader["LAST_UPDATE_DATETIME_STAMP"].ToString());
            dto.ServiceIntervelSec = ValidationUtility.ToInteger(reader["SERVICE_INTERVEL_SEC"].ToString());
            return dto;
        }
    }
}
