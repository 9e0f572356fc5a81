/*
 * Sends a WeiXin message through the gateway, signing every request value instead of a fixed field
 * list. It overrides GetRequestSignString so the base's merchantid-and-tradetype prefix is not
 * added, and it keeps the base parameter checks unchanged. DealProcess has nothing to do after an
 * accepted reply and returns a default packet.
 */
using System;
using System.Linq;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.EntityFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// 微信消息发送API
    /// </summary>
    public class SendWeiXinAPI : SMSRequestBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tradetype"></param>
        public SendWeiXinAPI(string tradetype, string Sender, string receivers, string message, string expiretime, string maxsendcount, string wxtype, string tradekeyid, string channelid, string isfixtime, string fixtime, string TradeCode)
            : base(tradetype)
        {
            _requestList.Add("sender", Sender);
            _requestList.Add("receivers", receivers);
            _requestList.Add("message", message);
            _requestList.Add("expiretime", expiretime);
            _requestList.Add("maxsendcount", maxsendcount);
            _requestList.Add("wxtype", wxtype);
            _requestList.Add("tradekeyid", tradekeyid);
            _requestList.Add("channelid", channelid);
            _requestList.Add("isfixtime", isfixtime);
            _requestList.Add("fixtime", fixtime);
            _requestList.Add("TradeCode", TradeCode);
        }

        protected override string GetRequestSignatureSrc()
        {
            string[] strList = new string[_requestList.Keys.Length];
            for (int i = 0; i < _requestList.Keys.Length; i++)
            {
                // Any key spelled "mac", in any case, gets an empty slot, so a mac already in the
                // list is left out of its own input. All other values are trimmed.
                if (_requestList.Keys[i].ToLower() != "mac") strList[i] = _requestList[_requestList.Keys[i]].Trim();
                else strList[i] = "";
            }

            // The values, not the keys, are sorted with the default culture-sensitive string
            // comparer and joined with no separator. For example, values "b" and "a" give "ab", so
            // the order in which the constructor adds fields does not affect the mac.
            var q = from s in strList orderby s select s;
            return string.Join("", q);
        }

        protected override string GetRequestSignString()
        {
            return GetRequestSignatureSrc();
        }
        protected override ResultPacket DealProcess()
        {
            return new ResultPacket();
        }
    }
}
