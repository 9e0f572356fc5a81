/*
 * Answers the app's startup request with target 2001. Validation may read an isFirstLaunch flag
 * from the apiInput JSON. DealProcess loads the start-page record with Normal status and the app
 * configuration. From them it fills the AES-encrypted third-party keys, the echoed serial number,
 * the first URL, the boot animation list and the page-jump settings. DealSendData copies that
 * state into the reply, so the values from DealProcess reach the client only when it runs first.
 * The constructor sets empty defaults, so the reply still has every member when no active start
 * record exists.
 */
using System;
using LitJson;
using System.Runtime.Serialization;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using Lucene.Net.Index;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class WebNotifyStartPage : WebNotifyAPIBase
    {
        /// <summary>
        /// Holds the raw string from the request. It stays null when the input has no isFirstLaunch
        /// key.
        /// </summary>
        private string _isFirstLaunch;
        private StartupKeys _keys;
        private string _serialNumber;
        private string _firstUrl;
        private string[] _bootView;
        private StartupPageJump _pageJump;

        /// <summary>
        /// 是否第一次加载
        /// </summary>
        public string isFirstLaunch
        {
            get { return _isFirstLaunch; }
            set { _isFirstLaunch = value; }
        }
        /// <summary>
        /// 返回密匙
        /// </summary>
        public StartupKeys Keys
        {
            get { return _keys; }
            set { _keys = value; }
        }
        /// <summary>
        /// 流水号
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        /// <summary>
        /// 首次跳转地址
        /// </summary>
        public string FirstUrl
        {
            get { return _firstUrl; }
            set { _firstUrl = value; }
        }
        /// <summary>
        /// 开机动画地址
        /// </summary>
        public string[] BootView
        {
            get { return _bootView; }
            set { _bootView = value; }
        }
        /// <summary>
        /// 启动页
        /// </summary>
        public StartupPageJump PageJump
        {
            get { return _pageJump; }
            set { _pageJump = value; }
        }

        public WebNotifyStartPage(RequestCollection request)
            : base(request)
        {
            // Sets the user trade type and the API target 2001.
            Tradetype = EnumAPITradeType.User;
            API_Target = "2001";
            // Non-null defaults let DealSendData serialize objects and an empty [] array even when
            // DealProcess fills nothing.
            _keys = new StartupKeys();
            _serialNumber = "";
            _firstUrl = "";
            _pageJump = new StartupPageJump();
            _bootView = new string[0];
        }

        protected override ResultPacket ValidateDataParms()
        {
            ResultPacket result;
            result = base.ValidateDataParms();
            if (result.IsError)
                return result;
            try
            {
                JsonData data= JsonMapper.ToObject(_requestList["apiInput"]);
                // The text check comes before the indexer, because indexing a LitJson object by a
                // missing key throws. The check matches the word anywhere in the text, so a match
                // inside a value can still throw and yield code 99.
                if (_requestList["apiInput"].IndexOf("isFirstLaunch") > -1)
                {
                    // A JSON null value comes back as null here, leaving the field unset.
                    if (data["isFirstLaunch"] != null)
                    {
                        _isFirstLaunch = data["isFirstLaunch"].ToString();
                    }
                }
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
            // The ToJson then ToObject round trip turns each object into a JsonData tree, so it
            // nests in the reply as an object or array rather than a quoted string.
            _replyMsg["keys"] = JsonMapper.ToObject(JsonMapper.ToJson(_keys));
            _replyMsg["serialNumber"] = _serialNumber;
            _replyMsg["pageJump"] = JsonMapper.ToObject(JsonMapper.ToJson(_pageJump));
            _replyMsg["firstUrl"] = _firstUrl;
            // A boot view list of "a|b" from DealProcess is sent as ["a","b"].
            _replyMsg["bootView"] = JsonMapper.ToObject(JsonMapper.ToJson(_bootView));
            return _replyMsg;
        }

        protected override ResultPacket DealProcess()
        {
            try
            {
                Net_APP_Start startInfo=new Net_APP_StartDAL().GetModelByStatus(EnumCommonStatus.Normal);
                // The configuration is read only inside the branch below. If it is null while a
                // start record exists, the first key line throws and the request returns code 99.
                Net_APP_Config configInfo=new Net_APP_ConfigDAL().GetModel();
                if (startInfo != null)
                {
                    // Each key is encrypted with _aeskey, so the client receives ciphertext and
                    // needs that key to read it.
                    _keys.wechatAppId = DESHelper.AESEncrypt(configInfo.WechatAppId, _aeskey);
                    _keys.wechatAppSecret = DESHelper.AESEncrypt(configInfo.WechatAppSecret, _aeskey);
                    _keys.umKeyAndroid = DESHelper.AESEncrypt(configInfo.UmKeyAndroid, _aeskey);
                    _keys.umKeyIos = DESHelper.AESEncrypt(configInfo.UmKeyIos, _aeskey);
                    _keys.qqAppKey = DESHelper.AESEncrypt(configInfo.QQAppKey, _aeskey);
                    _keys.qqAppId = DESHelper.AESEncrypt(configInfo.QQAppId, _aeskey);
                    // The request's serial number is echoed only when a start record was found;
                    // otherwise the empty default is sent.
                    _serialNumber = _requestserialno;
                    _firstUrl = startInfo.FirstUrl;
                    // Splits on '|', so "a.gif|b.gif" gives two entries and an empty string gives
                    // one empty entry. A null value throws and yields code 99.
                    _bootView = startInfo.BootView.Split('|');
                    // Non-string record values are converted with ToString, because every
                    // StartupPageJump member is a string.
                    _pageJump.isShowAd = startInfo.IsShowAd.ToString();
                    _pageJump.picUrl = startInfo.PicUrl;
                    _pageJump.ynCountdown = startInfo.YnCountdown.ToString();
                    _pageJump.buttonBackground = startInfo.ButtonBackground;
                    _pageJump.buttonPic = startInfo.ButtonPic;
                    _pageJump.ynJumpButton = startInfo.YnJumpButton.ToString();
                    _pageJump.showmoreLinkvalue = startInfo.ShowMoreLinkvalue;
                    _pageJump.buttonType = startInfo.ButtonType.ToString();
                    _pageJump.residenceTime = startInfo.ResidenceTime.ToString();
                    _pageJump.buttonText = startInfo.ButtonText;
                    _pageJump.buttonColor = startInfo.ButtonColor;
                }
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                // The error text joins the exception message and its stack trace.
                return new ResultPacket(true, "99", ex.Message+ex.StackTrace);
            }
        }
        /// <summary>
        /// LitJson's JsonMapper takes the JSON keys from the property names. These attributes
        /// repeat those names exactly, so both serializers produce the same keys.
        /// </summary>
        [DataContract]
        public class StartupKeys
        {
            [DataMember(Name = "wechatAppId", IsRequired = true)]
            public string wechatAppId { get; set; }

            [DataMember(Name = "wechatAppSecret", IsRequired = true)]
            public string wechatAppSecret { get; set; }

            [DataMember(Name = "umKeyAndroid", IsRequired = true)]
            public string umKeyAndroid { get; set; }

            [DataMember(Name = "umKeyIos", IsRequired = true)]
            public string umKeyIos { get; set; }

            [DataMember(Name = "qqAppKey", IsRequired = true)]
            public string qqAppKey { get; set; }

            [DataMember(Name = "qqAppId", IsRequired = true)]
            public string qqAppId { get; set; }
        }

        /// <summary>
        /// Each property becomes one member of the pageJump object in the reply, with all values
        /// sent as strings.
        /// </summary>
        [DataContract]
        public class StartupPageJump
        {
            [DataMember(Name = "isShowAd", IsRequired = true)]
            public string isShowAd { get; set; }
            [DataMember(Name = "picUrl", IsRequired = true)]
            public string picUrl { get; set; }
            [DataMember(Name = "ynCountdown", IsRequired = true)]
            public string ynCountdown { get; set; }
            [DataMember(Name = "buttonBackground", IsRequired = true)]
            public string buttonBackground { get; set; }
            [DataMember(Name = "buttonPic", IsRequired = true)]
            public string buttonPic { get; set; }
            [DataMember(Name = "ynJumpButton", IsRequired = true)]
            public string ynJumpButton { get; set; }
            [DataMember(Name = "showmoreLinkvalue", IsRequired = true)]
            public string showmoreLinkvalue { get; set; }
            [DataMember(Name = "buttonType", IsRequired = true)]
            public string buttonType { get; set; }
            [DataMember(Name = "residenceTime", IsRequired = true)]
            public string residenceTime { get; set; }
            [DataMember(Name = "buttonText", IsRequired = true)]
            public string buttonText { get; set; }
            [DataMember(Name = "buttonColor", IsRequired = true)]
            public string buttonColor { get; set; }
        }
    }
}
