/*
 * Queued SMS: target number, content, send limit and failure count, an optional fixed send time,
 * the task it belongs to, signature, trade code, merchant and order.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 短信发送列表
    /// </summary>
    public class SYS_SMSSendList
    {
        public int ID { get; set; }
        public string SendPhoneNo { get; set; }
        public string SendContent { get; set; }
        public int MaxSendCount { get; set; }
        /// <summary>
        /// Reuses LANVAREX_SMSCode.EnumSMSTradeType, so SMS types share the values 1 to 3 with the
        /// verification codes.
        /// </summary>
        public LANVAREX_SMSCode.EnumSMSTradeType SMSType { get; set; }
        public int IsFixTime { get; set; }
        public DateTime FixTime { get; set; }
        public int TaskType { get; set; }
        public int TaskID { get; set; }
        public int FailCount { get; set; }
        public string SmsSign { get; set; }
        public string TradeCode { get; set; }
        public string MerchantID { get; set; }
        public string OrderNo { get; set; }
    }
}
