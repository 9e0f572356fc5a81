/*
 * Answers the app version check. It requires a dotted version and an app code, and optionally
 * reads phone, channel, platform and serial number. It then looks up a version row by app code,
 * numeric version, normal status and platform, and returns the download URL, upgrade mode, version
 * text and upgrade notes. ValidateDataParms fills the request fields, DealProcess fills the four
 * reply fields from the row, and DealSendData copies them into the reply, in the order the base
 * Execute runs them.
 */
using System;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;
using com.alrato.zalrilor.QueryFacade;
using System.Configuration;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// 版本更新
    /// </summary>
    public class WebNotifyVersionMsg : WebNotifyAPIBase
    {
          #region 属性

        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

         private string _versionApp;
         public string VersionApp
        {
             get { return _versionApp; }
             set { _versionApp = value; }
         }

         private string _channelNumber;
         public string ChannelNumber
         {
             get { return _channelNumber; }
             set { _channelNumber = value; }
         }

         private string _iosAndriod;
         public string IosAndriod
         {
             get { return _iosAndriod; }
             set { _iosAndriod = value; }
         }

         private string _serialNumber;

         public string SerialNumber
        {
             get { return _serialNumber; }
             set { _serialNumber = value; }
         }

         private string _appCode;

         public string AppCode
        {
             get { return _appCode; }
             set { _appCode = value; }
         }
         /// <summary>
         /// App地址
         /// </summary>
         private string _appUrl = "";
         public string AppUrl
         {
             get { return _appUrl; }
             set { _appUrl = value; }
         }

         /// <summary>
         /// 升级方式
         /// </summary>
         private string _upgradeSelect = "";
         public string UpgradeSelect
         {
             get { return _upgradeSelect; }
             set { _upgradeSelect = value; }
         }

         /// <summary>
         /// app版本
         /// </summary>
         private string _appVersion = "";
         public string AppVersion
         {
             get { return _appVersion; }
             set { _appVersion = value; }
         }

         /// <summary>
         /// 升级文案
         /// </summary>
         private string _upgradeContent = "";
         public string UpgradeContent
         {
             get { return _upgradeContent; }
             set { _upgradeContent = value; }
         }

         #endregion


         public WebNotifyVersionMsg(RequestCollection request)
            : base(request)
        {
            this.Tradetype = EnumAPITradeType.GetVersionMsg;
            API_Target = "2002";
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
                // apiInput is parsed here from the raw request value. versionApp is required, and
                // a missing or empty one returns 89.
                JsonData data = JsonMapper.ToObject(this._requestList["apiInput"]);
               
                if (data["versionApp"] == null)
                {
                    return new ResultPacket(true, "89",
                        "版本号不能为空");
                }
                if (string.IsNullOrEmpty(data["versionApp"].ToString()))
                {
                    return new ResultPacket(true, "89",
                        "版本号不能为空");
                }
                this._versionApp = data["versionApp"].ToString();
                // A missing or empty appCode returns code 99, unlike the 89 used for the version.
                if (data["appCode"] == null)
                {
                    return new ResultPacket(true, "99",
                        "平台代码不正确");
                }
                if (string.IsNullOrEmpty(data["appCode"].ToString()))
                {
                    return new ResultPacket(true, "99",
                        "平台代码不正确");
                }
                this._appCode = data["appCode"].ToString();
                // Optional fields are guarded by ContainsKey, so absent keys leave them null.
                if (data.ContainsKey("phone"))
                {
                    if (data["phone"] != null)
                    {
                        this._phone = data["phone"].ToString();
                    }
                }
                if (data.ContainsKey("channelNumber"))
                {
                    if (data["channelNumber"] != null)
                    {
                        this._channelNumber = data["channelNumber"].ToString();
                    }
                }
                if (data.ContainsKey("iosAndriod"))
                {
                    if (data["iosAndriod"] != null)
                    {
                        this._iosAndriod = data["iosAndriod"].ToString();
                    }
                }
                if (data.ContainsKey("serialNumber"))
                {
                    if (data["serialNumber"] != null)
                    {
                        this._serialNumber = data["serialNumber"].ToString();
                    }
                }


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
            // The four fields are added on errors too, where they keep their empty-string starting
            // values unless DealProcess got as far as setting them.
            this._replyMsg = base.DealSendData(result);
            this._replyMsg["appUrl"] = _appUrl;
            this._replyMsg["upgradeSelect"] = _upgradeSelect;
            this._replyMsg["appVersion"] = _appVersion;
            this._replyMsg["upgradeContent"] = _upgradeContent;
            return this._replyMsg;
        }
        protected override ResultPacket DealProcess()
        {
            try
             {
                // Platform code defaults to 1 and becomes 2 only when iosAndriod equals the
                // APP_Type_Andriod setting, so a value matching neither setting is looked up as 1.
                int iosAndriod = 1;
                if (_iosAndriod == ConfigurationManager.AppSettings["APP_Type_IOS"])
                {
                    iosAndriod = 1;
                }
                if (_iosAndriod == ConfigurationManager.AppSettings["APP_Type_Andriod"])
                {
                    iosAndriod = 2;
                }
                
                // The version is read as a number by dropping dots: "1.2.3" becomes 123 and
                // "1.10.0" becomes 1100. Text that is not a whole number after that makes
                // int.Parse throw, which is caught as code 99.
                Net_APP_Version appversion = new Net_APP_VersionDAL().GetModelByAppCode(_appCode, int.Parse(_versionApp.Replace(".", "")), EnumCommonStatus.Normal, iosAndriod);
                // With no matching row the reply fields stay empty strings and the result is still
                // success.
                if (appversion != null)
                {
                    if (_iosAndriod == ConfigurationManager.AppSettings["APP_Type_IOS"])
                    {
                        this._appUrl = appversion.IosUrl;
                    }
                    if (_iosAndriod == ConfigurationManager.AppSettings["APP_Type_Andriod"])
                    {
                        // The channel is inserted before each .apk: with channel c01, app.apk
                        // becomes app_c01.apk, and with no channel it becomes app_.apk. A platform
                        // value matching neither setting leaves the URL empty.
                        this._appUrl = appversion.AndriodUrl.Replace(".apk", "_" + this._channelNumber + ".apk");
                    }

                    // The upgrade mode is sent as its numeric value in text form.
                    this._upgradeSelect = ((int)appversion.UpgradeSelect).ToString();
                    this._appVersion = string.Join(".", appversion.AppVersion.ToString().ToCharArray());
                    this._upgradeContent = appversion.UpgradeContent;
                }
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.Message + ex.StackTrace);
            }
        }
    }
}
