/*
 * Sends an e-mail through the gateway by adding the mail fields to the base request and naming
 * which of them are signed. The constructor passes only the trade type to the base and puts its
 * other arguments straight into _requestList. The properties below are separate storage and do not
 * feed the request. The base Execute calls the overrides here for the extra checks, the signed
 * text and the post-reply step.
 */
using System;
using System.Web;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.EntityFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// 发送邮件接口
    /// </summary>
    public class SendMailAPI : SMSRequestBase 
    {
        private string _receivers;
        /// <summary>
        /// 接收人邮箱号码，多个接受人用逗号隔开
        /// </summary>
        public string Receivers
        {
            set { _receivers = value; }
            get { return _receivers; }
        }

        private string _message;
        /// <summary>
        /// Email内容
        /// </summary>
        public string Message
        {
            set { _message = value; }
            get { return _message; }
        }

        private string _expiretime;
        /// <summary>
        /// 过期时间
        /// </summary>
        public string ExpireTime
        {
            set { _expiretime = value; }
            get { return _expiretime; }
        }

        private int _maxsendcount;
        /// <summary>
        /// 最大重发次数
        /// </summary>
        public int MaxSendCount
        {
            set { _maxsendcount = value; }
            get { return _maxsendcount; }
        }

        private string _smssign;
        /// <summary>
        /// 短信签名
        /// </summary>
        public string SMSSign
        {
            set { _smssign = value; }
            get { return _smssign; }
        }

        private string _tradekeyid;
        /// <summary>
        /// 交易唯一标识
        /// </summary>
        public string TradeKeyID
        {
            set { _tradekeyid = value; }
            get { return _tradekeyid; }
        }

        private int _smstype;
        /// <summary>
        /// 短信类型
        /// </summary>
        public int SMSType
        {
            set { _smstype = value; }
            get { return _smstype; }
        }

        private int _channelid;
        /// <summary>
        /// 通道号
        /// </summary>
        public int ChannelID
        {
            set { _channelid = value; }
            get { return _channelid; }
        }

        private int _isfixtime;
        /// <summary>
        /// 是否定时
        /// </summary>
        public int IsFixTime
        {
            set { _isfixtime = value; }
            get { return _isfixtime; }
        }
        private string _fixtime;//发送时间数据格式为：yyyyMMddHHmmss长度为14

        /// <summary>
        /// 定时发送时间
        /// </summary>
        public string FixTime
        {
            set { _fixtime = value; }
            get { return _fixtime; }
        }  

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sender">发送人</param>
        /// <param name="receivers">接收地邮箱</param>
        /// <param name="message">发送内容</param>
        /// <param name="expiretime">过去时间</param>
        /// <param name="maxsendcount">最大发送次数</param>
        /// <param name="emailtype">发送类别</param>
        /// <param name="isfixtime">是否定时发送（0、立即发送 1、定时发送）</param>
        /// <param name="fixtime">定时发送时间 要求格式：yyyyMMddHHmmss 长度14</param>
        /// <param name="tradetype">请求类型</param>
        /// <param name="merchantid">平台商户号</param>
        /// <param name="orderno">请求序列号</param>
        public SendMailAPI(string sender, string receivers, string message,string expiretime, int maxsendcount,
             int emailtype, int isfixtime, string fixtime, string tradetype, string merchantid, string orderno, string mailsubject, int tasklevel)
            : base(tradetype)
        {
            // These keys follow the base entries in _requestList. The verify and signature methods
            // read them back by these exact names, so renaming a key here means renaming it there
            // too.
            _requestList.Add("sender", sender);
            _requestList.Add("receivers", receivers);
            _requestList.Add("message", message);
            _requestList.Add("mailsubject", mailsubject);
            _requestList.Add("maxsendcount", maxsendcount);
            _requestList.Add("expiretime", expiretime);
            _requestList.Add("emailtype", emailtype);
            _requestList.Add("tasklevel",tasklevel);
            _requestList.Add("isfixtime", isfixtime);
            _requestList.Add("fixtime", fixtime);

        }
        /// <summary>
        /// 验证请求参数
        /// </summary>
        /// <returns></returns>
        public override ResultPacket VerifyParamsToServer()
        {
            // The base checks run first, so a missing merchant number is reported before an empty
            // receiver list.
            ResultPacket vp = base.VerifyParamsToServer();
            if (vp.IsError) return vp;
            try
            {
                // Both checks read the list rather than the Receivers and Message properties, so
                // only the constructor arguments are validated.
                if (string.IsNullOrEmpty(_requestList["receivers"]))
                    return new ResultPacket(true, "99", "短信接收人不能为空");
                if (string.IsNullOrEmpty(_requestList["message"]))
                    return new ResultPacket(true, "99", "短信内容不能为空");
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.ToString());
            }

        }
        protected override string GetRequestSignatureSrc()
        {
            // These values are appended to the base's merchantid and tradetype to form the signed
            // text. The order of the names fixes the order of the values, so reordering them
            // changes the mac. mailsubject, maxsendcount and tasklevel are sent but are not among
            // the signed fields.
            return GetListByParams(_requestList,"orderno", "tradetime", "sender", "receivers", "message", "expiretime", "emailtype", "isfixtime", "fixtime");

        }
        protected override ResultPacket DealProcess()
        {
            // Returns a default packet, the same value the verify methods use for success. Execute
            // logs it and then reports its own success text.
            return new ResultPacket();
        }
    }
}
