/*
 * Holds the ticket, nonceStr, timestamp and url values for a WeChat JSAPI signature, all as
 * strings.
 */
namespace com.alrato.zalrilor.EntityFacade.Json
{
    /// <summary>
    /// 微信 JSAPI 签名参数
    /// </summary>
    public class WX_JSAPI_Config
    {
        public string ticket { get; set; }
        public string nonceStr { get; set; }
        public string timestamp { get; set; }
        public string url { get; set; }
    }
}
