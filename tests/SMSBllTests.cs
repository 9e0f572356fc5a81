/*
 * Exercises SMSBll's SMS verification codes against a fresh database and session, which the
 * constructor rebuilds before each test. Codes are stored directly through LANVAREX_SMSCodeDAL.
 * CheckValidCode is then called with right, wrong, repeated, expired or missing codes, and the
 * tests compare the ResultCode it returns. One test drives MakeSMSCodeAndSend through the picture
 * code kept in the session.
 */
using System;
using System.Web;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using Xunit;
using EnumSMSTradeType = com.alrato.zalrilor.EntityFacade.LANVAREX_SMSCode.EnumSMSTradeType;

namespace Tests
{
    public class SMSBllTests
    {
        /// <summary>
        /// Each test counts errors and consumes codes, so it needs to start with no stored rows and
        /// an empty session.
        /// </summary>
        public SMSBllTests()
        {
            TestHelper.Reset();
        }

        private static LANVAREX_SMSCode AddCode(string code, DateTime expireTime)
        {
            // Every check in these tests uses this number and FrontendLogin, so a code added here
            // is only found under that pair.
            LANVAREX_SMSCode sms = new LANVAREX_SMSCode { MobileNo = "13800000001", VerifyCode = code, TradeType = (byte)EnumSMSTradeType.FrontendLogin, ExpireTime = expireTime };
            new LANVAREX_SMSCodeDAL().Insert(sms);
            return sms;
        }

        [Fact]
        public void RightCodePassesOnceThenIsUsed()
        {
            AddCode("123456", DateTime.Now.AddMinutes(20));
            Assert.False(SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendLogin).IsError);
            // The same right code fails with 8802 on its second check, so a successful check uses
            // the code up.
            Assert.Equal("8802", SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendLogin).ResultCode);
        }

        [Fact]
        public void WrongCodeCountsAnError()
        {
            LANVAREX_SMSCode sms = AddCode("123456", DateTime.Now.AddMinutes(20));
            Assert.Equal("8801", SMSBll.CheckValidCode("13800000001", "654321", EnumSMSTradeType.FrontendLogin).ResultCode);
            // Reads back the stored row, created within the last hour, to confirm the wrong guess
            // raised ErrorNum from 0 to 1.
            Assert.Equal(1, new LANVAREX_SMSCodeDAL().GetObjectByTradeTypeAndMemID(EnumSMSTradeType.FrontendLogin, "13800000001", DateTime.Now.AddHours(-1)).ErrorNum);
            // A single wrong guess does not void the code, so the right one still passes.
            Assert.False(SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendLogin).IsError);
        }

        [Fact]
        public void CodeIsVoidAfterTooManyErrors()
        {
            AddCode("123456", DateTime.Now.AddMinutes(20));
            // Three wrong guesses each return 8801; the right code checked after them returns 8805
            // instead of passing.
            for (int i = 0; i < 3; i++)
                Assert.Equal("8801", SMSBll.CheckValidCode("13800000001", "654321", EnumSMSTradeType.FrontendLogin).ResultCode);
            Assert.Equal("8805", SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendLogin).ResultCode);
        }

        [Fact]
        public void WebRequestsNeedThePictureCode()
        {
            Assert.Equal("8903", SMSBll.MakeSMSCodeAndSend("13800000001", 1, "").ResultCode);
            Assert.Equal("8903", SMSBll.MakeSMSCodeAndSend("13800000001", 1, "abcd").ResultCode);
            // The stored "ABCD" accepts "abcd", so the picture code is compared without regard to
            // case; it is removed once a send succeeds.
            HttpContext.Current.Session["dt_session_code"] = "ABCD";
            Assert.False(SMSBll.MakeSMSCodeAndSend("13800000001", 1, "abcd").IsError);
            Assert.Null(HttpContext.Current.Session["dt_session_code"]);
        }

        [Fact]
        public void ExpiredOrMissingCodeIsInvalid()
        {
            // With no stored code, an expired code, or the right code under another trade type,
            // the result is 8802 each time.
            Assert.Equal("8802", SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendLogin).ResultCode);
            AddCode("123456", DateTime.Now.AddMinutes(-1));
            Assert.Equal("8802", SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendLogin).ResultCode);
            Assert.Equal("8802", SMSBll.CheckValidCode("13800000001", "123456", EnumSMSTradeType.FrontendReg).ResultCode);
        }
    }
}
