/*
 * Base for a signed form POST to the remote API whose URL and keys come from appSettings. The
 * constructor reads the configuration and draws a request serial number. Execute then runs a fixed
 * sequence: build the fields, sign them, verify, insert a send-log row, post, verify the response,
 * call the subclass's DealProcess, and update the same log row. _sendLogID links the insert to the
 * later update. Subclasses must supply DealProcess and may override the other steps.
 */
using System;
using System.Web;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using System.Configuration;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace com.alrato.zalrilor.BusinessLayer.JYHAPI
{
    public abstract class WebRequestAPIBase
    {
        private string _api_key = "";
        protected string _md5key = string.Empty;
        private string _api_target;
        private string _api_token;
        private string _requestserialno;

        #region 属性
        /// <summary>
        /// AOI KEY
        /// </summary>
        public string Api_Key
        {
            get { return _api_key; }
            set { _api_key = value; }
        }
        /// <summary>
        /// AOI 接口名称
        /// </summary>
        public string API_Target
        {
            get { return _api_target; }
            set { _api_target = value; }
        }
        /// <summary>
        /// AOI USERTOKEN
        /// </summary>
        public string API_Token
        {
            get { return _api_token; }
            set { _api_token = value; }
        }
        /// <summary>
        /// 请求流水号
        /// </summary>
        public string Requestserialno
        {
            get { return _requestserialno; }
            set { _requestserialno = value; }
        }
        /// <summary>
        /// 远端url地址
        /// </summary>
        public string posturl
        {
            get { return _posturl; }
            set { _posturl = value; }
        }
        /// <summary>
        /// 交易类型
        /// </summary>
        private int _tradetype;
        public int Tradetype
        {
            get { return _tradetype; }
            set { _tradetype = value; }
        }
        /// <summary>
        /// 交易输入参数
        /// </summary>
        private string _api_input;
        public string API_Input
        {
            get { return _api_input; }
            set { _api_input = value; }
        }
        /// <summary>
        /// 远端url地址
        /// </summary>
        private string _url;
        public string WebUrl
        {
            get { return _url; }
            set { _url = value; }
        }
        /// <summary>
        /// 响应信息
        /// </summary>
        private string _responsestr;
        public string ResponseStr
        {
            get { return _responsestr; }
            set { _responsestr = value; }
        }
        private string _posturl = string.Empty;
        /// <summary>
        /// Set once in the constructor. An instance reused for a later call still sends and signs
        /// with its construction time.
        /// </summary>
        protected string _api_timespan = "";
        protected RequestCollection _sendListMsg = new RequestCollection();
        protected RequestCollection _responseListMsg = new RequestCollection();
        #endregion

        #region 参数

        /// <summary>
        /// Shared by every instance and guarded by privateObjectLock, so concurrent requests draw
        /// distinct numbers.
        /// </summary>
        private static uint _serial = 0;    //流水号序列

        private static object privateObjectLock = new object();

        protected int _sendLogID;
        #endregion




        protected abstract ResultPacket DealProcess();

        public WebRequestAPIBase()
        {
            ReadIniFile();
            //为请求流水号赋初值....
            _requestserialno = CreateRequestSerialNo();
        }

        //初始化INI文件对象变量
        private void ReadIniFile()
        {
            try
            {
                // If a key is missing, the field holds null. The catch swallows failures here, so
                // misconfiguration surfaces only later.
                _url = ConfigurationManager.AppSettings["JYHAPI_url"];
                _md5key = ConfigurationManager.AppSettings["JYHMD5_key"];
                _api_key = ConfigurationManager.AppSettings["JYHAPI_key"];
                _api_timespan = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            catch
            {
                //错误就不管了，可能是因为这次的请求用不到ini文件中的某些参数......
            }
        }
        /// <summary>
        /// 业务处理
        /// </summary>
        /// <returns></returns>
        protected virtual ResultPacket DoBusinessBeforeSend()
        {
            // Rebuilt on each call, so fields from an earlier Execute do not carry over. userToken
            // is added only for a non-empty token.
            _sendListMsg = new RequestCollection();
            _sendListMsg.Add("apiTarget", _api_target);
            _sendListMsg.Add("api_key", _api_key);
            _sendListMsg.Add("apiInput", _api_input);
            _sendListMsg.Add("api_timespan", _api_timespan);
            if (!string.IsNullOrEmpty(_api_token))
            {
                _sendListMsg.Add("userToken", _api_token);
            }
            return new ResultPacket();

        }

        //数据请求发送前会调用这个方法
        //用于记录数据发送日志
        public virtual void WriteSendLog(string data, string decodedata)
        {
            LANVAREX_API_SendLog mod = new LANVAREX_API_SendLog();
            mod.RequestSerialNo = _requestserialno;
            mod.TradeType = (byte)_tradetype;
            mod.TradeCommand = _api_target;
            mod.TradeDesp = "wap";
            mod.TargetUrl = _url;
            mod.SendData = data;
            mod.DecodeSendBodyData = decodedata;
            mod.LocalIP = Utils.GetLocalIP();
            mod.DateTime = DateTime.Now;
            new LANVAREX_API_SendLogDAL().Insert(mod);
            // UpdateSendLog addresses the row through this ID, so WriteSendLog must run before any
            // UpdateSendLog.
            _sendLogID = mod.ID;
        }

        //交易流程处理完后，无论是出错还是交易成功，都要调用 此方法将流程处理的结果更新到日志应答域
        public virtual void UpdateSendLog(string data, string ResponseDecodeBodyData, ResultPacket result)
        {
            LANVAREX_API_SendLog mod = new LANVAREX_API_SendLog();
            mod.ID = _sendLogID;
            mod.ResponseData = data;
            mod.DecodeResponseBodyData = ResponseDecodeBodyData;
            mod.ResponseTime = DateTime.Now;
            mod.ResultCode = result.ResultCode;
            // Descriptions are cut to 200 characters before storing. A null Description would
            // throw here.
            mod.ResultMessage = result.Description.Length > 200 ? result.Description.Substring(0, 200) : result.Description;
            new LANVAREX_API_SendLogDAL().Update(mod);
        }

        protected virtual string CreateRequestSerialNo()
        {
            return CreateRequestSerialNo("LS");
        }

        protected virtual string CreateRequestSerialNo(string preStr)
        {
            lock (privateObjectLock)//在多线程并发时，需要锁定 
            {
                _serial++;//新发起一笔交易，则 +1

                // Incrementing past 9999 yields 10000, which resets to 0. The suffix therefore
                // runs ...9999, 0000, 0001.
                if (_serial > 9999)
                {
                    _serial = 0;//流水号循环使用，大于9999则 =0
                }

                // Result: the prefix, then 14 digits of local time, then a 4-digit counter, e.g.
                // "LS" plus yyyyMMddHHmmss plus "0042".
                string str = preStr + DateTime.Now.ToString("yyyyMMddHHmmss") + _serial.ToString("D4");
                return str;
            }
        }
        /// <summary>
        /// 校验发送参数
        /// </summary>
        /// <returns></returns>
        public virtual ResultPacket VerifyParamsToServer()
        {
            try
            {
                // Any exception from reading the entry becomes code 99 with the exception text.
                if (string.IsNullOrEmpty(_sendListMsg["apiTarget"].ToString()))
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
        /// 校验响应参数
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
                return new ResultPacket(true, "99", ex.ToString() + ex.StackTrace);
            }

        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public virtual ResultPacket Execute()
        {
            // Starts as an error. Each later step replaces it before it is returned.
            ResultPacket result = new ResultPacket(true);

            DoBusinessBeforeSend();

            // The signature is the MD5 of target, key, input, timestamp and the secret
            // concatenated without separators. userToken is not part of it.
            string sourceStr = _api_target + _api_key + _api_input + _api_timespan + _md5key;
            string md5Str = DESHelper.ComputeMD5Hash(sourceStr, "UTF-8");


            // api_secret must be added before ToQueryString so that it is included in the posted
            // body.
            _sendListMsg.Add("api_secret", md5Str);
            string szSendData = _sendListMsg.ToQueryString();


            // A verification failure returns before WriteSendLog, so no log row exists for it.
            result = VerifyParamsToServer();
            if (result.IsError)
            {
                return result;
            }


            // The signature source goes into the log's data field and the encoded form body into
            // the decoded field.
            WriteSendLog(sourceStr, szSendData);

            string responsedata = string.Empty;
            string szException = string.Empty;

            try
            {
                responsedata = Utils.GetPageContent(WebUrl, szSendData, "utf-8", "POST", false, ref szException);
                // GetPageContent signals a connection failure with the text "-999". szException
                // then carries the detail that gets logged.
                if (responsedata == "-999")
                {
                    result.IsError = true;
                    result.ResultCode = "99";
                    result.Description = "网络连接失败，请重新尝试";
                    UpdateSendLog("-999," + szException, "", result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.IsError = true;
                result.ResultCode = "99";
                result.Description = ex.ToString() + ex.StackTrace;
                // Only the first 200 characters of the exception text are logged as response data.
                UpdateSendLog((ex.ToString().Length > 200 ? ex.ToString().Substring(0, 200) : ex.ToString()) + "," + szException, "", result);  //更新数据发送日志的应答域
                return result;
            }

            result = VerifyParamsFromServer();

            if (result.IsError)
            {
                UpdateSendLog(responsedata, "", result);
                return result;
            }




            // ResponseStr is assigned only here. Earlier failure paths leave it holding its
            // previous value, and DealProcess reads it.
            ResponseStr = responsedata;
            result = DealProcess();
            //交易处理处理失败
            if (result.IsError)  //
            {
                UpdateSendLog(responsedata, responsedata, result);  //更新数据发送日志的应答域
                return result;
            }

            //交易流程处理完后，记录本交易处理结果日志
            UpdateSendLog(responsedata, responsedata, result);  //更新数据发送日志的应答域
            result.Description = "处理成功";
            return result;
        }

    }
}
