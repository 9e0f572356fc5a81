/*
 * Supports WeChat JS-SDK pages with a bind lookup by openid, two SHA1 signature builders and
 * retrieval of jsapi or card tickets. GetJsApiTicket first reads a cached ticket JSON from a file
 * path configured in the INI file. It asks the message gateway, through
 * getJsApiTicketFromMessageGateway, only when that file is empty, unparsable or expired, and the
 * gateway method writes the fresh ticket back to the same file. getJsApiTicketByAccess_token is a
 * separate path that calls the ticket URL directly and caches nothing. All members are static, so
 * the bind DAL field is shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.EntityFacade.Json;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.BusinessLayer.WxJsApi
{
    /// <summary>
    /// 微信JsApi 的数据处理类
    /// </summary>
    public class WxJsApiData
    {
        //绑定管理业务类
        private static LANVAREX_Phone_MivovexBindDAL binddal = new LANVAREX_Phone_MivovexBindDAL();

        /// <summary>
        /// 根据openID 查询绑定对象
        /// </summary>
        /// <param name="openid"></param>
        /// <returns></returns>
        public static LANVAREX_Phone_MivovexBind GetBindByOpenid(string openid)
        {
            // The WeChat account type is passed together with the openid.
            return binddal.GetModel(openid, EnumAccountType.微信);
        }


        /// <summary>
        /// 获取签名
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static string getSign(WX_JSAPI_Config c)
        {
            string str;
            // The keys are written in a fixed order that is already ASCII ascending, so no sorting
            // step is needed. Values are inserted as they are, without URL encoding.
            str = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}",
                c.ticket, c.nonceStr, c.timestamp, c.url);
            return DESHelper.SHA1_Hash(str);
        }

        /// <summary>
        /// 获取签名
        /// </summary>
        /// <param name="cardid"></param>
        /// <param name="wx_jsapi_ticket_response"></param>
        /// <param name="wx_jsapi_cardext"></param>
        /// <returns></returns>
        public static string getSign(string cardid, WX_JSAPI_Ticket_Response wx_jsapi_ticket_response, WX_JSAPI_cardExt wx_jsapi_cardext)
        {
            // Unlike the jsapi signature, this one sorts the values rather than keys, using
            // ordinal comparison. A null code, openid, timestamp or nonce_str becomes an empty
            // string, so it sorts first and adds nothing to the joined text. The ticket is
            // trimmed, so a null ticket throws.
            var list = new[] { cardid, wx_jsapi_ticket_response.ticket.Trim(), wx_jsapi_cardext.code ?? "", wx_jsapi_cardext.openid ?? "", 
                wx_jsapi_cardext.timestamp ?? "",wx_jsapi_cardext.nonce_str ?? ""}.OrderBy(s => s, StringComparer.Ordinal);
            string str;
            // The values are joined with no separator, for example "b" and "a" give "ab".
            str = string.Join("", list);
            // With "SHA1" this returns the hash as uppercase hexadecimal text.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "SHA1");
        }

        /// <summary>
        /// 将字典按值倒序排列并拼接各值
        /// </summary>
        /// <param name="dic"></param>
        public static string DictonarySortByValue(Dictionary<string, string> dic)
        {
            string result = "";
            // This uses the default string comparer, not the ordinal one used above. For example
            // {x:"a", y:"c", z:"b"} yields "cba", and an empty dictionary yields "".
            var dicSort = from objDic in dic orderby objDic.Value descending select objDic;
            foreach (KeyValuePair<string, string> kvp in dicSort)
                result += kvp.Value;
            return result;
        }

        /// <summary>
        /// 通过access_token换取JSAPI的ticket
        /// </summary>
        public static WX_JSAPI_Ticket_Response getJsApiTicketByAccess_token(string access_token)
        {


            #region 调用JsAPI的getticket会返回凭证给前端，并用以计算签名，签名计算公式如下：
            //参与签名的字段包括noncestr（随机字符串）, 有效的jsapi_ticket, timestamp（时间戳）, url（当前网页的URL，-#及其后面部分）
            //获取时间戳、生成随机串、jsapi_ticket进行第1步签名
            //签名用的noncestr和timestamp必须与wx.config中的nonceStr和timestamp相同
            //对所有待签名参数按照字段名的ASCII 码从小到大排序（字典序）后，使用URL键值对的格式（即key1=value1&key2=value2…）拼接成字符串
            #endregion


            //根据配置文件中的微信API Get Ticket URL 获取ticket
            string url = INITools.GetIniKeyValue("WeiXin", "JsAPIGetTicketURL");
            // The configured URL template carries a $accessToken placeholder. A null token throws
            // here, before the try block.
            url = url.Replace("$accessToken", access_token.Trim());
            // Exceptions from the HTTP call are not caught. Only the JSON conversion below is
            // guarded.
            string content = Utils.GetPageContent(url, "", Encoding.UTF8.WebName, "GET", true);
            try
            {
                //转换成对象
                WX_JSAPI_Ticket_Response wx_jsapi_ticket_response = new WX_JSAPI_Ticket_Response();
                // The result is cast with as, so a conversion that yields another type gives null
                // rather than an exception.
                wx_jsapi_ticket_response = JsonHelper.FromJsonString(wx_jsapi_ticket_response, content) as WX_JSAPI_Ticket_Response;
                return wx_jsapi_ticket_response;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 从消息网关中获取JSAPI所需的凭证，并存储到文件
        /// </summary>
        /// <returns></returns>
        public static WX_JSAPI_Ticket_Response getJsApiTicketFromMessageGateway(string tradecode, string s_ticket_path)
        {
            WX_JSAPI_Ticket_Response wx_jsapi_ticket_response = new WX_JSAPI_Ticket_Response();
            //向消息网关获取凭证
            string fromID = "SendWX";//客户端标识
            string merchantID = INITools.GetIniKeyValue("MessageGateWay", "MerchantID");//商户编号
            string sender = "sender";//发送渠道
            string receivers = "receivers";//接收者号码，微信传openid
            string message = "message";//短信内容，微信传ticket类型  wx_card 或者 jsapi
            // The task time is set one day ahead, while tradeTime below is the current time.
            string taskTime = DateTime.Now.AddDays(1).ToString("yyyyMMddHHmmss");//发送时间
            string sendType = "1";
            string obj = "JSAPI";
            string tradeKeyId = "tradekeyid";//交易监控唯一标识,唯一标识网关下发的交易  测试环境和正式环境中复用标识不能出现相同的情况
            string chnId = INITools.GetIniKeyValue("MessageGateWay", "ChnID"); //不同环境下区分不同家的商户用  
            string isHandleTask = "0"; //传 0
            string tradeTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // tradecode is the only argument that varies with the ticket kind. Every other value
            // is fixed or read from the INI file.
            ResultPacket rp = SMSBll.SendWXAPI(
                fromID, sender, receivers, message, taskTime, sendType, obj, tradeKeyId, chnId, isHandleTask, tradeTime, tradecode);

            // On failure the cache file is left untouched, so the next call tries the gateway
            // again.
            if (rp.IsError)
            {
                //向消息网关获取失败
                return null;
            }
            // The returned packet only signals success. The ticket JSON is read from the
            // Description of SMSBll.Response.
            rp = SMSBll.Response;
                     
            //消息网关返回的报文转换为对象, 存储
            try
            { 
                wx_jsapi_ticket_response = JsonHelper.FromJsonString(wx_jsapi_ticket_response, rp.Description) as WX_JSAPI_Ticket_Response;
            }
            catch (Exception)
            {
                return null;
            }
            //将对象输出到硬盘
            string ticket_json = JsonHelper.ToJsonString(wx_jsapi_ticket_response);
            // The object is re-serialized and overwrites the cache in UTF-8. GetJsApiTicket later
            // reads its ticket_time and expires_in back from this file.
            FileHelper.OverWriteEncodeFile(s_ticket_path, ticket_json, "utf-8");
            return wx_jsapi_ticket_response;

        }

        /// <summary>
        /// 获得微信Jsapi_Ticket
        /// </summary>
        /// <returns></returns>
        public static WX_JSAPI_Ticket_Response GetJsApiTicket()
        {
            // The parameterless overload always asks for the jsapi ticket.
            return GetJsApiTicket("jsapi");
        }

        /// <summary>
        /// 获得微信Jsapi_Ticket
        /// type 为JSAPI为获得使用的Ticket type 为 wx_card为获得VIP卡的Ticket
        /// </summary>
        /// <returns></returns>
        public static WX_JSAPI_Ticket_Response GetJsApiTicket(string tickettype)
        {
            string Ticket_Path = "";
            string tradecode = "";
            string ticket_json = "";
            WX_JSAPI_Ticket_Response wx_jsapi_ticket_response = new WX_JSAPI_Ticket_Response();
            // Any other tickettype leaves both the path and the trade code empty.
            switch (tickettype)
            {
                case "jsapi":
                    Ticket_Path = INITools.GetIniKeyValue("WeiXin", "JsAPITicketPatch");
                    tradecode = "Wx_JsApi_ticket";
                    break;
                case "wx_card":
                    Ticket_Path = INITools.GetIniKeyValue("WeiXin", "JsAPICardTicketPatch");
                    tradecode = "Wx_JsApi_Card_ticket";
                    break;
            }
            #region 从WEB端读取JSAPI Ticket
            ticket_json = FileHelper.readFile(Ticket_Path, "utf-8");
            // An empty cache means no ticket is stored yet, so a new one is fetched and saved.
            if (ticket_json == "")
            { //从消息网关中获得Ticket，并存储
                wx_jsapi_ticket_response = getJsApiTicketFromMessageGateway(tradecode, Ticket_Path);
            }
            else
            {

                try
                {//读取存储文件中的对象
                    // The ticket counts as expired once the current time reaches ticket_time plus
                    // expires_in seconds. For example, 10:00:00 with 7200 triggers a refetch from
                    // 12:00:00 on. A null parse result throws in that check and is handled by the
                    // catch below.
                    wx_jsapi_ticket_response = JsonHelper.FromJsonString(wx_jsapi_ticket_response, ticket_json) as WX_JSAPI_Ticket_Response;
                    //判断是否有效 是否有效的其中一种标志
                    if (DateTime.Now >= wx_jsapi_ticket_response.ticket_time.AddSeconds(wx_jsapi_ticket_response.expires_in))
                    {
                        //从消息网关中获得Ticket，并存储
                        wx_jsapi_ticket_response = getJsApiTicketFromMessageGateway(tradecode, Ticket_Path);
                    }
                }
                catch (Exception)
                {
                    // A corrupt cache file is replaced by a ticket fetched anew from the gateway.
                    wx_jsapi_ticket_response = getJsApiTicketFromMessageGateway(tradecode, Ticket_Path);
                }
            }
            #endregion
            // This can be null when the gateway call or its parsing fails.
            return wx_jsapi_ticket_response;
        }
    }
}
