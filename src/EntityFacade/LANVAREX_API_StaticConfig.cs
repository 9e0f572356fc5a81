/*
 * Named API entry holding Api_Target and Api_Input strings with a stored ResultCode and
 * ResultMessage.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// API 静态配置
    /// </summary>
    public class LANVAREX_API_StaticConfig
    {
        public int ID { get; set; }
        public string Api_Name { get; set; }
        public string Api_Target { get; set; }
        public string Api_Input { get; set; }
        public string ResultMessage { get; set; }
        public string ResultCode { get; set; }
    }
}
