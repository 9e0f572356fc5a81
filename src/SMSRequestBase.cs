/*
 * Builds, signs, sends and logs one request to a messaging gateway, and is the base for the mail,
 * text and WeiXin senders. The constructor fills _requestList with the merchant number from
 * configuration, the trade type, a generated serial number and the current time, and subclasses
 * add their own fields after that. Execute then works in a fixed order: check parameters, append
 * an MD5 "mac" over the sign string plus the configured key, write a log row, POST the query
 * string, parse the reply into _responseList, and update that same log row with the outcome.
 * Subclasses supply the signed fields through GetRequestSignatureSrc and the post-reply step
 * through DealProcess.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Net;
using System.Configuration;
using System.Runtime.Serialization.Json;
using LitJson;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using System.Data;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// 短信网关请求数据基本类
    /// </summary>
    [Serializable]
    public abstract class SMSRequestBase
    {
        /// <summary>
        /// Shared by every instance of every subclass, and only read or changed inside the lock on
        /// privateObjectLock in CreateRequestSerialNo.
        /// </summary>
        private static uint _serial = 0;
        private static object privateObjectLock = new object();
        private string _merchantid;
        /// <summary>
        /// 平台商户号
        /// </summary>
        public string MerchantID
        {
            set { _merchantid = value; }
            get { return _merchantid; }
        }
        private string _tradetype;
        /// <summary>
        /// 请求类型
        /// </summary>
        public string Tradetype
        {
            set { _tradetype = value; }
            get { return _tradetype; }
        }
        private string _orderno;
        /// <summary>
        /// 请求序列号
        /// </summary>
        public string OrderNo
        {
            set { _orderno = value; }
            get { return _orderno; }
        }
        private string _tradetime = DateTime.Now.ToString("yyyyMMddHHmmss");
        /// <summary>
        /// 交易时间
        /// </summary>
        public string TradeTime
        {
            set { _tradetime = value; }
            get { return _tradetime; }
        }
        private string _sender;
        /// <summary>
        /// 发送人
        /// </summary>
        public string Sender
        {
            set { _sender = value; }
            get { return _sender; }
        }
        /// <summary>
        /// 成功后请求返回值
        /// </summary>
        public ResultPacket Response { get; set; }

        /// <summary>
        /// Holds every outgoing field by name. The verify methods, the signature and the query
        /// string all read from this list, so a value must be added here to be checked, signed or
        /// sent.
        /// </summary>
        protected RequestCollection _requestList = new RequestCollection("utf-8");//http请求堆栈
        const string _transtype = "POST";
        /// <summary>
        /// Filled by SendPost from the reply text. Its resultcode and resultmessage entries become
        /// the ResultPacket returned there.
        /// </summary>
        public RequestCollection _responseList = new RequestCollection("gb2312");
        /// <summary>
        /// Appended to the sign string before hashing, and never added to the request itself.
        /// </summary>
        string _smskey = ConfigurationManager.AppSettings["SMS_MD5Key"];
        protected string _commandURL = ConfigurationManager.AppSettings["SMS_APIUrl"];
        /// <summary>
        /// Set by WriteSendLog from the inserted row's ID and read by UpdateSendLog, so each update
        /// goes to the row this instance wrote.
        /// </summary>
        protected int _sendLogID;
        const string _transencode = "utf-8";
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tradetype"></param>
        public SMSRequestBase(string tradetype)
        {
            _tradetype = tradetype;
            // Must run before the merchantid entry is added below, because it is what sets
            // _merchantid. The four entries added here are the ones VerifyParamsToServer checks.
            ReadConfigFile();
            // The same serial number is sent as orderno and stored as RequestSerialNo in the log
            // row.
            _orderno = CreateRequestSerialNo("SMS");

            _tradetime = DateTime.Now.ToString("yyyyMMddHHmmss");
            _requestList.Add("merchantid", _merchantid);
            _requestList.Add("tradetype", tradetype);//业务类型
            _requestList.Add("orderno", _orderno);
            _requestList.Add("tradetime", _tradetime);
        }
        private void ReadConfigFile()
        {
            try
            {
                // A missing key leaves _merchantid null, which VerifyParamsToServer later reports
                // as an empty merchant number.
                _merchantid = System.Configuration.ConfigurationManager.AppSettings["SMS_MerchantID"];
                Response = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 在发送请求之前处理的业务
        /// </summary>
        /// <returns></returns>
        protected virtual ResultPacket DoBusinessBeforeSend()
        {
            return new ResultPacket();
        }
        /// <summary>
        /// 写入请求日志
        /// </summary>
        /// <param name="data">请求数据</param>
        public virtual void WriteSendLog(string data)
        {
            SYS_SMSSendLog log = new SYS_SMSSendLog();
            // Only these three trade types get a numeric code. Any other value leaves TradeType as
            // the new log object had it.
            switch (_tradetype)
            {
                case "sendmessage":
                    log.TradeType = 1;
                    break;
                case "sendemail":
                    log.TradeType = 2;
                    break;
                case "sendwx":
                    log.TradeType = 3;
                    break;
            }
            log.Data = data;
            log.LocalIP = Utils.GetLocalIP();
            log.RequestSerialNo = _orderno;
            log.DateTime = DateTime.Now;
            SYS_SMSSendLogDAL dal = new SYS_SMSSendLogDAL();
            dal.Insert(log);
            // UpdateSendLog depends on this value, so WriteSendLog must be called before any
            // UpdateSendLog for the same request.
            _sendLogID = log.ID;
        }

        /// <summary>
        /// 更新请求的返回日志
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        public virtual void UpdateSendLog(string data, ResultPacket result)
        {
            // Only the ID and the reply fields are set on this object. The row to change is chosen
            // by _sendLogID.
            SYS_SMSSendLog log = new SYS_SMSSendLog();
            log.ID = _sendLogID;
            log.ResponseData = data;
            log.ResultCode = result.ResultCode;
            log.ResultMessage = result.Description;
            log.ReturnTime = DateTime.Now;
            new SYS_SMSSendLogDAL().Update(log);
        }
        /// <summary>
        /// 创建和生成请求序列号
        /// </summary>
        /// <param name="preStr"></param>
        /// <returns></returns>
        protected virtual string CreateRequestSerialNo(string preStr)
        {
            string returnValue = string.Empty;
            lock (privateObjectLock)
            {
                // The counter runs from 1 to 9999 and then wraps. From 9999 the increment gives
                // 10000, which is reset to 0 and formatted as "0000". The time part only has
                // one-second resolution, so two numbers made in the same second by this process
                // match only after 10000 calls.
                _serial++;
                if (_serial > 9999)
                {
                    _serial = 0;
                }
                // The result is the prefix, the local time as yyyyMMddHHmmss and the counter
                // padded to four digits. With prefix "SMS" and counter 7, the value ends in "0007"
                // and is 21 characters long.
                returnValue = preStr + DateTime.Now.ToString("yyyyMMddHHmmss") + _serial.ToString("D4");
                return returnValue;
            }
        }
        /// <summary>
        /// 验证发起请求的服务器参数
        /// </summary>
        /// <returns></returns>
        public virtual ResultPacket VerifyParamsToServer()
        {
            try
            {
                // The checks stop at the first empty field and return code "99" with its message.
                // A default packet means all four passed.
                if (string.IsNullOrEmpty(_requestList["merchantid"]))
                    return new ResultPacket(true, "99", "平台商户号不能为空");
                if (string.IsNullOrEmpty(_requestList["tradetype"]))
                    return new ResultPacket(true, "99", "请求类型不能为空或者请求类型不正确");
                if (string.IsNullOrEmpty(_requestList["orderno"]))
                    return new ResultPacket(true, "99", "请求序列号不能为空");
                if (string.IsNullOrEmpty(_requestList["tradetime"]))
                {
                    return new ResultPacket(true, "99", "交易时间不能为空");
                }
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.ToString());
            }
        }
        /// <summary>
        /// 验证发送短信的服务器返回的参数
        /// </summary>
        /// <returns></returns>
        public virtual ResultPacket VerifyParamsFromServer()
        {
            try
            {
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.ToString());
            }
        }
        /// <summary>
        /// 得到原始值的签名字符串
        /// </summary>
        /// <returns></returns>
        protected virtual string GetRequestSignString()
        {
            try
            {
                // The signed text starts with the merchant number and trade type, joined with no
                // separator, and the subclass part follows. Any exception yields an empty string,
                // which Execute still hashes with the key.
                string sb = this.GetListByParams(_requestList, "merchantid", "tradetype");
                sb += GetRequestSignatureSrc();
                return sb;
            }
            catch { return ""; }
        }
        /// <summary>
        /// 得到子类待签名的字符串
        /// </summary>
        /// <returns></returns>
        protected abstract string GetRequestSignatureSrc();
        /// <summary>
        /// 获得签名所使用的原始值
        /// </summary>
        /// <param name="list"></param>
        /// <param name="args"></param>
        protected string GetListByParams(RequestCollection list, params string[] args)
        {
            string[] param = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // A missing or null entry adds an empty string, and values are joined in argument
                // order with no delimiter. For values "A", null and "C" the result is "AC".
                param[i] = list.GetString(args[i]) == null ? "" : (list.GetString(args[i]).ToString());
            }
            return string.Concat(param);
        }
        /// <summary>
        /// 获取本地ip地址。
        /// </summary>
        /// <returns></returns>
        protected static string GetIpAddress()
        {
            IPHostEntry ipEntry = Dns.Resolve(Dns.GetHostName());
            IPAddress[] address = ipEntry.AddressList;
            // Takes the first address the DNS lookup returns. An empty address list makes this
            // index throw.
            IPAddress ipAddress = address[0];//返回本机IP
            return ipAddress.ToString();
        }
        /// <summary>
        /// 执行验证签名，并且发送请求，处理返回数据，并处理业务逻辑
        /// </summary>
        /// <returns></returns>
        public virtual ResultPacket Execute()
        {
            ResultPacket result = new ResultPacket(true);
            // Any failure here returns before the mac is added or any log row is written.
            result = this.VerifyParamsToServer();//验证发受服务器参数
            if (result.IsError) return result;

            // The mac is the MD5 of the sign string with _smskey appended. It is added after
            // verification, so the subclass fields already in the list are covered.
            _requestList.Add("mac", DESHelper.ComputeMD5Hash(this.GetRequestSignString() + _smskey));

            string queryString = _requestList.ToQueryString();//将所有请求的参数值按规则转成字符串
            // The log row is written before sending so that every later branch can update it
            // through _sendLogID.
            WriteSendLog(queryString); //写请求参数值

            string postResult = string.Empty;

            try
            {
                string errMsg;
                result = SendPost(queryString, out postResult, out errMsg);
                // Response keeps the packet from SendPost, not the one DealProcess returns later.
                Response = result;
            }
            catch (Exception ex)//发送请求异常
            {
                result.IsError = true;
                result.ResultCode = "99";
                result.Description = ex.ToString();
                // The exception text is cut to its first 200 characters before it is stored as the
                // response data.
                UpdateSendLog(ex.ToString().Length > 200 ? ex.ToString().Substring(0, 200) : ex.ToString(), result);//更新日志
                return result;
            }

            // A gateway error, or a result code outside the accepted set, ends here with the raw
            // reply saved in the log.
            if (result.IsError)
            {
                UpdateSendLog(postResult, result);
                return result;
            }

            //验证服务器返回的参数 
            result = this.VerifyParamsFromServer();
            if (result.IsError)
            {
                UpdateSendLog(postResult, result);
                return result;
            }
            else
            {
                result = this.DealProcess();

                if (result.IsError)
                {
                    UpdateSendLog(postResult, result);
                    // The description is replaced only after the log update. The log keeps
                    // DealProcess's message, while the caller sees the fixed text.
                    result.Description = "处理失败";
                    return result;
                }
                else
                {
                    UpdateSendLog(postResult, result);
                    result.Description = "处理成功";
                    return result;
                }
            }

        }

        /// <summary>
        /// 发送http  post
        /// </summary>
        /// <param name="sendString"></param>
        /// <param name="postResult"></param>
        /// <param name="errMsg">发送失败返回的错误提示</param>
        /// <returns></returns>
        private ResultPacket SendPost(string sendString, out string postResult, out string errMsg)
        {
            postResult = string.Empty;
            errMsg = string.Empty;
            try
            {
                int TimeOut = 40;
                // TryParse sets TimeOut to 0 when the setting is missing or not a number, so 40
                // has to be assigned again.
                if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["SMS_SendTimeOut"], out TimeOut)) TimeOut = 40;
                postResult = Utils.GetPageContent(_commandURL, sendString, _transencode, _transtype, false, TimeOut, ref errMsg);
                // A reply of "-1" is taken as a transport failure, with the reason in errMsg.
                if (postResult == "-1")
                {
                    return new ResultPacket(true, "99", "发送请求异常:" + errMsg);
                }
                if (string.IsNullOrEmpty(postResult))
                {
                    return new ResultPacket(true, "99", "返回信息错误");
                }
                _responseList.ToCollectionList(postResult);
                bool IsError = false;
                // Codes "00", "50" and "0" count as success. Any other value of resultcode makes
                // the packet an error.
                if ((_responseList["resultcode"] != "00")&&(_responseList["resultcode"] != "50")&&(_responseList["resultcode"] != "0"))
                {
                    IsError = true;
                }
                return new ResultPacket(IsError, _responseList["resultcode"], _responseList["resultmessage"]);
            }
            catch (Exception ex)
            {
                // Both the exception text and its stack trace go into the description.
                return new ResultPacket(true, "99", ex.ToString()+ex.StackTrace);
            }
        }

        /// <summary>
        /// 处理返回的响应数据
        /// </summary>
        /// <returns></returns>
        protected abstract ResultPacket DealProcess();
    }
}
