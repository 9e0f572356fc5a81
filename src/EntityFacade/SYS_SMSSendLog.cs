/*
 * Log of one SMS exchange: trade type, sent data, local IP, serial number, send time, response,
 * result and return time.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 短信发送日志
    /// </summary>
    public class SYS_SMSSendLog
    {
        public int ID { get; set; }
        public int TradeType { get; set; }
        public string Data { get; set; }
        public string LocalIP { get; set; }
        public string RequestSerialNo { get; set; }
        public DateTime DateTime { get; set; }
        public string ResponseData { get; set; }
        public string ResultCode { get; set; }
        public string ResultMessage { get; set; }
        /// <summary>
        /// Nullable so a row can exist with no return time.
        /// </summary>
        public DateTime? ReturnTime { get; set; }
    }
}
