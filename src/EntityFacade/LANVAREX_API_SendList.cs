/*
 * Queued outgoing API call with target, input and token, a Status from EnumSendStatus, a SendCount
 * and the last ResultMessage.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// API 发送列表
    /// </summary>
    public class LANVAREX_API_SendList
    {
        public int ID { get; set; }
        public EnumSendStatus Status { get; set; }
        public int SendCount { get; set; }
        public string Api_Target { get; set; }
        public string Api_Input { get; set; }
        public string Api_Token { get; set; }
        public string ResultMessage { get; set; }
        public DateTime CreateTime { get; set; }
        public string SendKey { get; set; }
        public string PhoneNo { get; set; }

        /// <summary>
        /// 发送状态
        /// </summary>
        public enum EnumSendStatus
        {
            /// <summary>
            /// Through DataAccess these are stored as the integers 0, 1 and 2.
            /// </summary>
            待发送 = 0,
            待发送失败 = 1,
            发送成功 = 2
        }
    }
}
