/*
 * Base class for signed HTTP POST calls to a remote API. Subclasses set API_Target and API_Input,
 * implement DealProcess, and call Execute. The constructor reads the base URL, API key and MD5 key
 * from AppSettings, fixes the request timestamp, and takes a request serial number. Execute then
 * builds the parameters, adds an MD5 signature, and writes a send log. It POSTs and passes the raw
 * response to DealProcess through ResponseStr. Each outcome is written to the same log row through
 * the stored _sendLogID.
 */
using System;
using System.Configuration;
using System.Web;

using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// 接口请求类
    /// </summary>
    public abstract class WebRequestAPIBase
    {
        #region 对外属性
        private string _api_key = "";
        /// <summary>
        /// Secret that ends the signed string in Execute; it is hashed into api_secret but never
        /// sent as a parameter itself.
        /// </summary>
        protected string _md5key = string.Empty;
        private string _posturl = string.Empty;

        /// <summary>
        /// API请求码
        /// </summary>
        public string API_Key
        {
            get { return this._api_key; }
            set { this._api_key = value; }
        }

        /// <summary>
        /// 调用接口名称
        /// </summary>
        private string _api_target;
        public string API_Target
        {
            get { return this._api_target; }
            set { this._api_target = value; }
        }

        /// <summary>
        /// 用于获取调用者用户Token，仅在部分接口中需要提供
        /// </summary>
        private string _api_token = "";
        public string API_Token
        {
            get { return this._api_token; }
            set { this._api_token = value; }
        }

        /// <summary>
        /// API_Key对应的密钥
        /// </summary>
        public string Md5_Key
        {
            get { return this._md5key; }
            set { this._md5key = value; }
        }

        /// <summary>
        /// Set once in ReadIniFile, so the signed and sent timestamp is the object's construction
        /// time, not the moment of sending.
        /// </summary>
        protected string _api_timespan = "";

        /// <summary>
        /// 请求序列号
        /// </summary>
        private string _requestserialno;
        public string Requestserialno
        {
            get { return this._requestserialno; }
            set { this._requestserialno = value; }
        }
        /// <summary>
        /// 请求路径
        /// </summary>
        public string posturl
        {
            get { return this._posturl; }
            set { this._posturl = value; }
        }
        /// <summary>
        /// 交易类型
        /// </summary>
        private int _tradetype;
        public int Tradetype
        {
            get { return this._tradetype; }
            set { this._tradetype = value; }
        }

        /// <summary>
        /// 明文信息
        /// </summary>
        private string _api_input;
        public string API_Input
        {
            get { return this._api_input; }
            set { this._api_input = value; }
        }

        /// <summary>
        /// 交易类型描述
        /// </summary>
        private string _tradedesp;
        public string TradeDesp
        {
            get { return this._tradedesp; }
            set { this._tradedesp = value; }
        }

        /// <summary>
        /// Rebuilt by DoBusinessBeforeSend on each Execute; subclasses may add to it in an
        /// override.
        /// </summary>
        protected RequestCollection _sendListMsg = new RequestCollection();
        protected RequestCollection _responseListMsg = new RequestCollection();

        /// <summary>
        /// 请求地址
        /// </summary>
        private string _url;
        public string WebUrl
        {
            get { return this._url; }
            set { this._url = value; }
        }

        /// <summary>
        /// 响应字符串
        /// </summary>
        private string _responsestr;
        public string ResponseStr
        {
            get { return this._responsestr; }
            set { this._responsestr = value; }
        }

        /// <summary>
        /// 发送日志ID
        /// </summary>
        protected int _sendLogID = 0;

        #endregion 对外属性

        #region 构造函数

        /// <summary>
        /// Missing AppSettings keys leave these fields null; the empty catch keeps construction
        /// from failing.
        /// </summary>
        void ReadIniFile()
        {
            try
            {
                _url = System.Configuration.ConfigurationManager.AppSettings["LANVAREX_APIurl"];

                _api_timespan = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                _md5key = System.Configuration.ConfigurationManager.AppSettings["LANVAREX_MD5key"];
                _api_key = System.Configuration.ConfigurationManager.AppSettings["LANVAREX_APIkey"];
            }
            catch
            {
            }
        }

        /// <summary>
        /// The serial number is taken at construction with the "LS" prefix, unless a subclass
        /// overrides CreateRequestSerialNo.
        /// </summary>
        public WebRequestAPIBase()
        {
            //Check Config
            ReadIniFile();//读取配置文件
            _requestserialno = CreateRequestSerialNo();
        }
        #endregion 构造函数

        #region 接口事件

        #region 业务处理事件
        /// <summary>
        /// 发送数据前的业务处理
        /// </summary>
        /// <returns>Object 如果放回值不为Null,则表示请求异常</returns>
        protected virtual ResultPacket DoBusinessBeforeSend()
        {
            // A fresh collection drops any parameters left from an earlier call before the four
            // standard ones are added.
            this._sendListMsg = new RequestCollection();

            _sendListMsg.Add("api_target", _api_target);
            _sendListMsg.Add("api_key", _api_key);
            _sendListMsg.Add("api_input", _api_input);
            _sendListMsg.Add("api_timespan", _api_timespan);

            // The token is sent only when set, since just some interfaces need it.
            if (!string.IsNullOrEmpty(_api_token))
            {
                _sendListMsg.Add("api_token", _api_token);
            }

            // Appends the target to the base URL on every call. For example, base ".../api/" with
            // target "sendmessage" posts to ".../api/sendmessage".
            _url += _api_target;

            return new ResultPacket();
        }
        #endregion

        #region 处理返回逻辑
        protected abstract ResultPacket DealProcess();
        #endregion
        #endregion 接口事件

        #region 通用方法
        #region 记录发送日志
        /// <summary>
        /// 记录发送日志
        /// </summary>
        /// <param name="data">未加密数据</param>
        public virtual void WriteSendLog(string data, string decodedata)
        {
            LANVAREX_API_SendLog insert_entity = new LANVAREX_API_SendLog();

            insert_entity.RequestSerialNo = this._requestserialno;
            insert_entity.TradeType = (byte)_tradetype;
            insert_entity.TradeCommand = _api_target;
            insert_entity.TradeDesp = _tradedesp;
            insert_entity.TargetUrl = _url;
            insert_entity.SendData = data;
            insert_entity.DecodeSendBodyData = decodedata;
            insert_entity.LocalIP = "";
            insert_entity.DateTime = DateTime.Now;

            new LANVAREX_API_SendLogDAL().Insert(insert_entity);

            _sendLogID = insert_entity.ID;
        }

        /// <summary>
        /// Writes response fields onto the row identified by _sendLogID. ResultMessage is cut to
        /// 200 characters, so a 250-character description keeps its first 200.
        /// </summary>
        public virtual void UpdateSendLog(string data, string ResponseDecodeBodyData, ResultPacket result)
        {
            LANVAREX_API_SendLog update_entity = new LANVAREX_API_SendLog();

            update_entity.ID = this._sendLogID;
            update_entity.ResponseData = data;
            update_entity.DecodeResponseBodyData = ResponseDecodeBodyData;
            update_entity.ResponseTime = DateTime.Now;
            update_entity.ResultCode = result.ResultCode;

            update_entity.ResultMessage = result.Description.Length > 200 ? result.Description.Substring(0, 200) : result.Description;

            new LANVAREX_API_SendLogDAL().Update(update_entity);
        }

        #endregion

        #region 生成唯一的交易序列号

        /// <summary>
        /// Separate from SMSBll's counter of the same name; each class numbers its own requests.
        /// </summary>
        private static uint _serial = 0;

        private static object privateObjectLock = new object();

        /// <summary>
        /// 交易前缀自动生成唯一商户号
        /// </summary>
        /// <returns></returns>
        protected virtual string CreateRequestSerialNo()
        {
            return CreateRequestSerialNo("LS");
        }

        /// <summary>
        /// 按字符串前缀自动生成唯一商户号
        /// </summary>
        /// <param name="preStr">前缀</param>
        /// <returns></returns>
        protected virtual string CreateRequestSerialNo(string preStr)
        {
            // Same format as the SMS serial: prefix, 14-digit second timestamp, then a counter
            // that wraps after 9999 to 0, generated under a lock.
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
        #endregion

        #region 验证业务参数
        /// <summary>
        /// 验证发送参数
        /// </summary>
        /// <returns>Object 如果放回值不为Null,则表示请求异常</returns>
        public virtual ResultPacket VerifyParamsToServer()
        {
            try
            {
                // Any exception from the lookup, such as a missing target value, is returned as
                // code "99" with its text.
                if (string.IsNullOrEmpty(_sendListMsg["api_target"].ToString()))
                {
                    return new ResultPacket(true, "99", "调用接口名称不能为空");
                }

                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.ToString());
            }
        }

        /// <summary>
        /// 验证响应包
        /// </summary>
        /// <returns>Object 如果放回值不为Null,则表示请求异常</returns>
        public virtual ResultPacket VerifyParamsFromServer()
        {
            try
            {
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.ToString() + ex.StackTrace);
            }
        }



        #endregion

        #region 执行业务
        public virtual ResultPacket Execute()
        {
            // Starts as an error packet, and each later step replaces it.
            ResultPacket packet = new ResultPacket(true);

            DoBusinessBeforeSend();//加密处理事件
            // 加密源数据和密文


            String api_source_str = String.Format("{0}{1}{2}{3}{4}",
                _api_target, _api_key, _api_input, _api_timespan, _md5key);

            //计算MD5哈希值  这里必须UTF-8编码
            String api_secret = DESHelper.ComputeMD5Hash(api_source_str, "UTF-8");

            _sendListMsg.Add("api_secret", api_secret);

            string data = _sendListMsg.ToQueryString();

            packet = VerifyParamsToServer();

            if (packet.IsError)
            {
                return packet;
            }

            //写日志
            bool isWriteLog = true;
            try
            {
                this.WriteSendLog(String.Format("{0}{1}{2}{3}", _api_target, _api_key, _api_input, _api_timespan), data);
            }
            catch (Exception)
            {
                isWriteLog = false;
            }

            string response_data = string.Empty;
            string responseDesp = string.Empty;
            try
            {
                response_data = Utils.GetPageContent(WebUrl, data, "utf-8", "POST", false, 10, ref responseDesp);
                // GetPageContent reports a connection failure as the string "-1", which is mapped
                // to code "80" and logged with its description.
                if (response_data == "-1")
                {
                    packet.IsError = true;
                    packet.ResultCode = "80";
                    packet.Description = "网络连接失败，请重新尝试";
                    if (isWriteLog)
                    {
                        this.UpdateSendLog("-1," + responseDesp, "", packet);
                    }
                    return packet;
                }
            }
            catch (Exception e)
            {
                packet.IsError = true;
                packet.ResultCode = "99";
                packet.Description = e.ToString()+e.StackTrace;
                if (isWriteLog)
                {
                    // Exception text in the log is cut to 200 characters before responseDesp is
                    // appended.
                    this.UpdateSendLog((e.ToString().Length > 200 ? e.ToString().Substring(0, 200) : e.ToString()) + "," + responseDesp, "", packet);
                }
                return packet;
            }

            packet = VerifyParamsFromServer();

            if (packet.IsError)
            {
                if (isWriteLog)
                {
                    this.UpdateSendLog(response_data, "", packet);
                }
                return packet;
            }

            // DealProcess reads the raw response through ResponseStr, so it must be set before
            // that call.
            this.ResponseStr = response_data;

            packet = DealProcess();

            if (packet.IsError)
            {
                if (isWriteLog)
                {
                    this.UpdateSendLog(response_data, response_data, packet);
                }
                return packet;
            }

            if (isWriteLog)
            {
                this.UpdateSendLog(response_data, response_data, packet);
            }

            // Set after the log update, so the log keeps DealProcess's own description while the
            // caller sees "处理成功".
            packet.Description = "处理成功";

            return packet;
        }

        #endregion

        #endregion 通用方法



    }
}
