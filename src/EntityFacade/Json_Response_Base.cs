namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 返回结果（JYHAPI/RequestBLL 写作 Json_Response_Base.resultPackage）
    /// </summary>
    public class Json_Response_Base
    {
        public class resultPackage : Json.Json_Response_Base.resultPackage
        {
        }
    }
}
