/*
 * Sends SMS, mail and WeChat messages by wrapping request objects whose Execute call performs the
 * remote request. It also issues and checks SMS verification codes. MakeSMSCodeAndSend runs in
 * this order: an optional image-code check from the session, a minimum gap since the last code,
 * and hourly and daily send limits. It then stores a random six-digit code and hands the text to
 * SendSmsByPhone, which fills settings from AppSettings and calls SendMessageAPI. CheckValidCode
 * later consumes a stored code, counting wrong attempts until an error limit or expiry marks it
 * used. A static counter under a lock supplies order numbers, and a static Response property keeps
 * the last WeChat response.
 */
using System;
using System.Configuration;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;
using System.Web;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class SMSBll
    {
        /// <summary>
        /// Counter shared by every instance and thread, changed only under privateObjectLock.
        /// </summary>
        private static uint _serial = 0;

        private static object privateObjectLock = new object();

        /// <summary>
        /// Static, so it holds wxApi.Response from the most recent SendWXAPI call by any caller.
        /// </summary>
        public static ResultPacket Response { get; set; }
        /// <summary>
        /// Sends through a SendMessageAPI request object using the "sendmessage" command; the
        /// packet from its Execute is returned in both cases.
        /// </summary>
        public ResultPacket SendMessageAPI(string receivers, string message, string expiretime, int maxsendcount, string smssign, string tradekeyid, int smstype, int isfixtime, string fixtime, int tradetype, string tradecode, string merchantid, string orderno)
        {

            #region 创建类实例messageApi

            //创建类实例
            SendMessageAPI messageApi = new SendMessageAPI("", receivers, message, expiretime, maxsendcount, smssign, tradekeyid, smstype, isfixtime, fixtime, "sendmessage", tradecode, merchantid, orderno);

            #endregion
            //向服务端发送请求
            ResultPacket Response = messageApi.Execute();

            //执行失败
            if (Response.IsError)
            {
                return Response;
            }

            return Response;
        }

        /// <summary>
        /// Sends through a SendMailAPI request object using the "sendemail" command and returns the
        /// packet from its Execute.
        /// </summary>
        public ResultPacket SendMailAPI(string sender, string receivers, string message, string expiretime, int maxsendcount,
            string smssign, string tradekeyid, int mailtype, int isfixtime, string fixtime, int tradetype, string tradecode, string merchantid, string orderno, string mailsubject)
        {

            #region 创建类实例mailApi

            //创建类实例

            SendMailAPI mailApi = new SendMailAPI(sender, receivers, message, expiretime, maxsendcount, mailtype, isfixtime, fixtime, "sendemail", merchantid, orderno, mailsubject, 1);


            #endregion
            //向服务端发送请求
            ResultPacket Response = mailApi.Execute();

            //执行失败
            if (Response.IsError)
            {
                return Response;
            }

            return Response;
        }

        /// <summary>
        /// Executes a SendWeiXinAPI request and copies its Response into the static SMSBll.Response
        /// before returning, on success and on error alike.
        /// </summary>
        public static ResultPacket SendWXAPI(string tradetype,
            string Sender, string receivers, string message, string expiretime, string maxsendcount, string wxtype,
            string tradekeyid, string channelid, string isfixtime, string fixtime, string TradeCode)
        {

            #region 创建类实例wxApi

            //创建类实例

            SendWeiXinAPI wxApi = new SendWeiXinAPI(tradetype, Sender, receivers, message, expiretime, maxsendcount, wxtype, tradekeyid, channelid, isfixtime, fixtime, TradeCode);

            #endregion
            //向服务端发送请求
            ResultPacket Response = wxApi.Execute();

            //执行失败
            if (Response.IsError)
            {
                SMSBll.Response = wxApi.Response;

                return Response;
            }

            SMSBll.Response = wxApi.Response;
            return Response;
        }

        protected virtual string CreateRequestSerialNo()
        {
            return CreateRequestSerialNo("SMS");
        }
        /// <summary>
        /// Builds prefix + yyyyMMddHHmmss + a four-digit counter, for example "SMS" + timestamp +
        /// "0007" on the seventh call. The counter goes 1..9999, then wraps to 0. Holding the lock
        /// around both the increment and the formatting keeps concurrent callers from getting the
        /// same counter value.
        /// </summary>
        protected virtual string CreateRequestSerialNo(string preStr)
        {
            lock (privateObjectLock)
            {
                _serial++;
                if (_serial > 9999)
                {
                    _serial = 0;
                }
                //发送交易请求序列号，避免重发
                string requestSerialNo = preStr + DateTime.Now.ToString("yyyyMMddHHmmss") + _serial.ToString("D4");

                return requestSerialNo;
            }
        }

        /// <summary>
        /// Sends a single SMS when ValidateHelper accepts the number; otherwise returns code "99".
        /// Exceptions are reduced to ex.Message with code "99".
        /// </summary>
        public ResultPacket SendSmsByPhone(string phoneno, string smscontent)
        {
            ResultPacket pack = new ResultPacket();

            try
            {

                if (ValidateHelper.IsMobile(phoneno))
                {
                    SYS_SMSSendList SMSSendList = new SYS_SMSSendList();
                    SMSSendList.SendPhoneNo = phoneno;
                    SMSSendList.SendContent = smscontent.Trim();
                    SMSSendList.MaxSendCount = 1;
                    // Every message sent here is tagged as the 验证码 (verification code) type and is
                    // sent once, not at a fixed time.
                    SMSSendList.SMSType = LANVAREX_SMSCode.EnumSMSTradeType.验证码;
                    SMSSendList.IsFixTime = 0;
                    SMSSendList.FixTime = DateTime.Now;
                    SMSSendList.TaskType = 1; //App生成短信
                    SMSSendList.TaskID = 0;
                    SMSSendList.FailCount = 0;
                    // Sign, trade code and merchant id come from AppSettings; a missing key leaves
                    // that field null.
                    SMSSendList.SmsSign = System.Configuration.ConfigurationManager.AppSettings["SMS_SignCode"];
                    SMSSendList.TradeCode = System.Configuration.ConfigurationManager.AppSettings["SMS_TradeCode"];
                    SMSSendList.MerchantID = System.Configuration.ConfigurationManager.AppSettings["SMS_MerchantID"];
                    SMSSendList.OrderNo = this.CreateRequestSerialNo();
                    pack = new SMSBll().SendMessageAPI(SMSSendList.SendPhoneNo, SMSSendList.SendContent, string.Empty, SMSSendList.MaxSendCount, SMSSendList.SmsSign, SMSSendList.TaskID.ToString(), (int)SMSSendList.SMSType, 0, SMSSendList.FixTime.ToString(), 1, SMSSendList.TradeCode, SMSSendList.MerchantID, SMSSendList.OrderNo);
                }
                else
                {
                    pack = new ResultPacket(true, "99", "手机号码不正确");
                }

            }
            catch (Exception ex)
            {
                pack = new ResultPacket(true, "99", ex.Message);
            }

            return pack;
        }
        /// <summary>
        /// 添加一条发送短信记录
        /// </summary>
        /// <param name="sendlist"></param>
        public int insertSMSSendList(SYS_SMSSendList sendlist)
        {
            return new SYS_SMSSendListDAL().Insert(sendlist);
        }
        /// <summary>
        /// 验证校验码
        /// </summary>
        /// <param name="phoneNo">手机号</param>
        /// <param name="validCode">验证码</param>
        /// <returns></returns>
        public static ResultPacket CheckValidCode(string phoneNo, string validCode, LANVAREX_SMSCode.EnumSMSTradeType smsType)
        {
            ResultPacket pack = new ResultPacket();
            //获取可使用些验证码的时间
            int secondCount = int.Parse(INITools.GetIniKeyValue("SMS", "SMSCodeValidTimes"));

            //获取可用的时间起始点
            DateTime getTime = DateTime.Now.AddSeconds(-secondCount);

            //验证验证码是否正确
            if (string.IsNullOrEmpty(validCode))
            {
                return new ResultPacket(true, "8801", "验证码错误");//验证码不存在
            }

            //通过类型、手机号、时间获取数据库验证码信息
            LANVAREX_SMSCode DJYH_SMSCode = new LANVAREX_SMSCodeDAL().GetObjectByTradeTypeAndMemID(smsType, phoneNo, getTime);


            if (DJYH_SMSCode == null)
            {
                return new ResultPacket(true, "8802", "验证码已失效，请重新获取");//没有获取到验证码
            }
            else if (DJYH_SMSCode.Status != 0)
            {
                return new ResultPacket(true, "8802", "验证码已失效，请重新获取");//没有获取到验证码
            }
            //超过有效时间后验证码失效
            if (DJYH_SMSCode.ExpireTime < DateTime.Now)
            {
                new LANVAREX_SMSCodeDAL().UpdateUsedInfo(DJYH_SMSCode.ID, LANVAREX_SMSCode.EnumStatus.已使用);
                return new ResultPacket(true, "8802", "验证码已失效，请重新获取");//没有获取到验证码
            }
            //错误次数达到限定值则验证码失效
            int errorNum = int.Parse(INITools.GetIniKeyValue("SMS", "CodeErrorNum"));//获取验证码输入错误次数的限定值
            // With CodeErrorNum 5, wrong entries raise ErrorNum to 5. The next call then
            // invalidates the code with 8805 even if that attempt is correct.
            if (DJYH_SMSCode.ErrorNum >= errorNum)
            {
                new LANVAREX_SMSCodeDAL().UpdateUsedInfo(DJYH_SMSCode.ID, LANVAREX_SMSCode.EnumStatus.已使用);
                return new ResultPacket(true, "8805", "验证码错误次数超过" + errorNum + "次，请重新获取");//验证码错误次数超过指定值，请重新获取
            }

            if (DJYH_SMSCode.VerifyCode != validCode)
            {
                // Stores the incremented count from the read value; two simultaneous wrong
                // attempts can both write the same number.
                new LANVAREX_SMSCodeDAL().UpdateErrorNum(DJYH_SMSCode.ID, DJYH_SMSCode.ErrorNum + 1);//错误次数加1
                return new ResultPacket(true, "8801", "验证码错误");//验证码错误
            }

            new LANVAREX_SMSCodeDAL().UpdateUsedInfo(DJYH_SMSCode.ID, LANVAREX_SMSCode.EnumStatus.已使用);
            return pack;
        }

        /// <summary>
        /// Same checks and results as the enum overload, taking the trade type as an int.
        /// </summary>
        public static ResultPacket CheckValidCode(string phoneNo, string validCode, int smsType)
        {
            ResultPacket pack = new ResultPacket();
            //获取可使用些验证码的时间
            int secondCount = int.Parse(INITools.GetIniKeyValue("SMS", "SMSCodeValidTimes"));

            //获取可用的时间起始点
            DateTime getTime = DateTime.Now.AddSeconds(-secondCount);

            //验证验证码是否正确
            if (string.IsNullOrEmpty(validCode))
            {
                return new ResultPacket(true, "8801", "验证码错误");//验证码不存在
            }

            //通过类型、手机号、时间获取数据库验证码信息
            LANVAREX_SMSCode DJYH_SMSCode = new LANVAREX_SMSCodeDAL().GetObjectByTradeTypeAndMemID(smsType, phoneNo, getTime);


            if (DJYH_SMSCode == null)
            {
                return new ResultPacket(true, "8802", "验证码已失效，请重新获取");//没有获取到验证码
            }
            else if (DJYH_SMSCode.Status != 0)
            {
                return new ResultPacket(true, "8802", "验证码已失效，请重新获取");//没有获取到验证码
            }
            //超过有效时间后验证码失效
            if (DJYH_SMSCode.ExpireTime < DateTime.Now)
            {
                new LANVAREX_SMSCodeDAL().UpdateUsedInfo(DJYH_SMSCode.ID, LANVAREX_SMSCode.EnumStatus.已使用);
                return new ResultPacket(true, "8802", "验证码已失效，请重新获取");//没有获取到验证码
            }
            //错误次数达到限定值则验证码失效
            int errorNum = int.Parse(INITools.GetIniKeyValue("SMS", "CodeErrorNum"));//获取验证码输入错误次数的限定值
            if (DJYH_SMSCode.ErrorNum >= errorNum)
            {
                new LANVAREX_SMSCodeDAL().UpdateUsedInfo(DJYH_SMSCode.ID, LANVAREX_SMSCode.EnumStatus.已使用);
                return new ResultPacket(true, "8805", "验证码错误次数超过" + errorNum + "次，请重新获取");//验证码错误次数超过指定值，请重新获取
            }

            if (DJYH_SMSCode.VerifyCode != validCode)
            {
                new LANVAREX_SMSCodeDAL().UpdateErrorNum(DJYH_SMSCode.ID, DJYH_SMSCode.ErrorNum + 1);//错误次数加1
                return new ResultPacket(true, "8801", "验证码错误");//验证码错误
            }

            new LANVAREX_SMSCodeDAL().UpdateUsedInfo(DJYH_SMSCode.ID, LANVAREX_SMSCode.EnumStatus.已使用);
            return pack;
        }

        /// <summary>
        /// Counts codes of this type sent to the number in the last rolling hour. The limit
        /// defaults to 10 when the setting is missing or unparsable, because the empty catch keeps
        /// the default. For example, with 10 already sent the result is 8803.
        /// </summary>
        public static ResultPacket CheckValidTotalCount(string phoneNo, int smsType)
        {
            int count = 10;
            try
            {
                count = int.Parse(ConfigurationManager.AppSettings["SMS_CodeTotalCountByHour"]);
            }
            catch { }
            DateTime fromTime = DateTime.Now.AddHours(-1);
            DateTime endTime = DateTime.Now;

            //获取获取验证码使用的次数
            int validCount = new LANVAREX_SMSCodeDAL().GetTotalCountByMobileNo(phoneNo, fromTime, endTime, smsType);

            //验证验证码是否可用
            if (validCount >= count)
            {
                return new ResultPacket(true, "8803", "验证码发送太频繁，请1小时后再试");//验证码发送次数过多
            }

            return new ResultPacket();
        }

        /// <summary>
        /// Rolling 24-hour version of the hourly check with a default limit of 20, returning 8806
        /// when reached.
        /// </summary>
        public static ResultPacket CheckValidDayTotalCount(string phoneNo, int smsType)
        {
            int count = 20;
            try
            {
                count = int.Parse(ConfigurationManager.AppSettings["SMS_CodeTotalCountByDay"]);
            }
            catch { }
            DateTime fromTime = DateTime.Now.AddDays(-1);
            DateTime endTime = DateTime.Now;

            //获取获取验证码使用的次数
            int validCount = new LANVAREX_SMSCodeDAL().GetTotalCountByMobileNo(phoneNo, fromTime, endTime, smsType);

            //验证验证码是否可用
            if (validCount >= count)
            {
                return new ResultPacket(true, "8806", "当日发送验证码已达上限，请明日再试");//验证码发送次数过多
            }

            return new ResultPacket();
        }
        /// <summary>
        /// A null picCode skips the image check; this is the path the enum overload uses. A
        /// non-null picCode needs HttpContext.Current with a session. It is compared
        /// case-insensitively, and the session value is cleared only after a match, so a matched
        /// image code cannot be reused.
        /// </summary>
        public static ResultPacket MakeSMSCodeAndSend(string mobileNo, byte smsType, string picCode)
        {
            //App 请求（picCode 为 null）不做图片验证码验证
            if (picCode != null)
            {
                if (HttpContext.Current.Session["dt_session_code"] == null || picCode.ToLower() != HttpContext.Current.Session["dt_session_code"].ToString().ToLower())
                {
                    return new ResultPacket(true, "8903", "图片验证码错误");
                }
                HttpContext.Current.Session["dt_session_code"] = null;

            }

            //有效时间内不允许请求验证码
            int secondCount = int.Parse(ConfigurationManager.AppSettings["SMS_CodeSeperateTimes"]);
            // For example, SMS_CodeSeperateTimes 60 means a code of this type found for the number
            // within the last 60 seconds blocks a new one with 8804. Unlike the limits below, a
            // missing setting throws here.
            DateTime getTime = DateTime.Now.AddSeconds(-secondCount);

            LANVAREX_SMSCode entity = null;
            //获取改类型的验证码
            entity = new LANVAREX_SMSCodeDAL().GetObjectByTradeTypeAndMemID(smsType, mobileNo, getTime);

            if (entity != null)
            {
                return new ResultPacket(true, "8804", "验证码请求太频繁，请稍后再试");
            }

            //一个小时或一天允许发送验证码次数
            ResultPacket pack = CheckValidTotalCount(mobileNo, smsType);
            // An hourly-limit failure is replaced with the same 8803 code and message; the daily
            // failure is returned as produced.
            if (pack.IsError)
            {
                return new ResultPacket(true, "8803", "验证码发送太频繁，请1小时后再试");//验证码发送次数过多
            }

            pack = CheckValidDayTotalCount(mobileNo, smsType);
            if (pack.IsError)
            {
                return pack;
            }

            int num = RandHelper.Next(1, 1000000);//生成验证码

            // D6 left-pads with zeros, so 4217 becomes "004217"; every code has six digits.
            string validCode = num.ToString("D6");

            //将生成的验证码保存到数据库
            LANVAREX_SMSCode jyhsmscode = new LANVAREX_SMSCode();
            jyhsmscode.MobileNo = mobileNo;
            jyhsmscode.VerifyCode = validCode;
            jyhsmscode.TradeType = smsType;
            // The stored code expires 20 minutes after creation, which CheckValidCode enforces
            // separately from its INI lookup window.
            jyhsmscode.ExpireTime = DateTime.Now.AddMinutes(20);
            int reuslt = new LANVAREX_SMSCodeDAL().Insert(jyhsmscode);

            // If the insert reports no rows, no SMS is sent, so the user never receives a code
            // that was not stored.
            if (reuslt < 1)
            {
                return new ResultPacket(true, "99", "获取验证码失败");
            }

            string content = "";

            // The message text includes the Chinese display name of the trade type from
            // EnumHelper, followed by the code and a warning not to share it.
            content = string.Format("本次{0}的验证码是:", EnumHelper.GetEnumCNNameFromEnum(typeof(LANVAREX_SMSCode.EnumSMSTradeType), smsType));
            content += validCode;
            content += "，请您尽快完成验证，勿将验证码泄露给他人！";
            //发送短信
            return new SMSBll().SendSmsByPhone(mobileNo, content);

        }


        /// <summary>
        /// Passes null as picCode, so no image-code check is done.
        /// </summary>
        public static ResultPacket MakeSMSCodeAndSend(string mobileNo, LANVAREX_SMSCode.EnumSMSTradeType smsType)
        {
            return MakeSMSCodeAndSend(mobileNo, (byte)smsType, null);
        }
    }
}
