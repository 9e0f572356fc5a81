/*
 * Card extension values for WeChat JSAPI: code, openid, timestamp and nonce_str, all strings.
 */
namespace com.alrato.zalrilor.EntityFacade.Json
{
    /// <summary>
    /// 微信卡券扩展参数
    /// </summary>
    public class WX_JSAPI_cardExt
    {
        public string code { get; set; }
        public string openid { get; set; }
        public string timestamp { get; set; }
        public string nonce_str { get; set; }
    }
}
