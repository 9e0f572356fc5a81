/*
 * Login log row for a phone number: insert time, log type, client type, outcome, merchant IDs,
 * session, IP, request serial number and result message.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 手机登录日志
    /// </summary>
    public class LANVAREX_Phone_Log
    {
        public int ID { get; set; }
        public DateTime InsertTime { get; set; }
        public EnumLogType LogType { get; set; }
        public EnumClientType ClientType { get; set; }
        /// <summary>
        /// Through DataAccess stored as 0 for FAIL and 1 for SUCCESS.
        /// </summary>
        public EnumLogStatus Status { get; set; }
        public string PhoneNo { get; set; }
        public string MerchantID { get; set; }
        public string Memo { get; set; }
        public string SessionID { get; set; }
        public string IP { get; set; }
        public string RequestSerialNo { get; set; }
        public string ResultMessage { get; set; }
        public string TradeMerchantID { get; set; }
    }
}
