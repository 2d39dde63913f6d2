/*
 * Holds one service's heartbeat row as plain fields with settable properties.
 * FedrampService.ServiceStatus reports the service as running while the last update is at most
 * twice the interval old.
 */
using System;
using SMART.Common.DTO;

namespace FedrampService.DTO
{
    /// <summary>
    /// One row of SERVICE_STATUS_TABLE: a service's heartbeat.
    /// </summary>
    public class ServiceStatusTableDTO : BaseDTO
    {
        private string _serviceName = "";

        private int _downCount = 0;

        /// <summary>
        /// new DateTime() is DateTime.MinValue. ServiceStatus reads that value as "never run".
        /// </summary>
        private DateTime _lastUpdateDatetimeStamp = new DateTime();

        /// <summary>
        /// With 60 here, a heartbeat 120 seconds old still counts as running, and one 121 seconds
        /// old does not.
        /// </summary>
        private int _serviceIntervelSec = 0;

        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        public int DownCount
        {
            get { return _downCount; }
            set { _downCount = value; }
        }

        public DateTime LastUpdateDatetimeStamp
        {
            get { return _lastUpdateDatetimeStamp; }
            set { _lastUpdateDatetimeStamp = value; }
        }

        public int ServiceIntervelSec
        {
            get { return _serviceIntervelSec; }
            set { _serviceIntervelSec = value; }
        }
    }
}
