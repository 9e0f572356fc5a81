/*
 * Serves the search API call. It requires a keyword and a city in the apiInput JSON, passes them
 * to SearchBLL.Search, and returns the resulting project details under a list key next to the
 * usual result fields. ValidateDataParms fills _keyword and _city, DealProcess fills _list, and
 * DealSendData serializes _list, in the order the base Execute calls them.
 */
using System;
using System.Collections.Generic;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;
using com.alrato.zalrilor.QueryFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class APPSearch : WebNotifyAPIBase
    {
        private string _keyword;
        public string KeyWord
        {
            get { return _keyword; }
            set { _keyword = value; }
        }
         
        private string _city;
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        /// <summary>
        /// Starts as an empty list, so a reply built after a failed validation or a failed search
        /// still carries a list key built from an empty list.
        /// </summary>
        private List<Net_Project_Detail> _list = new List<Net_Project_Detail>();

        public APPSearch(RequestCollection request)
            : base(request)
        {
            this.Tradetype = EnumAPITradeType.Search;
            API_Target = "2007";
        }

        protected override ResultPacket ValidateDataParms()
        {
            ResultPacket pak1 = base.ValidateDataParms();
            if (pak1.IsError)
            {
                return pak1;
            }

            try
            {
                JsonData data = JsonMapper.ToObject(this._requestList["apiInput"]);
                if (data["keyword"] == null)
                {
                    return new ResultPacket(true, "89",
                        "关键字不能为空");
                }
                if (string.IsNullOrEmpty(data["keyword"].ToString()))
                {
                    return new ResultPacket(true, "89",
                        "关键字不能为空");
                }
                this._keyword = data["keyword"].ToString();
                if (data["city"] == null)
                {
                    return new ResultPacket(true, "89",
                        "城市不能为空");
                }
                if (string.IsNullOrEmpty(data["city"].ToString()))
                {
                    return new ResultPacket(true, "89",
                        "城市不能为空");
                }
                this._city = data["city"].ToString();
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99",
                    ex.ToString());
            }
        }

        public override JsonData DealSendData(ResultPacket result)
        {
            this._replyMsg = base.DealSendData(result);
            // Added whether or not the result is an error. The list goes through JsonHelper to
            // text and back through JsonMapper so it can sit inside the JsonData reply.
            this._replyMsg["list"] = JsonMapper.ToObject(JsonHelper.ToJsonString(_list));
            return this._replyMsg;
        }
       
        protected override ResultPacket DealProcess()
        {
            ResultPacket rpk=new ResultPacket();
          
            try
            {
               // Success returns the default packet created above; only an exception turns the
               // call into code 99 with message and stack trace.
               _list= SearchBLL.Search(_keyword, _city);
                return rpk;
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.Message + ex.StackTrace);
            }
        }
    }
}
