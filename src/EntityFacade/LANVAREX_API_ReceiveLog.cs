/*
 * Row describing one received API call: the raw and decoded request body, the local and remote
 * IPs, the receive time, and the raw and decoded reply with its result code and message.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// API 接收日志
    /// </summary>
    public class LANVAREX_API_ReceiveLog
    {
        public int ID { get; set; }
        public string RequestSerialNo { get; set; }
        public byte TradeType { get; set; }
        public string TradeCommand { get; set; }
        public string TradeDesp { get; set; }
        public string ReceiveData { get; set; }
        public string DecodeReceiveBodyData { get; set; }
        public string LocalIP { get; set; }
        public string RemoteIP { get; set; }
        public DateTime DateTime { get; set; }
        public string ResponseData { get; set; }
        public string DecodeResponseBodyData { get; set; }
        /// <summary>
        /// Nullable so a row can carry no response time; through DataAccess a null is written as
        /// DBNull and List leaves it null when read back.
        /// </summary>
        public DateTime? ResponseTime { get; set; }
        public string ResultCode { get; set; }
        public string ResultMessage { get; set; }

        /// <summary>
        /// 客户端信息
        /// </summary>
        public class API_Client
        {
        }
    }
}
