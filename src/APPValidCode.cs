/*
 * Handles the verification code API call. It reads phoneNo and a numeric smsType from the apiInput
 * JSON and hands both to SMSBll.MakeSMSCodeAndSend, whose packet becomes the result. The reply
 * holds only the base resultCode and resultMessage.
 */
using System;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;
using com.alrato.zalrilor.QueryFacade;
namespace com.alrato.zalrilor.BusinessLayer
{
    public class APPValidCode:WebNotifyAPIBase
    {
        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

        /// <summary>
        /// Kept as a byte and cast to the SMS trade type enum in DealProcess.
        /// </summary>
        private byte _smstype;
        public byte SmsType
        {
            get { return _smstype; }
            set { _smstype = value; }
        }

        public APPValidCode(RequestCollection request)
            : base(request)
        {
            this.Tradetype = EnumAPITradeType.ValidCode;
            API_Target = "2004";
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
                if (data["phoneNo"] == null)
                {
                    return new ResultPacket(true, "89",
                        "手机号不能为空");
                }
                if (string.IsNullOrEmpty(data["phoneNo"].ToString()))
                {
                    return new ResultPacket(true, "89",
                        "手机号不能为空");
                }
                this._phone = data["phoneNo"].ToString();
                if (data["smsType"] == null)
                {
                    return new ResultPacket(true, "89",
                        "类型不能为空");
                }
                if (string.IsNullOrEmpty(data["smsType"].ToString()))
                {
                    return new ResultPacket(true, "89",
                        "类型不能为空");
                }
                // Byte.Parse accepts whole numbers from 0 to 255: "3" gives 3, while "300" or "a"
                // throws and the catch below returns code 99.
                this._smstype =Byte.Parse(data["smsType"].ToString());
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
            // Adds nothing to the base reply, so the SMS packet's code and description are all the
            // client sees.
            this._replyMsg = base.DealSendData(result);
             return this._replyMsg;
        }

        protected override ResultPacket DealProcess()
        {
            try
            {
                // The enum cast does not check that the number names a defined member, so any byte
                // that passed validation reaches the SMS call.
                return SMSBll.MakeSMSCodeAndSend(_phone, (LANVAREX_SMSCode.EnumSMSTradeType)_smstype);
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.Message + ex.StackTrace);
            }
        }
    }
}
