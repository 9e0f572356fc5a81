/*
 * Tests the web session kept by LoginBLL. SetUserInfo accepts a token only for certain user
 * agents, and CheckPhoneAuto logs a phone in and fills the session. CheckLoginSession and
 * GetUserInfo read that state, and UserLoginOut clears it. Result codes come back as strings in
 * resultPackage.
 */
using System.Web;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.EntityFacade.Json.Json_Response_Base;
using LitJson;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The web site's session: user agents, login state, user info and logout, through the platform stand-in.
    /// </summary>
    public class LoginTests
    {
        public LoginTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void SetUserInfoAcceptsTheAppsAndChrome()
        {
            LoginBLL bll = new LoginBLL();
            // A plain command-line agent gets 999 and leaves UserToken unset. The app's agent
            // stores the token, and the browser agent on the next check is accepted too.
            Assert.Equal("999", bll.SetUserInfo("token1", "curl/7.88").resultcode);
            Assert.Null(HttpContext.Current.Session["UserToken"]);
            Assert.Equal("0", bll.SetUserInfo("token1", "Mozilla/5.0 alrato-ios").resultcode);
            Assert.Equal("token1", HttpContext.Current.Session["UserToken"]);
            Assert.Equal("0", bll.SetUserInfo("token2", "Mozilla/5.0 Chrome/120").resultcode);
        }

        [Fact]
        public void AutoLoginFillsTheSession()
        {
            LoginBLL bll = new LoginBLL();
            // Before any login, both session checks answer 999. After CheckPhoneAuto, the session
            // holds the phone, the user code and a 32-character token.
            Assert.Equal("999", bll.CheckLoginSession().resultcode);
            Assert.Equal("999", bll.GetUserInfo().resultcode);

            Assert.Equal("1", bll.CheckPhoneAuto("13800000001").resultcode);
            resultPackage session = bll.CheckLoginSession();
            Assert.Equal("0", session.resultcode);
            Assert.Equal("13800000001", session.resultmessage);
            JsonData user = JsonMapper.ToObject(bll.GetUserInfo().resultmessage);
            Assert.Equal("U13800000001", (string)user["userCode"]);
            Assert.Equal(32, HttpContext.Current.Session["UserToken"].ToString().Length);
        }

        [Fact]
        public void LogoutClearsTheSession()
        {
            LoginBLL bll = new LoginBLL();
            // Logging out with no session still gives the success message. After a login, logout
            // returns 1 and removes UserToken.
            Assert.Equal("用户注销成功", bll.UserLoginOut().resultmessage);
            bll.CheckPhoneAuto("13800000001");
            resultPackage result = bll.UserLoginOut();
            Assert.Equal("1", result.resultcode);
            Assert.Null(HttpContext.Current.Session["UserToken"]);
        }
    }
}
