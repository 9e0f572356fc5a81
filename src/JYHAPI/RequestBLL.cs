/*
 * Sends calls to a remote API through WEBRequestCommon in three ways: a direct client call that,
 * after a successful login or registration, copies the returned token and user fields into the
 * ASP.NET session; a timer-driven replay of queued send-list records from the database; and a
 * refresh of static configuration entries whose responses are written out as .js files.
 * InitRequest_ApiSendList feeds the queue by inserting one record per user and coupon, then sends
 * a UDP command. The session keys UserToken and UserName connect these paths: the login path
 * writes them, and Request_Common and InitRequest_ApiSendList read them.
 */
using System;
using System.Collections.Generic;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.EntityFacade.Json;
using System.Web.Configuration;
using System.Configuration;
using com.alrato.zalrilor.EntityFacade;
using System.Threading;
using com.alrato.zalrilor.QueryFacade;
using LitJson;
using System.Collections;



namespace com.alrato.zalrilor.BusinessLayer.JYHAPI
{
    public class RequestBLL
    {
        /// <summary>
        /// 接口调用，C端调用
        /// </summary>
        /// <param name="apiTarget"></param>
        /// <param name="apiInput"></param>
        /// <param name="apiToken"></param>
        /// <param name="ResponseStr"></param>
        /// <returns></returns>
        public static ResultPacket Request_Common(string apiTarget, string apiInput, string apiToken, out string ResponseStr)
        {
            ResponseStr = "";
            try
            {
                ResultPacket resp = new ResultPacket();

                WEBRequestCommon req = new WEBRequestCommon();
                req.Tradetype = (int)enumTradeType.排队快购;
                req.API_Target = apiTarget;
                req.API_Input = apiInput;
                // The apiToken argument only acts as a switch. The token actually sent is the
                // session's UserToken. If the session holds none, API_Token stays null and the
                // base class leaves userToken out of the posted fields.
                if (!string.IsNullOrEmpty(apiToken))
                {
                    if (System.Web.HttpContext.Current.Session["UserToken"] != null)
                    {
                        req.API_Token = System.Web.HttpContext.Current.Session["UserToken"].ToString();
                    }
                }
                resp = req.Execute();
                ResponseStr = req.ResponseStr;
                // The session is filled only for these three targets, and only when the response
                // was not an error. Other targets never touch the session.
                if ((apiTarget == "user_login" || apiTarget == "user_register" || apiTarget == "user_login_security") && !resp.IsError)
                {
                    // There is no guard on userToken or user.phone, so a response without them
                    // throws here, and the outer catch returns code 99. Each field of UserPackage
                    // below has its own catch, so a missing field becomes an empty string instead.
                    JsonData respjson = JsonMapper.ToObject(ResponseStr);
                    // This stores the JsonData node itself, not a string. Readers call ToString()
                    // on it.
                    System.Web.HttpContext.Current.Session["UserToken"] = respjson["userToken"];
                    System.Web.HttpContext.Current.Session["UserName"] = respjson["user"]["phone"];
                    UserPackage user = new UserPackage();
                    try { user.phone = respjson["user"]["phone"].ToString(); }
                    catch { user.phone = ""; }
                    try { user.userCode = respjson["user"]["userCode"].ToString(); }
                    catch { user.userCode = ""; }
                    try { user.headPic = respjson["user"]["headPic"].ToString(); }
                    catch { user.headPic = ""; }
                    try { user.nickName = respjson["user"]["nickName"].ToString(); }
                    catch { user.nickName = ""; }
                    try { user.eMail = respjson["user"]["eMail"].ToString(); }
                    catch { user.eMail = ""; }

                    System.Web.HttpContext.Current.Session["UserMod"] = user;

                    // Runs only after UserToken, UserName and UserMod are in the session.
                    new LoginBLL().BindWxOpenid();
                }
                return resp;
            }
            catch (Exception ex)
            {
                // Any exception becomes an error packet with code 99. ResponseStr stays "" if the
                // failure came before the request finished.
                return new ResultPacket(true, "99", ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when data is a JSON object holding key. Null, arrays and scalar values
        /// all give false.
        /// </summary>
        public static bool JsonDataContainsKey(LitJson.JsonData data, string key)
        {
            bool result = false;
            if (data == null) return result;
            if (!data.IsObject) return result;
            System.Collections.IDictionary dictData = data as System.Collections.IDictionary;
            if (dictData == null) return result;
            if (dictData.Contains(key))
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// API接口提交列表数据  LANVAREX_API_SendList
        /// 定时器调用
        /// </summary>
        /// <param name="recordcount">单次记录条数</param>
        /// <param name="maxfailcount">最大失败次数  --default 5</param>
        /// <returns></returns>
        public static ResultPacket Request_ApiBySendList(int recordcount, int maxfailcount)
        {
            // The DAL selects records whose status is either of the two pending values.
            // recordcount and maxfailcount are passed to it unchanged.
            ResultPacket packet = new ResultPacket();
            LANVAREX_API_SendList.EnumSendStatus[] sendstatus = new LANVAREX_API_SendList.EnumSendStatus[] { LANVAREX_API_SendList.EnumSendStatus.待发送失败, LANVAREX_API_SendList.EnumSendStatus.待发送 };  // 获取发送列表条件


            // Db ， 读取发送列表信息记录
            List<LANVAREX_API_SendList> list = new LANVAREX_API_SendListDAL().GetObjectsList(recordcount, maxfailcount, sendstatus);
            // Example: 3 records where 2 succeed gives "共3条,成功2;失败1" followed by one ID line for
            // the failure.
            packet.Description = string.Format("共{0}条,", list.Count.ToString());
            try
            {
                ResultPacket respPacket = new ResultPacket();
                int sendOk = 0;
                int sendFail = 0;
                string failStr = "";
                foreach (LANVAREX_API_SendList item in list)
                {
                    // The record is marked failed and its SendCount incremented before the call.
                    // The status is switched to success only when the response is not an error,
                    // and both branches persist the record.
                    item.Status = LANVAREX_API_SendList.EnumSendStatus.待发送失败;
                    item.SendCount = item.SendCount + 1;
                    WEBRequestCommon req = new WEBRequestCommon();
                    req.Tradetype = (int)enumTradeType.排队快购;
                    req.API_Target = item.Api_Target;
                    req.API_Input = item.Api_Input;
                    req.API_Token = item.Api_Token;
                    respPacket = req.Execute();
                    item.ResultMessage = string.Format("[{0}][{1}]", respPacket.ResultCode, respPacket.Description);
                    if (!respPacket.IsError)
                    {
                        sendOk++;
                        item.Status = LANVAREX_API_SendList.EnumSendStatus.发送成功;
                        new LANVAREX_API_SendListDAL().UpdateStatus(item);
                    }
                    else
                    {
                        sendFail++;
                        failStr += string.Format("ID[{2}]结果[{0}-{1}]\r\n", respPacket.ResultCode, respPacket.Description, item.ID.ToString());
                        new LANVAREX_API_SendListDAL().UpdateStatus(item);
                    }
                    // SleepTime is read again for every record and is in milliseconds. If it is
                    // missing or not numeric, the parse throws, the exception is swallowed, and
                    // the pause is 1 ms.
                    int sleeptime = 1;
                    try
                    {
                        sleeptime = int.Parse(ConfigurationManager.AppSettings["SleepTime"]);
                    }
                    catch { }
                    Thread.Sleep(sleeptime);
                }
                packet.Description += string.Format("成功{0};失败{1}\r\n{2}", sendOk.ToString(), sendFail.ToString(), failStr);
            }
            catch (Exception ex)
            {
                // An exception inside the loop stops the remaining records and discards the
                // counts. Records already updated keep their new status.
                packet = new ResultPacket(true, "99", "程序异常,原因:" + ex.ToString());
            }
            return packet;
        }

        /// <summary>
        /// Replays every static configuration entry with no user token, stores each result, and
        /// rewrites one script file per entry.
        /// </summary>
        public static ResultPacket Request_ApiForStatic()
        {
            ResultPacket packet = new ResultPacket();
            // 获取静态配置信息
            List<LANVAREX_API_StaticConfig> list = new LANVAREX_API_StaticConfigDAL().GetObjectsList();

            try
            {
                ResultPacket respPacket = new ResultPacket();
                int sendOk = 0;
                int sendFail = 0;
                string failStr = "";
                foreach (LANVAREX_API_StaticConfig item in list)
                {
                    WEBRequestCommon req = new WEBRequestCommon();
                    req.Tradetype = (int)enumTradeType.页面数据;
                    req.API_Target = item.Api_Target;
                    req.API_Input = item.Api_Input;
                    req.API_Token = "";
                    respPacket = req.Execute();
                    if (respPacket.IsError) sendFail++;
                    else sendOk++;
                    // The raw response is stored and written to the file even when the call
                    // failed.
                    item.ResultMessage = req.ResponseStr;
                    item.ResultCode = string.Format("[{0}],[{1}]", respPacket.ResultCode, respPacket.Description);
                    new LANVAREX_API_StaticConfigDAL().UpdateResult(item);
                    // Example: Api_Name "home" produces the file FilePath + "home.js" containing
                    // "var home=" followed by the response text. FilePath is joined directly, so
                    // it needs its own trailing separator.
                    string fileContent = "var " + item.Api_Name + "=" + item.ResultMessage;
                    FileHelper.OverWriteEncodeFile(ConfigurationManager.AppSettings["FilePath"] + item.Api_Name + ".js", fileContent, "utf-8");

                    int sleeptime = 1;
                    try
                    {
                        sleeptime = int.Parse(ConfigurationManager.AppSettings["SleepTime"]);
                    }
                    catch { }
                    Thread.Sleep(sleeptime);
                }
                packet.Description += string.Format("成功{0};失败{1}\r\n{2}", sendOk.ToString(), sendFail.ToString(), failStr);
            }
            catch (Exception ex)
            {
                packet = new ResultPacket(true, "99", "程序异常,原因:" + ex.ToString());
            }
            return packet;
        }

        /// <summary>
        /// 初始化消息发送
        /// </summary>
        /// <returns></returns>
        public ResultPacket InitRequest_ApiSendList(string couponCode, string apiInput, string apiTarget)
        {
            // If the insert returns false, this initial packet is returned unchanged.
            ResultPacket packet = new ResultPacket();
            LANVAREX_API_SendList mod = new LANVAREX_API_SendList();
            try
            {
                // The key combines the session user name and the coupon code, e.g. "userA" and
                // "C01" give "userA_C01". A missing session UserName or UserToken throws, and the
                // catch returns code 99.
                string sendKey = System.Web.HttpContext.Current.Session["UserName"].ToString() + "_" + couponCode;
                mod = new LANVAREX_API_SendListDAL().GetModel(sendKey);
                if (mod == null)
                {
                    mod = new LANVAREX_API_SendList();
                    mod.CreateTime = DateTime.Now;
                    mod.Status = LANVAREX_API_SendList.EnumSendStatus.待发送;
                    mod.Api_Input = apiInput;
                    mod.Api_Target = apiTarget;
                    mod.Api_Token = System.Web.HttpContext.Current.Session["UserToken"].ToString();
                    mod.SendCount = 0;
                    mod.SendKey = sendKey;
                    mod.PhoneNo = System.Web.HttpContext.Current.Session["UserName"].ToString();
                    // The UDP command is sent only after a new record was actually inserted. A bad
                    // UDPServerPort value throws after the record already exists.
                    if (new LANVAREX_API_SendListDAL().Insert(mod))
                    {
                        BaseUDPClient baseudp = new BaseUDPClient();
                        baseudp.Command = (byte)enumUDPCommand.发送API;
                        baseudp.EncryptKey = ConfigurationManager.AppSettings["UDPSecretKey"];
                        baseudp.RemoteIP = ConfigurationManager.AppSettings["UDPServerIP"];
                        baseudp.RemotePort = int.Parse(ConfigurationManager.AppSettings["UDPServerPort"]);
                        baseudp.Execute();
                    }
                }
                else
                {
                    // An existing record with the same key blocks a second insert and returns code
                    // 89.
                    packet = new ResultPacket(true, "89", "记录已存在");
                }
            }
            catch (Exception ex)
            {
                packet = new ResultPacket(true, "99", "程序异常,原因:" + ex.ToString());
            }

            return packet;
        }
    }
}
