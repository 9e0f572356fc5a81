/*
 * JSON result holding a resultcode and resultmessage pair, both strings.
 */
namespace com.alrato.zalrilor.EntityFacade.Json.Json_Response_Base
{
    /// <summary>
    /// 返回结果
    /// </summary>
    public class resultPackage
    {
        public string resultcode { get; set; }
        public string resultmessage { get; set; }
    }
}
