/*
 * Runs one inbound API call for every notify type. Execute logs the raw request, validates the
 * common fields, checks an MD5 signature over them, runs the subclass's DealProcess and serializes
 * the reply, updating the log row before each return. Subclasses call the base ValidateDataParms
 * and then read their own apiInput fields. They override DealProcess for the work and DealSendData
 * to shape the JSON, sharing state through the protected fields, chiefly _requestList, _replyMsg
 * and the parsed api_* values.
 */
using System;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Web;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;
using LitJson;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// API接口基类
    /// </summary>
    public abstract class WebNotifyAPIBase
    {
        #region 属性

        private string _version = "1.0";
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Filled in the constructor and written to both the insert and the update of the receive
        /// log.
        /// </summary>
        protected string _requestserialno = "";
        public string Requestserialno
        {
            get { return _requestserialno; }
            set { _requestserialno = value; }
        }

        private EnumAPITradeType _tradetype;
        public EnumAPITradeType Tradetype
        {
            get { return _tradetype; }
            set { _tradetype = value; }
        }

        private string _api_key = "";
        public string Api_Key
        {
            get { return _api_key; }
            set { _api_key = value; }
        }

        private string _api_secret = "";
        public string Api_Secret
        {
            get { return _api_secret; }
            set { _api_secret = value; }
        }

        private string _api_target;
        public string API_Target
        {
            get { return _api_target; }
            set { _api_target = value; }
        }

        private string _api_input;
        public string API_Input
        {
            get { return _api_input; }
            set { _api_input = value; }
        }

        private string _api_token;
        public string API_Token
        {
            get { return _api_token; }
            set { _api_token = value; }
        }

        private string _api_timespan;
        public string API_TimeSpan
        {
            get { return _api_timespan; }
            set { _api_timespan = value; }
        }

        private LANVAREX_API_ReceiveLog.API_Client _api_client;
        public LANVAREX_API_ReceiveLog.API_Client API_Client
        {
            get { return _api_client; }
            set { _api_client = value; }
        }

        #endregion

        protected string _receiveRequestString = "";
        protected string _md5key = string.Empty;
        protected string _aeskey = string.Empty;
        protected RequestCollection _requestList;
        /// <summary>
        /// Row id from WriteReceive; UpdateReceive targets this row, so WriteReceive must run
        /// first.
        /// </summary>
        protected int _intReceiveID;
        protected JsonData _receiveMsg = new JsonData();
        protected JsonData _replyMsg = new JsonData();
        protected RequestCollection _responseList = new RequestCollection("utf-8");

        /// <summary>
        /// Shared by all instances of every subclass and guarded by privateObjectLock, so
        /// concurrent requests in one process get distinct four-digit suffixes until the counter
        /// wraps.
        /// </summary>
        private static uint _serial = 0;
        private static object privateObjectLock = new object();

        public WebNotifyAPIBase(RequestCollection request)
        {
            try
            {
                // Both keys come from appSettings, and _md5key is the last part of the signature
                // source. An exception here is swallowed, leaving later fields at their initial
                // values.
                _aeskey = ConfigurationManager.AppSettings["JYHAES_key"];
                _md5key = ConfigurationManager.AppSettings["JYHMD5_key"];
                _requestList = request;
                _requestserialno = CreateRequestSerialNo("LR");
            }
            catch
            {
            }
        }

        protected abstract ResultPacket DealProcess();

        /// <summary>
        /// 生成请求流水号
        /// </summary>
        protected virtual string CreateRequestSerialNo(string preStr)
        {
            lock (privateObjectLock)
            {
                // The counter is bumped before use and reset once it passes 9999, so it runs 0001
                // up to 9999, then 0000 and on again. With prefix LR the result is LR, fourteen
                // timestamp digits and four counter digits: 20 characters.
                _serial++;
                if (_serial > 9999)
                {
                    _serial = 0;
                }
                string serialNo = preStr + DateTime.Now.ToString("yyyyMMddHHmmss") + _serial.ToString("D4");
                return serialNo;
            }
        }

        /// <summary>
        /// 记录接收日志
        /// </summary>
        public virtual void WriteReceive()
        {
            LANVAREX_API_ReceiveLog log = new LANVAREX_API_ReceiveLog();
            log.RequestSerialNo = _requestserialno;
            log.TradeType = (byte)_tradetype;
            log.TradeCommand = _api_target;
            log.TradeDesp = "ego_wap";
            // ReceiveData gets the URL-decoded query string and DecodeReceiveBodyData the raw one.
            // RemoteIP reads HttpContext.Current, so this needs a live HTTP request.
            log.ReceiveData = HttpUtility.UrlDecode(_requestList.ToQueryString());
            log.DecodeReceiveBodyData = _requestList.ToQueryString();
            log.LocalIP = Utils.GetLocalIP();
            log.RemoteIP = HttpContext.Current.Request.UserHostAddress;
            log.DateTime = DateTime.Now;
            new LANVAREX_API_ReceiveLogDAL().Insert(log);
            // The id read after Insert is what UpdateReceive later uses to find this row.
            _intReceiveID = log.ID;
        }

        /// <summary>
        /// 更新接收日志
        /// </summary>
        public virtual void UpdateReceive(string data, string decodeReceiveBodyData, ResultPacket result)
        {
            LANVAREX_API_ReceiveLog log = new LANVAREX_API_ReceiveLog();
            log.ID = _intReceiveID;
            log.RequestSerialNo = _requestserialno;
            log.DecodeReceiveBodyData = decodeReceiveBodyData;
            log.ResponseData = data;
            // The serialized reply is stored in both response columns.
            log.DecodeResponseBodyData = data;
            log.ResponseTime = DateTime.Now;
            log.ResultCode = result.ResultCode;
            log.ResultMessage = result.Description;
            new LANVAREX_API_ReceiveLogDAL().Update(log);
        }

        public virtual JsonData DealSendData(ResultPacket result)
        {
            _replyMsg = new JsonData();
            if (result.IsError)
            {
                // Error codes such as "89" or "99" become the numbers 89 and 99, so ResultCode
                // must be numeric text. A success always sends 1.
                _replyMsg["resultCode"] = int.Parse(result.ResultCode);
            }
            else
            {
                _replyMsg["resultCode"] = int.Parse("1");
            }
            _replyMsg["resultMessage"] = result.Description;
            return _replyMsg;
        }

        protected virtual ResultPacket ValidateDataParms()
        {
            try
            {
                // Checks run in a fixed order and stop at the first failure. An empty collection
                // gives 13; after that, a missing api_key, apiTarget, apiInput, api_timespan,
                // api_secret or api_client each gives 99. api_token is optional.
                if (_requestList.Count == 0)
                {
                    return new ResultPacket(true, "13", "参数错误");
                }
                if (string.IsNullOrEmpty(_requestList["api_key"]))
                {
                    return new ResultPacket(true, "99", "APIKey不能为空");
                }
                _api_key = _requestList["api_key"];
                if (string.IsNullOrEmpty(_requestList["apiTarget"]))
                {
                    return new ResultPacket(true, "99", "接口名称不能为空");
                }
                // This replaces any API_Target set in a subclass constructor, so the signature is
                // computed over the target the client sent.
                _api_target = _requestList["apiTarget"];
                if (!string.IsNullOrEmpty(_requestList["api_token"]))
                {
                    _api_token = _requestList["api_token"];
                }
                if (string.IsNullOrEmpty(_requestList["apiInput"].ToString()))
                {
                    return new ResultPacket(true, "99", "输入参数不能为空");
                }
                _api_input = _requestList["apiInput"].ToString();
                if (string.IsNullOrEmpty(_requestList["api_timespan"].ToString()))
                {
                    return new ResultPacket(true, "99", "时间戳不能为空");
                }
                _api_timespan = _requestList["api_timespan"].ToString();
                if (string.IsNullOrEmpty(_requestList["api_secret"].ToString()))
                {
                    return new ResultPacket(true, "99", "验签串不能为空");
                }
                _api_secret = _requestList["api_secret"].ToString();
                if (string.IsNullOrEmpty(_requestList["api_client"].ToString()))
                {
                    return new ResultPacket(true, "99", "客户端信息不能为空");
                }
                // api_client holds the JSON text of an API_Client object; a parse failure is
                // caught below and returned as 99 with the exception message.
                _api_client = JsonHelper.JsonToObject<LANVAREX_API_ReceiveLog.API_Client>(_requestList["api_client"].ToString());
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.Message);
            }
            return new ResultPacket();
        }

        /// <summary>
        /// 验签
        /// </summary>
        private ResultPacket CheckRequestDataMD5(string postString, out string md5String)
        {
            ResultPacket rpk = new ResultPacket();
            md5String = "";
            // The source joins target, key, input, timestamp and the configured MD5 key with no
            // separators. The hash is uppercased and compared exactly, so an api_secret with
            // lowercase hex letters fails.
            string signSource = string.Format("{0}{1}{2}{3}{4}", _api_target, _api_key, _api_input, _api_timespan, _md5key);
            string sign = DESHelper.ComputeMD5Hash(signSource, "UTF-8");
            if (sign.ToUpper() != _api_secret)
            {
                return new ResultPacket(true, "99", string.Format("数据校验错误 请求串[{0}]", _api_secret));
            }
            return rpk;
        }

        /// <summary>
        /// 还原 JSON 中非 ASCII 字符的 \uXXXX 转义，引号、反斜杠等其余转义保持不变
        /// </summary>
        private static string UnescapeUnicode(string json)
        {
            return Regex.Replace(json, @"(?<!\\)((?:\\\\)*)\\u([0-9a-fA-F]{4})", m =>
            {
                int c = Convert.ToInt32(m.Groups[2].Value, 16);
                return c < 0x80 ? m.Value : m.Groups[1].Value + (char)c;
            });
        }

        public virtual string Execute()
        {
            // Order matters: the log row is written first so every exit can update it, validation
            // fills the fields the signature uses, and DealProcess runs only after both pass.
            ResultPacket rpk = new ResultPacket(true);
            string response = "";
            WriteReceive();
            rpk = ValidateDataParms();
            if (rpk.IsError)
            {
                response = UnescapeUnicode(JsonMapper.ToJson(DealSendData(rpk)));
                UpdateReceive(response, _receiveRequestString, rpk);
                return response;
            }

            string md5String = "";
            rpk = CheckRequestDataMD5(_receiveRequestString, out md5String);
            if (rpk.IsError)
            {
                rpk.IsError = true;
                response = UnescapeUnicode(JsonMapper.ToJson(DealSendData(rpk)));
                UpdateReceive(response, "", rpk);
                return response;
            }

            rpk = DealProcess();
            response = UnescapeUnicode(JsonMapper.ToJson(DealSendData(rpk)));
            UpdateReceive(response, _receiveRequestString, rpk);
            return response;
        }
    }
}
