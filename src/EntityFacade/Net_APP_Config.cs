/*
 * App-wide keys: WeChat app id and secret, UmKeyAndroid, UmKeyIos, and QQ app key and id, with a
 * Status from EnumCommonStatus.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// APP 配置
    /// </summary>
    public class Net_APP_Config
    {
        public int ID { get; set; }
        public string WechatAppId { get; set; }
        public string WechatAppSecret { get; set; }
        public string UmKeyAndroid { get; set; }
        public string UmKeyIos { get; set; }
        public string QQAppKey { get; set; }
        public string QQAppId { get; set; }
        public EnumCommonStatus Status { get; set; }
    }
}
