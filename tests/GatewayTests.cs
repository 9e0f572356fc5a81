/*
 * Tests SMSBll against the message gateway. Each send is checked in the last line of the outbox
 * file under stubs-data and in the SYS_SMSSendLog rows that SMSBll writes. The cases cover a plain
 * SMS, a send with no timeout setting, timed sends by SMS and mail, a mail, a WeChat ticket
 * request, and adding a row to the send list.
 */
using System.IO;
using System.Linq;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SMS, mail and WeChat requests to the message gateway (its stand-in checks each mac).
    /// </summary>
    public class GatewayTests
    {
        public GatewayTests()
        {
            TestHelper.Reset();
        }

        private static string LastOutboxLine()
        {
            return File.ReadAllLines("stubs-data/outbox.txt").Last();
        }

        [Fact]
        public void SmsIsSentAndItsLogGetsTheReply()
        {
            // The content is trimmed before sending: the outbox line ends with the phone and the
            // text without its spaces.
            ResultPacket result = new SMSBll().SendSmsByPhone("13800000001", " 您好 ");
            Assert.False(result.IsError, result.Description);
            Assert.EndsWith("sendmessage\t13800000001\t您好", LastOutboxLine());
            System.Data.DataRow log = TestHelper.Query("SELECT * FROM SYS_SMSSendLog").Rows[0];
            // The log row receives the gateway's reply text and a return time, and its TradeType
            // is 1 for this send.
            Assert.StartsWith("resultcode=00&", (string)log["ResponseData"]);
            Assert.NotEqual(System.DBNull.Value, log["ReturnTime"]);
            Assert.Equal(1L, log["TradeType"]);

            // A number that is too short is refused with a wrong-number message.
            Assert.Equal("手机号码不正确", new SMSBll().SendSmsByPhone("1380000", "您好").Description);
        }

        [Fact]
        public void SmsWithoutATimeoutSettingIsSent()
        {
            // With SMS_SendTimeOut removed the send must still work, so SMSBll has to cope with
            // the setting being missing.
            TestHelper.WithSetting("SMS_SendTimeOut", null, () => Assert.False(new SMSBll().SendSmsByPhone("13800000001", "您好").IsError));
        }

        [Fact]
        public void FixedTimeIsSentUnderItsSignedName()
        {
            // A fixed time passed to either API ends up in the Data of each log row as the fixtime
            // field.
            Assert.False(new SMSBll().SendMessageAPI("13800000001", "您好", "", 1, "zalrilor", "0", 3, 1, "20261215080000", 1, "sms_code", "100001", "").IsError);
            Assert.False(new SMSBll().SendMailAPI("me@127.0.0.1", "you@127.0.0.1", "正文", "", 1, "", "", 1, 1, "20261215080000", 2, "", "100001", "", "主题").IsError);
            foreach (System.Data.DataRow log in TestHelper.Query("SELECT * FROM SYS_SMSSendLog").Rows)
                Assert.Contains("&fixtime=20261215080000", (string)log["Data"]);
        }

        [Fact]
        public void MailAndWeChatAreAccepted()
        {
            Assert.False(new SMSBll().SendMailAPI("me@127.0.0.1", "you@127.0.0.1", "正文", "", 1, "", "", 1, 0, "", 2, "", "100001", "", "主题").IsError);
            Assert.EndsWith("sendemail\tyou@127.0.0.1\t正文", LastOutboxLine());

            // The WeChat ticket request leaves its reply in the static SMSBll.Response, whose
            // Description is JSON holding expires_in.
            Assert.False(SMSBll.SendWXAPI("SendWX", "sender", "openid1", "jsapi", "20261215000000", "1", "JSAPI", "key1", "01", "0", "20261214000000", "Wx_JsApi_ticket").IsError);
            Assert.Equal(7200, (int)JsonMapper.ToObject(SMSBll.Response.Description)["expires_in"]);
        }

        [Fact]
        public void SendListRowIsAdded()
        {
            SYS_SMSSendList item = new SYS_SMSSendList { SendPhoneNo = "13800000001", SendContent = "您好", SMSType = LANVAREX_SMSCode.EnumSMSTradeType.验证码 };
            // insertSMSSendList returns a value above zero on success, and the row is stored with
            // the phone given.
            Assert.True(new SMSBll().insertSMSSendList(item) > 0);
            Assert.Equal("13800000001", TestHelper.Query("SELECT * FROM SYS_SMSSendList").Rows[0]["SendPhoneNo"]);
        }
    }
}
