/*
 * Handles member session checks, SMS-code registration and login, account binding, logout,
 * head-image upload and login logging for a web app, keeping its state in the ASP.NET session.
 * Methods share session keys: SetUserInfo writes UserToken, CheckLoginSession and UserLoginOut
 * read it, and BindWxOpenid needs both UserName and wxOpenid. Registration and phone login first
 * check the SMS code through SMSBll, then post a JSON phone/password body through RequestBLL to an
 * endpoint URL read from AppSettings. MemberULogin finds a binding, runs CheckPhoneAuto, then
 * saves login info and writes a log row. Binding writes go through a DataAccess transaction.
 */
using System;
using System.Text;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.EntityFacade.Json.Json_Response_Base;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.BusinessLayer.JYHAPI;
using System.Configuration;
using System.Web;
using EnumSMSTradeType = com.alrato.zalrilor.EntityFacade.LANVAREX_SMSCode.EnumSMSTradeType;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// Instance methods read and write HttpContext.Current.Session. The static helpers can be
    /// called without an instance, and MemberULogin builds its own LoginBLL to reach
    /// CheckPhoneAuto.
    /// </summary>
    public class LoginBLL
    {

        /// <summary>
        /// 验证用户是否登陆
        /// </summary>
        /// <returns></returns>
        public resultPackage CheckLoginSession()
        {
            resultPackage result = new resultPackage();
            // A missing UserToken is the only test for being logged in. UserLoginOut relies on
            // this method returning "0" before it reads the token.
            if (HttpContext.Current.Session["UserToken"] == null)
            {
                // Code "999" with a timeout message is the shared "session expired" reply used
                // across this class.
                result.resultcode = "999";
                result.resultmessage = "连接超时，请重新登录";//硬编码
                return result;
            }
            else
            {            
                result.resultcode = "0";
                // A session can hold a token but no UserName. The result then still has code "0",
                // and resultmessage keeps whatever default resultPackage gives it.
                if (HttpContext.Current.Session["UserName"] != null)
                {
                    result.resultmessage = HttpContext.Current.Session["UserName"].ToString();
                }
            }
            
            return result;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        public resultPackage GetUserInfo()
        {
            resultPackage result = new resultPackage();
            // GetUserInfo checks UserMod, not UserToken. A session with a token but no UserMod
            // still gets the "999" timeout reply.
            if (HttpContext.Current.Session["UserMod"] == null)
            {
                result.resultcode = "999";
                result.resultmessage = "连接超时，请重新登录";//硬编码
                return result;
            }
            result.resultcode = "0";

            // The whole session object is serialized to JSON and returned as the message text, so
            // the caller receives every field UserMod exposes.
            result.resultmessage = JsonHelper.ToJsonString(HttpContext.Current.Session["UserMod"]);
            
            return result;
        }

        /// <summary>
        /// 设置用户权限数据
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        public resultPackage SetUserInfo(string userToken, string userAgent)
        {
            resultPackage result = new resultPackage();
            try
            {
                // Only user agents containing "alrato-android", "alrato-ios" or "Chrome" get their
                // token stored. For example, "Mozilla/5.0 ... Chrome/..." passes, while a plain
                // Safari string is rejected and echoed back in brackets.
                if ((userAgent.IndexOf("alrato-android") > -1 || userAgent.IndexOf("alrato-ios") > -1) || userAgent.IndexOf("Chrome") > -1)
                {
                    // This is the write that makes CheckLoginSession succeed on later requests in
                    // the same session.
                    HttpContext.Current.Session["UserToken"] = userToken;//保存UserToken                    
                    result.resultcode = "0";
                    result.resultmessage = "操作成功";
                }
                else
                {
                    result.resultcode = "999";
                    result.resultmessage = "连接超时，请重新登录[" + userAgent + "]";//硬编码
                }
            }
            catch (Exception)
            {
                result.resultcode = "999";
                result.resultmessage = "连接超时，请重新登录";//硬编码
            } 
            
            return result;
        }

        #region 发送验证码后验证是否已注册
        /// <summary>
        /// 发送验证码后验证是否已注册
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <param name="validCode"></param>
        /// <param name="passWord"></param>
        /// <param name="tradetype"></param>
        /// <param name="ResponseStr"></param>
        /// <returns></returns>
        public ResultPacket CheckPhoneReg(string phoneNo, string validCode, string passWord, EnumSMSTradeType tradetype, string sharephone, out string ResponseStr)
        {
            // This initial packet is overwritten by the SMS check, so it is never returned.
            ResultPacket resultpack = new ResultPacket();
            ResponseStr = "";
            //验证验证码
            resultpack = SMSBll.CheckValidCode(phoneNo, validCode, tradetype);

            // When the code is rejected, ResponseStr stays "" and the remote registration endpoint
            // is never called.
            if (resultpack.IsError)
            {
                return resultpack;
            }

            //验证密码，如果验证码验证通过，再调校验密码进行会员注册流程
            LoginCheckPassPackage checktempp = new LoginCheckPassPackage();
            checktempp.phone = phoneNo;
            checktempp.password = passWord;
            // The phone and the user's password are sent together as one JSON body to the endpoint
            // named by the JYHAPI_Reg setting.
            string checkarg1 = JsonHelper.ToJsonString(checktempp);
            string url = ConfigurationManager.AppSettings["JYHAPI_Reg"];
            // RequestBLL fills ResponseStr with the raw reply, and its packet becomes this
            // method's result unchanged.
            resultpack = RequestBLL.Request_Common(url, checkarg1, "", out ResponseStr);

            return resultpack;
        }
        #endregion
        #region 发送验证码后验证是否已注册
        /// <summary>
        /// 发送验证码后验证是否已注册
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <param name="validCode"></param>
        /// <param name="ResponseStr"></param>
        /// <returns></returns>
        public ResultPacket CheckPhoneReg(string phoneNo, string validCode, string passWord, out string ResponseStr)
        {
            // Convenience overload that fixes the trade type to FrontendReg and passes an empty
            // share phone.
            return CheckPhoneReg(phoneNo, validCode, passWord, EnumSMSTradeType.FrontendReg, "", out ResponseStr);
        }
        #endregion

        #region 提交验证码后验证是否已登入
        /// <summary>
        /// 提交验证码后验证是否已登入
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <param name="validCode"></param>
        /// <param name="ResponseStr"></param>
        /// <returns></returns>
        public ResultPacket CheckPhoneLogin(string phoneNo, string validCode, out string ResponseStr)
        {
            ResultPacket resultpack = new ResultPacket();
            LoginCheckPassPackage checktempp = new LoginCheckPassPackage();
            ResponseStr = "";
            //验证验证码
            resultpack = SMSBll.CheckValidCode(phoneNo, validCode, EnumSMSTradeType.FrontendLogin);
            if (resultpack.IsError)
            {
                return resultpack;
            }
            //验证密码，如果验证码验证通过，再调校验密码进行会员登录流程
            checktempp.phone = phoneNo;
            // No user password exists on this path, so the password field is filled with a number
            // from RandHelper.Next with bounds 100000 and 999999. The JYHAPI_Phone endpoint
            // receives it in the same JSON shape as registration.
            checktempp.password = RandHelper.Next(100000, 999999).ToString();
            string checkarg1 = JsonHelper.ToJsonString(checktempp);
            string url = ConfigurationManager.AppSettings["JYHAPI_Phone"];
            resultpack = RequestBLL.Request_Common(url, checkarg1, "", out ResponseStr);

            return resultpack;
        }
        #endregion

        #region 自动登录
        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <returns></returns>
        public resultPackage CheckPhoneAuto(string phoneNo)
        {
            // This follows the same request as CheckPhoneLogin but skips the SMS check, so it must
            // only run after the caller has verified the member by other means. MemberULogin does
            // this through the binding lookup.
            resultPackage result = new resultPackage();
            ResultPacket resultpack = new ResultPacket();
            LoginCheckPassPackage checktempp = new LoginCheckPassPackage();
            //验证密码，如果验证码验证通过，再调校验密码进行会员登录流程
            checktempp.phone = phoneNo;
            checktempp.password = RandHelper.Next(100000, 999999).ToString();
            string checkarg1 = JsonHelper.ToJsonString(checktempp);
            string url = ConfigurationManager.AppSettings["JYHAPI_Phone"];
            string ResponseStr = "";
            // The raw response text is discarded. Only the result code and description are copied
            // into the lighter resultPackage.
            resultpack = RequestBLL.Request_Common(url, checkarg1, "", out ResponseStr);
            result.resultcode = resultpack.ResultCode;
            result.resultmessage = resultpack.Description;
            return result;
        }
        #endregion

        #region 银行回调，微信openid绑定账号
        /// <summary>
        ///  银行回调，微信openid绑定账号
        /// </summary>
        /// <returns></returns>
        public ResultPacket BindWxOpenid()
        {
            ResultPacket respon = new ResultPacket();

            // Every log call in this method uses the FAIL status, including the entry, "bound" and
            // completion lines. The memo text is what tells these rows apart.
            WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.FAIL, "", String.Format("进入绑定"), respon.Description);
            // UserName must already be in the session, because it becomes the phone number of the
            // binding.
            if (HttpContext.Current.Session["UserName"] == null)
            {
                respon = new ResultPacket(true, "99", "需重新登录", null);
                return respon;
            }
            // wxOpenid must have been put in the session by an earlier step. Without it the method
            // returns error 9903.
            if (HttpContext.Current.Session["wxOpenid"] != null)
            {
                LANVAREX_Phone_MivovexBind bind = new LANVAREX_Phone_MivovexBind();

                bind.AccountType = EnumAccountType.WX;

                bind.UID = HttpContext.Current.Session["wxOpenid"].ToString();
                bind.PhoneNo = HttpContext.Current.Session["UserName"].ToString();

                // Existence is checked on the full bind object (account type, UID and phone). Only
                // a missing match leads to MemBindInfo.
                if (!MemberbindIsExist(bind))
                {
                    respon = MemBindInfo(HttpContext.Current.Session["UserName"].ToString(), HttpContext.Current.Session["wxOpenid"].ToString(), bind.AccountType);
                    WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.FAIL, bind.PhoneNo, String.Format("绑定成功"), respon.Description);
                }
                else
                {
                    WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.FAIL, bind.PhoneNo, String.Format("绑定失败"), respon.Description);
                }                
            }
            else
            {
                WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.FAIL, "", String.Format("wxOpenid失效"), respon.Description);
                respon = new ResultPacket(true, "9903", "微信绑定失败", null);
            }
            WriteMemLog(EnumLogType.LoginNet, EnumClientType.微信, EnumLogStatus.FAIL, "", String.Format("绑定完成"), respon.Description);
            return respon;
        }
        #endregion        

        #region 注销登陆
        /// <summary>
        /// 注销登陆
        /// </summary>
        /// <returns></returns>
        public resultPackage UserLoginOut()
        {
            // If the user is not logged in, logout is still reported as success with code "1". No
            // remote call is made and the session is left as it is.
            resultPackage result = CheckLoginSession();//验证是否登录
            if (result.resultcode != "0")
            {
                result = new resultPackage();
                result.resultcode = "1";
                result.resultmessage = "用户注销成功";
                return result;
            }
            string reqUrl = ConfigurationManager.AppSettings["jyhapi_userlogout"];
            string ResponseStr = "";

            TokenPackage tempP = new TokenPackage();
            // The token is safe to read here because CheckLoginSession has just confirmed it is
            // not null.
            tempP.userToken = HttpContext.Current.Session["UserToken"].ToString();
            string ReqJson = JsonHelper.ToJsonString(tempP);
            // This is the only call in the class that passes "1" as the third argument to
            // Request_Common. Other calls pass "".
            ResultPacket respon = RequestBLL.Request_Common(reqUrl, ReqJson, "1", out ResponseStr);
            result.resultcode = respon.ResultCode;
            result.resultmessage = respon.Description;
            // If the remote logout fails, the session is kept, so the user stays logged in locally
            // and the error is returned.
            if (respon.IsError)
            {
                return result;
            }
            // Clear removes every session key, including UserMod and wxOpenid, not just the token.
            HttpContext.Current.Session.Clear();//清除session数据

            return result;
        }

        #endregion

        #region 上传图片
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static ResultPacket UpLoadImg(System.Web.HttpPostedFile file)
        {

            ResultPacket resultPack = new ResultPacket();
            try
            {
                if (file == null)
                {
                    return new ResultPacket(true, "99", "请上传图片信息！", null);
                }
                //原始文件路径
                string tempfilePath = ConfigurationManager.AppSettings["Upload_FilePath_HeadPhone"];
                // The upload folder from Upload_FilePath_HeadPhone is created on first use, so the
                // check below always has a directory to work with.
                if (!System.IO.Directory.Exists(tempfilePath))
                {
                    System.IO.Directory.CreateDirectory(tempfilePath);
                }
                //验证图片文件
                string ResultExtension = CheckFileExtension.IsAllowedExtension(file, tempfilePath);
                // An empty string from IsAllowedExtension means the file failed the image check. A
                // non-empty value is passed on to GetThumImage.
                if (ResultExtension == "")
                {
                    return new ResultPacket(true, "99", "图片格式不正确【请选择JPG，gif，png,bmp图片】！", null);
                }

                //文件格式后缀获取
                string tempExtensionName = "";
                // The file name is re-encoded from the default code page as UTF-8 only to test
                // whether it has an extension. The slicing below uses the original name.
                if (System.IO.Path.GetExtension(Encoding.UTF8.GetString(Encoding.Default.GetBytes(file.FileName))) == "")
                {
                    // Names with no dot but a query-like suffix use the text after the last '?'.
                    // For example, "img?png" becomes ".png". A name with neither gives "".
                    tempExtensionName = file.FileName.LastIndexOf('?') < 0 ? "" : file.FileName.Substring(file.FileName.LastIndexOf('?')).Replace("?", ".");
                }
                else
                {
                    // When an extension exists, everything from the last dot is kept. For example,
                    // "a.b.jpeg" gives ".jpeg".
                    tempExtensionName = file.FileName.Substring(file.FileName.LastIndexOf('.'));
                }

                if (tempExtensionName == "")
                {
                    // As a last resort, the final three characters become the extension, so
                    // "photojpg" gives ".jpg". A name shorter than three characters throws here
                    // and is returned through the catch as an error packet.
                    tempExtensionName = "." + file.FileName.Substring(file.FileName.Length - 3, 3);
                }

                //新文件名                            
                string NewImgPath = "";

                //保存原始图片，以及生成的缩略图                
                resultPack = SYS_FileBLL.GetThumImage(file, tempfilePath, tempExtensionName, ResultExtension, out NewImgPath);
                if (!resultPack.IsError)
                {
                    // On success, the description carries the public URL: the
                    // Upload_FileHost_HeadPhone prefix joined with the new path.
                    resultPack.Description = ConfigurationManager.AppSettings["Upload_FileHost_HeadPhone"] + NewImgPath;
                }
                return resultPack;
            }
            catch (Exception e)
            {
                // Any exception, including folder-creation or save errors, comes back as an error
                // packet with code "99" and the exception message.
                return new ResultPacket(true, "99", e.Message, null);
            }

        }
        #endregion

     

        #region 银行平台授权会员登录调用接口，进行绑定操作
        /// <summary>
        /// 第三方登陆
        /// </summary>
        /// <param name="phoneno"></param>
        /// <param name="uid"></param>
        /// <param name="headImgUrl"></param>
        /// <param name="AccountType"></param>
        /// <param name="accessToken"></param>
        /// <param name="refreshToken"></param>
        /// <param name="accessTokenExpiresIn"></param>
        /// <returns></returns>
        public static ResultPacket RecordBindInfo(string phoneno, string uid, string headImgUrl, EnumAccountType AccountType, string accessToken, string refreshToken, string accessTokenExpiresIn, string varID)
        {
            ResultPacket respon = new ResultPacket();
            LANVAREX_Phone_MivovexBind bind = new LANVAREX_Phone_MivovexBind();
            LANVAREX_Phone_MivovexBindDAL dal = new LANVAREX_Phone_MivovexBindDAL();

            // The uid is stored in the session under wxPayOpenid before any database work, so it
            // is set even when the bind write later fails.
            HttpContext.Current.Session["wxPayOpenid"] = uid;                //微信openid
            DataAccess da = new DataAccess();
            // The lookup and the insert or update all run on the same DataAccess, so they share
            // one transaction.
            da.BeginTransaction();
            try
            {
                // A binding is keyed by UID plus account type. The same UID under another account
                // type is a separate row.
                bind = dal.GetModel(uid,AccountType,da);
                if (bind == null)
                {
                    bind = new LANVAREX_Phone_MivovexBind();
                    bind.AccountType = AccountType;
                    bind.Gender = EnumGender.保密;
                    bind.ImgUrl = headImgUrl;
                    bind.PhoneNo = phoneno;
                    bind.Memo = "";
                    bind.RegSource = EnumRegSource.金银花官网;
                    bind.Status = 1;
                    bind.UID = uid;
                    bind.VarID = varID;
                    bind.access_token = accessToken;
                    bind.refresh_token = refreshToken;
                    // int.Parse throws on a non-numeric or null expiry string. The catch then
                    // rolls back and returns code "99" with the parse message.
                    bind.access_token_expires_in = int.Parse(accessTokenExpiresIn);

                    if (!dal.Insert(bind, da))
                    {
                        da.Rollback();
                        respon.IsError = true;
                        respon.Description = "对不起，绑定失败,请重新登录";
                    }
                }
                else
                {
                    // An existing binding only gets a phone number filled in when its stored one
                    // is empty. A bound phone is never replaced here, while tokens and VarID
                    // always are.
                    if (bind.PhoneNo =="")
                    {
                        bind.PhoneNo = phoneno;
                    }
                    bind.access_token = accessToken;
                    bind.refresh_token = refreshToken;
                    bind.access_token_expires_in = int.Parse(accessTokenExpiresIn);
                    bind.VarID = varID;

                    if (!dal.Update(bind, da))
                    {
                        da.Rollback();
                        respon.IsError = true;
                        respon.Description = "对不起，绑定失败,请重新登录";
                    }
                }
                // Commit is reached after both branches, including the ones that have already
                // called Rollback.
                da.Commit();
            }
            catch (Exception e)
            {
                da.Rollback();
                respon = new ResultPacket(true, "99", e.Message, null);
            } 
            
            return respon;
        }
        #endregion
        #region 会员绑定登录
        /// <summary>
        /// 会员绑定登录
        /// </summary>
        /// <param name="accounttype"></param>
        /// <param name="uid"></param>
        /// <param name="varid"></param>
        /// <param name="LoginIP"></param>
        /// <param name="clientType"></param>
        /// <param name="PhoneNo"></param>
        /// <returns></returns>
        public static ResultPacket MemberULogin(EnumAccountType accounttype, string uid, int varid, string LoginIP, EnumClientType clientType, string phoneNo,out LANVAREX_Phone_MivovexBind memberbindinfo)
        {
            memberbindinfo = null;
            // Failure paths below only change the Description, so every early return carries code
            // "100" with IsError set.
            ResultPacket respon = new ResultPacket(true, "100", "参数错误");
            if (String.IsNullOrEmpty(uid))
            {
                respon.Description = "UID不能为空";
                WriteMemLog(EnumLogType.LoginNet, clientType, EnumLogStatus.FAIL, "", String.Format("{0},{1}登录失败", accounttype, uid), respon.Description);

                return respon;
            }


            LANVAREX_Phone_MivovexBindDAL ibbll = new LANVAREX_Phone_MivovexBindDAL();
            // This lookup runs outside any transaction and returns null when no row matches the
            // UID and account type.
            EntityFacade.LANVAREX_Phone_MivovexBind ichsybind = ibbll.GetModel(uid, accounttype);
            if (ichsybind == null)
            {
                respon.Description = "绑定关系不存在";
                WriteMemLog(EnumLogType.LoginNet, clientType, EnumLogStatus.FAIL, "", String.Format("{0},{1}登录失败", accounttype, uid), respon.Description);
                return respon;
            }
            // The stored phone must match the given phone exactly under an ordinal comparison. A
            // mismatch is reported the same way as a missing binding.
            if (!String.Equals(ichsybind.PhoneNo, phoneNo, StringComparison.Ordinal))
            {
                respon.Description = "绑定关系不存在";
                WriteMemLog(EnumLogType.LoginNet, clientType, EnumLogStatus.FAIL, phoneNo, String.Format("{0},{1}登录失败", accounttype, uid), respon.Description);
                return respon;
            }
            // The binding is handed back through the out parameter as soon as it is validated,
            // even if the automatic login below fails.
            memberbindinfo = ichsybind;


            LoginBLL loginbll = new LoginBLL();
            // The remote login is called with the bound phone. Success is judged by the message
            // text, not the result code.
            resultPackage respon1 = loginbll.CheckPhoneAuto(phoneNo);
            //自动登录失败（成功时描述为“处理成功”）则登录失败
            if (respon1.resultmessage != "处理成功")
            {
                WriteMemLog(EnumLogType.LoginNet, clientType, EnumLogStatus.FAIL, phoneNo, String.Format("{0},{1}登录失败", accounttype, uid), respon1.resultmessage);
                return new ResultPacket(true, respon1.resultcode, respon1.resultmessage);
            }

            // Saving login info reads UserToken, UserName and UserPws from the session. What it
            // stores depends on what the session holds at this point.
            Save_User_Login_Info();
            // The success result is whatever WriteMemLog returns. If the log insert fails, the
            // caller gets code "99" even though the login itself succeeded.
            respon = WriteMemLog(EnumLogType.LoginNet, clientType, EnumLogStatus.SUCCESS, phoneNo, String.Format("{0},{1}登录成功_", accounttype, uid), "操作成功");

            return respon;
        }
        #endregion
        #region 记录手机登录日志
        /// <summary>
        /// 记录手机登录日志
        /// </summary>
        /// <returns></returns>
        public static ResultPacket WriteMemLog(EnumLogType logtype, EnumClientType clienttype, EnumLogStatus logstatus, string phoneno, string memo, string ResultMessage)
        {
            LANVAREX_Phone_Log jylog = new LANVAREX_Phone_Log();
            LANVAREX_Phone_LogDAL jyldal = new LANVAREX_Phone_LogDAL();
            // The timestamp uses server local time.
            jylog.InsertTime = System.DateTime.Now;
            jylog.LogType = logtype;
            jylog.ClientType = clienttype;
            jylog.Status = logstatus;
            jylog.PhoneNo = phoneno;
            jylog.MerchantID = "";
            jylog.Memo = memo;
            // Requires an active HTTP request with session state. SessionID and REMOTE_ADDR are
            // read directly from HttpContext.Current.
            jylog.SessionID = HttpContext.Current.Session.SessionID;
            jylog.IP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            jylog.RequestSerialNo = "";
            jylog.ResultMessage = ResultMessage;
            jylog.TradeMerchantID = "";
            // Only the insert result decides the packet. A failed insert gives code "99", and
            // success gives a default ResultPacket.
            if (!jyldal.Insert(jylog))
            {
                return new ResultPacket(true, "99", "记录日志失败");
            }

            return new ResultPacket();
        }
        #endregion


        #region 保存登陆信息
        /// <summary>
        /// 保存用户登陆会话信息
        /// </summary>
        /// <returns></returns>
        public static void Save_User_Login_Info()
        {
            // Missing session values turn into "". An empty UserName makes the whole method do
            // nothing.
            string UserToken = HttpContext.Current.Session["UserToken"] == null ? "" : HttpContext.Current.Session["UserToken"].ToString();
            string UserName = HttpContext.Current.Session["UserName"] == null ? "" : HttpContext.Current.Session["UserName"].ToString();
            string UserPwd = HttpContext.Current.Session["UserPws"] == null ? "" : HttpContext.Current.Session["UserPws"].ToString();
            SYS_User_Login_Info LoginInfo = null;
            SYS_User_Login_InfoDAL LoginDAL = new SYS_User_Login_InfoDAL();

            if (UserName != "")
            {
                // Rows are keyed by login name. A second login for the same name updates the
                // stored password and token instead of adding a row.
                LoginInfo = LoginDAL.GetModel(UserName);
                if (LoginInfo == null)
                {
                    LoginInfo = new SYS_User_Login_Info();
                    LoginInfo.loginname = UserName;
                    LoginInfo.loginpws = UserPwd;
                    LoginInfo.Token = UserToken;
                    LoginDAL.Insert(LoginInfo);
                }
                else
                {
                    LoginInfo.loginpws = UserPwd;
                    LoginInfo.Token = UserToken;
                    LoginDAL.Update(LoginInfo);
                }

            }
        }
        #endregion

        #region 验证绑定信息是否存在
        /// <summary>
        /// 验证绑定信息是否存在
        /// </summary>
        /// <param name="bind"></param>
        /// <returns></returns>
        public static Boolean MemberbindIsExist(LANVAREX_Phone_MivovexBind bind)
        {
            LANVAREX_Phone_MivovexBindDAL ibbll = new LANVAREX_Phone_MivovexBindDAL();
            // Delegates to the DAL's Exist. The full bind object is passed, so which fields take
            // part in the match is decided there.
            return ibbll.Exist(bind);
        }
        #endregion

        /// <summary>
        /// 设置绑定信息
        /// </summary>
        /// <param name="MobilePhone"></param>
        /// <param name="uid"></param>
        ///<param name="AccountType"></param>
        /// <returns></returns>
        public static ResultPacket MemBindInfo(string MobilePhone, string uid, EnumAccountType AccountType)
        {
            ResultPacket respon = new ResultPacket();
            LANVAREX_Phone_MivovexBind bind = new LANVAREX_Phone_MivovexBind();
            LANVAREX_Phone_MivovexBindDAL ibbll = new LANVAREX_Phone_MivovexBindDAL();
            DataAccess da = new DataAccess();
            da.BeginTransaction();

            try
            {
                // The lookup uses a fresh DAL without the transaction. Only the update below runs
                // on da.
                bind = new LANVAREX_Phone_MivovexBindDAL().GetModel(uid, AccountType);
                // When no binding matches the UID and account type, nothing is written. The commit
                // still runs, and a default non-error packet is returned.
                if (bind != null)
                {
                    // Unlike RecordBindInfo, this overwrites any phone already on the binding.
                    bind.PhoneNo = MobilePhone;

                    if (!ibbll.Update(bind, da))
                    {
                        da.Rollback();
                        respon.IsError = true;
                        respon.Description = "对不起，绑定失败,请重新登录";
                    }
                }
                da.Commit();
            }
            catch (Exception e)
            {
                da.Rollback();
                respon = new ResultPacket(true, "99", e.Message, null);
            } 
            
            return respon;
        }
    }
}
