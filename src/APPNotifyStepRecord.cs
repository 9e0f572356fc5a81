/*
 * Reports a user's daily step counts. DealProcess first forwards the raw API_Input to the endpoint
 * configured under JYHAPI_Step. It then parses the same input and stores each day's step value for
 * the given phone and device. The request returns the packet from that forwarding call. An
 * exception in either stage becomes an error packet with code 99. DealSendData adds nothing to the
 * base reply.
 */
using System;
using System.Web;
using LitJson;
using System.Configuration;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using JYHAPI = com.alrato.zalrilor.BusinessLayer.JYHAPI;


namespace com.alrato.zalrilor.BusinessLayer
{
    public class APPNotifyStepRecord : WebNotifyAPIBase
    {
        public APPNotifyStepRecord(RequestCollection request)
            : base(request)
        {
            Tradetype = EnumAPITradeType.Gene;
            API_Target = "2003";
        }

        protected override ResultPacket ValidateDataParms()
        {
            ResultPacket result;
            result = base.ValidateDataParms();
            if (result.IsError)
                return result;
            try
            {
                result = new ResultPacket();
            }
            catch (Exception e)
            {
                result = new ResultPacket(true, "99", e.ToString());
            }
            return result;
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        public override JsonData DealSendData(ResultPacket result)
        {
            _replyMsg = base.DealSendData(result);
            return _replyMsg;
        }

        protected override ResultPacket DealProcess()
        {
            try
            {
                ResultPacket result = new ResultPacket();

                string url_API = ConfigurationManager.AppSettings["JYHAPI_Step"];
                string responseStr = "";
                // The forward happens before the input is parsed, so a malformed body still
                // reaches the remote endpoint before the parse below throws.
                result = JYHAPI.RequestBLL.Request_Common(url_API, API_Input, "", out responseStr);

                //处理用户上送报文
                JsonData API_Input_Json = JsonMapper.ToObject(API_Input);
                string phone = API_Input_Json["phone"].ToString();
                string equipmentCode = API_Input_Json["equipmentCode"].ToString();
                JsonData data = API_Input_Json["data"];
                // Each element of data must carry step and date keys. A missing key throws, the
                // request ends with code 99, and any days recorded before that element stay
                // stored.
                foreach (JsonData item in data)
                {
                    Member_BLL.RecordStepByDay(equipmentCode, phone, item["step"].ToString(), item["date"].ToString());
                }
                return result;
            }
            catch (Exception e)
            {
                // The error message carries the full exception text, stack trace included.
                return new ResultPacket(true, "99", "异常信息：" + e.ToString());
            }
        }
    }
}
