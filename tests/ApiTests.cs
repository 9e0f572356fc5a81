/*
 * Runs the app's API jobs 2001 to 2007 the way the web host does. Call signs a request with
 * TestHelper.SignedRequest, WebNotifyFactory.GetInstance picks the handler by target code, and
 * Execute returns JSON text that is parsed for the checks. Each test first seeds the database
 * through business classes, data access classes or raw SQL. It then checks the reply and, where
 * the job writes, the stored rows or the session. The last test shows that a request with a wrong
 * api_secret gets an error reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;
using Xunit;
using EnumSMSTradeType = com.alrato.zalrilor.EntityFacade.LANVAREX_SMSCode.EnumSMSTradeType;

namespace Tests
{
    /// <summary>
    /// The app's jobs, 2001-2007, as the web host runs them: a signed request through WebNotifyFactory.
    /// </summary>
    public class ApiTests
    {
        public ApiTests()
        {
            TestHelper.Reset();
        }

        /// <summary>
        /// Every job test uses this except WrongSecretIsRefused, which has to change the request
        /// between signing and executing.
        /// </summary>
        private static JsonData Call(string target, string input)
        {
            string reply = WebNotifyFactory.GetInstance(target, TestHelper.SignedRequest(target, input)).Execute();
            return JsonMapper.ToObject(reply);
        }

        /// <summary>
        /// Stores a verification code directly, valid for twenty minutes from now, so that register
        /// and login can be tested without the SMS job. The type decides which job accepts the
        /// code.
        /// </summary>
        private static void AddCode(string phone, EnumSMSTradeType type, string code)
        {
            new LANVAREX_SMSCodeDAL().Insert(new LANVAREX_SMSCode { MobileNo = phone, VerifyCode = code, TradeType = (byte)type, ExpireTime = DateTime.Now.AddMinutes(20) });
        }

        [Fact]
        public void StartPage2001()
        {
            // Config and start rows must exist before job 2001, whose reply carries the config
            // keys and the start page data.
            new ConfigBLL().Insert(new Net_APP_Config { WechatAppId = "wx-app", WechatAppSecret = "s", UmKeyAndroid = "a", UmKeyIos = "i", QQAppKey = "k", QQAppId = "q" });
            new StartBLL().Insert(new Net_APP_Start { FirstUrl = "http://127.0.0.1/first", BootView = "a.png|b.png", ButtonText = "跳过" });
            JsonData reply = Call("2001", "{\"isFirstLaunch\":\"1\"}");
            Assert.Equal(1, (int)reply["resultCode"]);
            // Keys in the reply are AES-encrypted, so the expected value is built with the same
            // DESHelper call and key instead of being written out.
            Assert.Equal(DESHelper.AESEncrypt("wx-app", "zalrilorAESkey16"), (string)reply["keys"]["wechatAppId"]);
            // BootView is split on the bar, so index 1 is the second image name.
            Assert.Equal("b.png", (string)reply["bootView"][1]);
            Assert.Equal("跳过", (string)reply["pageJump"]["buttonText"]);
        }

        [Fact]
        public void VersionCheck2002()
        {
            // AppVersion 103 comes back as the dotted text 1.0.3. A client at 1.0.2 with channel
            // c1 gets the apk URL with _c1 inserted before the extension.
            new VersionBLL().Insert(new Net_APP_Version { AppCode = "zal", AppVersion = 103, Platform = 2, AndriodUrl = "http://127.0.0.1/app.apk", UpgradeSelect = Net_APP_Version.EnumUpgradeSelect.Force, UpgradeContent = "修复\"登录\"问题" });
            JsonData reply = Call("2002", "{\"versionApp\":\"1.0.2\",\"appCode\":\"zal\",\"iosAndriod\":\"android\",\"channelNumber\":\"c1\"}");
            Assert.Equal(1, (int)reply["resultCode"]);
            Assert.Equal("http://127.0.0.1/app_c1.apk", (string)reply["appUrl"]);
            Assert.Equal("2", (string)reply["upgradeSelect"]);
            Assert.Equal("1.0.3", (string)reply["appVersion"]);
            // The quotes inside UpgradeContent have to come through the JSON reply unchanged.
            Assert.Equal("修复\"登录\"问题", (string)reply["upgradeContent"]);
            // A client already at 1.0.3 gets an empty appUrl, so it is offered no download.
            Assert.Equal("", (string)Call("2002", "{\"versionApp\":\"1.0.3\",\"appCode\":\"zal\",\"iosAndriod\":\"android\"}")["appUrl"]);
        }

        [Fact]
        public void StepUpload2003()
        {
            // Each item in data becomes one step log row, keyed by phone and date, with
            // equipmentCode stored as PhoneCode.
            JsonData reply = Call("2003", "{\"phone\":\"13800000001\",\"equipmentCode\":\"eq1\",\"data\":[{\"step\":\"1000\",\"date\":\"2026-12-01\"}]}");
            Assert.Equal(1, (int)reply["resultCode"]);
            DD_Members_StepLog log = new DD_Members_StepLogDAL().GetModel("13800000001", "2026-12-01");
            Assert.Equal(1000, log.StepCount);
            Assert.Equal("eq1", log.PhoneCode);
        }

        [Fact]
        public void SmsCode2004()
        {
            JsonData reply = Call("2004", "{\"phoneNo\":\"13800000001\",\"smsType\":\"1\"}");
            Assert.Equal(1, (int)reply["resultCode"]);
            // The code that job 2004 stored for smsType 1 is found as a FrontendReg code, and it
            // must be six characters long.
            LANVAREX_SMSCode code = new LANVAREX_SMSCodeDAL().GetObjectByTradeTypeAndMemID(EnumSMSTradeType.FrontendReg, "13800000001", DateTime.Now.AddMinutes(-1));
            Assert.Equal(6, code.VerifyCode.Length);
            // The last outbox line holds the phone and the registration text with that same code,
            // so the code sent matches the code stored.
            Assert.Contains("\t13800000001\t本次注册的验证码是:" + code.VerifyCode + "，", File.ReadAllLines("stubs-data/outbox.txt").Last());
            // An immediate second request for the same phone and type is refused with a resultCode
            // other than success.
            Assert.Equal(8804, (int)Call("2004", "{\"phoneNo\":\"13800000001\",\"smsType\":\"1\"}")["resultCode"]);
        }

        [Fact]
        public void Register2005()
        {
            AddCode("13800000001", EnumSMSTradeType.FrontendReg, "111111");
            JsonData reply = Call("2005", "{\"phoneNo\":\"13800000001\",\"validCode\":\"111111\",\"passWord\":\"pw\"}");
            // This job returns resultCode as a string, while most other jobs return a number.
            Assert.Equal("1", (string)reply["resultCode"]);
            Assert.Equal("13800000001", (string)reply["user"]["phone"]);
            // The token in the reply must equal the one put in the session.
            Assert.Equal((string)reply["userToken"], HttpContext.Current.Session["UserToken"].ToString());
        }

        [Fact]
        public void Login2006()
        {
            AddCode("13800000002", EnumSMSTradeType.FrontendLogin, "222222");
            // A wrong code is refused first. The right code still logs in afterwards, so the
            // failed try does not use up the stored code.
            Assert.Equal(8801, (int)Call("2006", "{\"phoneNo\":\"13800000002\",\"validCode\":\"000000\"}")["resultCode"]);
            JsonData reply = Call("2006", "{\"phoneNo\":\"13800000002\",\"validCode\":\"222222\"}");
            Assert.Equal("1", (string)reply["resultCode"]);
            Assert.Equal("13800000002", (string)reply["user"]["phone"]);
        }

        [Fact]
        public void Search2007()
        {
            // Of three projects, just one has both the keyword in its name and the city, so the
            // list has one row.
            TestHelper.Execute("INSERT INTO Net_Project_Detail (ProjectName, City) VALUES ('滨江花园','上海'),('花园城','北京'),('锦绣苑','上海')");
            JsonData reply = Call("2007", "{\"keyword\":\"花园\",\"city\":\"上海\"}");
            Assert.Equal(1, (int)reply["resultCode"]);
            Assert.Equal(1, reply["list"].Count);
            Assert.Equal("滨江花园", (string)reply["list"][0]["ProjectName"]);
        }

        [Fact]
        public void WrongSecretIsRefused()
        {
            RequestCollection request = TestHelper.SignedRequest("2007", "{\"keyword\":\"花园\",\"city\":\"上海\"}");
            // An api_secret added after signing does not match. The reply carries resultCode 99
            // and a data validation error message.
            request.Add("api_secret", "0123456789ABCDEF0123456789ABCDEF");
            JsonData reply = JsonMapper.ToObject(WebNotifyFactory.GetInstance("2007", request).Execute());
            Assert.Equal(99, (int)reply["resultCode"]);
            Assert.StartsWith("数据校验错误", (string)reply["resultMessage"]);
        }
    }
}
