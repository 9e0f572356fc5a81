/*
 * Handles the phone login API call. After the base checks, it reads phoneNo and validCode from the
 * apiInput JSON and passes them to LoginBLL.CheckPhoneLogin. On success it answers with the JSON
 * text that call hands back. The base Execute sets the order: ValidateDataParms fills _phone and
 * _validcode before DealProcess reads them, and DealProcess fills _responseStr before DealSendData
 * parses it.
 */
using System;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;
using com.alrato.zalrilor.QueryFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class APPLogin : WebNotifyAPIBase
    {
        #region 属性

        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

        private string _validcode;
        public string ValidCode
        {
            get { return _validcode; }
            set { _validcode = value; }
        }

        #endregion

        public APPLogin(RequestCollection request) : base(request)
        {
            this.Tradetype = EnumAPITradeType.APPLogin;
            // The base ValidateDataParms overwrites this with the request's apiTarget before the
            // signature check, so this value only holds until then.
            API_Target = "2006";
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
                // Each field is rejected with code 89 both when the lookup yields null and when
                // its text is empty. Any exception from parsing or lookup ends in the catch as
                // code 99, with the full exception text as the message.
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
                if (data["validCode"] == null)
                {
                    return new ResultPacket(true, "89",
                        "验证码不能为空");
                }
                if (string.IsNullOrEmpty(data["validCode"].ToString()))
                {
                    return new ResultPacket(true, "89",
                        "验证码不能为空");
                }
                this._validcode = data["validCode"].ToString();
               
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
            if (!result.IsError)
            {
                // On success the reply is replaced wholesale by the JSON that CheckPhoneLogin
                // wrote out, so the base resultCode and resultMessage fields are not added here.
                this._replyMsg = JsonMapper.ToObject(this._responseStr);
              
            }
            else
            {
                this._replyMsg = base.DealSendData(result);
            }
            return this._replyMsg;
        }
        private string _responseStr;
        protected override ResultPacket DealProcess()
        {
            try
            {
               
                LoginBLL loginbll = new LoginBLL();

                return loginbll.CheckPhoneLogin(_phone, _validcode, out _responseStr);
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.Message + ex.StackTrace);
            }
        }
    }
}
