/*
 * Tests how LoginBLL ties WeChat open ids to phone numbers. RecordBindInfo creates or updates a
 * binding, and MemberULogin logs in through an existing binding and writes a login log.
 * BindWxOpenid moves a binding to the phone in the session, and WriteMemLog records session
 * details. Binding reads the stored WX binding for an id, so each test can check what was written.
 * Several tests fill HttpContext.Current.Session first, because these methods read the user name
 * and open id from it.
 */
using System.Web;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.BusinessLayer.WxJsApi;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Binding WeChat accounts to phone numbers, login through a binding, and the login log.
    /// </summary>
    public class BindTests
    {
        public BindTests()
        {
            TestHelper.Reset();
        }

        private static LANVAREX_Phone_MivovexBind Binding(string uid)
        {
            return new LANVAREX_Phone_MivovexBindDAL().GetModel(uid, EnumAccountType.WX);
        }

        [Fact]
        public void RecordBindInfoInsertsThenUpdates()
        {
            // With an empty phone the first call inserts the binding. The second call for the same
            // open id updates that row, taking the new phone, token, expiry and VarID.
            Assert.False(LoginBLL.RecordBindInfo("", "openid1", "head.png", EnumAccountType.WX, "at1", "rt1", "7200", "v1").IsError);
            Assert.Equal("at1", Binding("openid1").access_token);
            Assert.False(LoginBLL.RecordBindInfo("13800000001", "openid1", "head.png", EnumAccountType.WX, "at2", "rt2", "3600", "v2").IsError);
            LANVAREX_Phone_MivovexBind bind = Binding("openid1");
            Assert.Equal("13800000001", bind.PhoneNo);
            // The expiry is passed as text and stored as a number.
            Assert.Equal(3600, bind.access_token_expires_in);
            Assert.Equal("v2", bind.VarID);
            // RecordBindInfo also puts the open id in the session under wxPayOpenid, and
            // WxJsApiData finds the same binding by that open id.
            Assert.Equal("openid1", HttpContext.Current.Session["wxPayOpenid"]);
            Assert.Equal("13800000001", WxJsApiData.GetBindByOpenid("openid1").PhoneNo);
        }

        [Fact]
        public void MemberULoginNeedsTheBindingOfThatPhone()
        {
            LANVAREX_Phone_MivovexBind bind;
            // An empty UID is refused with its own message, and so is an open id that has no
            // binding.
            Assert.Equal("UID不能为空", LoginBLL.MemberULogin(EnumAccountType.WX, "", 0, "127.0.0.1", EnumClientType.微信, "13800000001", out bind).Description);
            Assert.Equal("绑定关系不存在", LoginBLL.MemberULogin(EnumAccountType.WX, "openid1", 0, "127.0.0.1", EnumClientType.微信, "13800000001", out bind).Description);
            LoginBLL.RecordBindInfo("13800000001", "openid1", "", EnumAccountType.WX, "at", "rt", "7200", "");
            // A binding made for one phone does not log in a different phone: the result is an
            // error and bind comes back null.
            ResultPacket other = LoginBLL.MemberULogin(EnumAccountType.WX, "openid1", 0, "127.0.0.1", EnumClientType.微信, "13800000002", out bind);
            Assert.True(other.IsError);
            Assert.Null(bind);

            // With the matching phone, login succeeds and returns the binding. It also stores a
            // token for the phone and writes one login log row with Status 1.
            Assert.False(LoginBLL.MemberULogin(EnumAccountType.WX, "openid1", 0, "127.0.0.1", EnumClientType.微信, "13800000001", out bind).IsError);
            Assert.Equal("openid1", bind.UID);
            Assert.NotEmpty(new SYS_User_Login_InfoDAL().GetModel("13800000001").Token);
            Assert.Equal(1, TestHelper.Query("SELECT * FROM LANVAREX_Phone_Log WHERE Status=1 AND PhoneNo='13800000001'").Rows.Count);
        }

        [Fact]
        public void MemberULoginFailsWhenThePlatformDoes()
        {
            LANVAREX_Phone_MivovexBind bind;
            LoginBLL.RecordBindInfo("13800000001", "openid1", "", EnumAccountType.WX, "at", "rt", "7200", "");
            // Pointing JYHAPI_url at a port where nothing listens makes the platform call fail.
            // MemberULogin then reports an error and writes no Status 1 log row.
            TestHelper.WithSetting("JYHAPI_url", "http://127.0.0.1:1/api/", () =>
                Assert.True(LoginBLL.MemberULogin(EnumAccountType.WX, "openid1", 0, "127.0.0.1", EnumClientType.微信, "13800000001", out bind).IsError));
            Assert.Equal(0, TestHelper.Query("SELECT * FROM LANVAREX_Phone_Log WHERE Status=1").Rows.Count);
        }

        [Fact]
        public void BindWxOpenidMovesTheBindingToTheSessionsPhone()
        {
            // With no UserName in the session, BindWxOpenid asks for a new login. With a user but
            // no wxOpenid, it returns result code 9903.
            Assert.Equal("需重新登录", new LoginBLL().BindWxOpenid().Description);
            HttpContext.Current.Session["UserName"] = "13800000002";
            Assert.Equal("9903", new LoginBLL().BindWxOpenid().ResultCode);

            LoginBLL.RecordBindInfo("13800000001", "openid1", "", EnumAccountType.WX, "at", "rt", "7200", "");
            HttpContext.Current.Session["wxOpenid"] = "openid1";
            // Before the move, no binding exists for this open id and the second phone. After
            // BindWxOpenid, the same open id is bound to the session's phone.
            Assert.False(LoginBLL.MemberbindIsExist(new LANVAREX_Phone_MivovexBind { UID = "openid1", AccountType = EnumAccountType.WX, PhoneNo = "13800000002" }));
            Assert.False(new LoginBLL().BindWxOpenid().IsError);
            Assert.Equal("13800000002", Binding("openid1").PhoneNo);
            Assert.True(LoginBLL.MemberbindIsExist(new LANVAREX_Phone_MivovexBind { UID = "openid1", AccountType = EnumAccountType.WX, PhoneNo = "13800000002" }));
        }

        [Fact]
        public void BindWxOpenidWithoutABindingLeavesTheDatabaseWritable()
        {
            HttpContext.Current.Session["UserName"] = "13800000001";
            HttpContext.Current.Session["wxOpenid"] = "openid1";
            // With no stored binding for the open id, BindWxOpenid still reports success, and a
            // later log write must also succeed.
            Assert.False(new LoginBLL().BindWxOpenid().IsError);
            Assert.False(LoginBLL.WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.SUCCESS, "13800000001", "登录", "操作成功").IsError);
        }

        [Fact]
        public void WriteMemLogRecordsTheSession()
        {
            Assert.False(LoginBLL.WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.SUCCESS, "13800000001", "登录", "操作成功").IsError);
            System.Data.DataTable log = TestHelper.Query("SELECT * FROM LANVAREX_Phone_Log");
            // The log row keeps the current session ID and the request IP, neither of which is
            // passed to WriteMemLog.
            Assert.Equal(HttpContext.Current.Session.SessionID, log.Rows[0]["SessionID"]);
            Assert.Equal("127.0.0.1", log.Rows[0]["IP"]);
        }
    }
}
