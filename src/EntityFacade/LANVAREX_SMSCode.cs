/*
 * SMS verification code row: the code sent to a MobileNo, its trade type, expiry, error count, use
 * status and creation time.
 */
using System;
using System.ComponentModel;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 短信验证码
    /// </summary>
    public class LANVAREX_SMSCode
    {
        public int ID { get; set; }
        public string MobileNo { get; set; }
        public string VerifyCode { get; set; }
        public byte TradeType { get; set; }
        public DateTime ExpireTime { get; set; }
        public int ErrorNum { get; set; }
        public int Status { get; set; }
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 验证码类型
        /// </summary>
        public enum EnumSMSTradeType
        {
            /// <summary>
            /// These descriptions are what EnumHelper.GetEnumCNNameFromEnum returns, so 2 gives 登录.
            /// </summary>
            [Description("注册")]
            FrontendReg = 1,
            [Description("登录")]
            FrontendLogin = 2,
            [Description("验证码")]
            验证码 = 3
        }

        /// <summary>
        /// 使用状态
        /// </summary>
        public enum EnumStatus
        {
            /// <summary>
            /// Only this value is named; Status is an int, so other values have no member and
            /// EnumHelper shows them as digits.
            /// </summary>
            已使用 = 1
        }
    }
}
