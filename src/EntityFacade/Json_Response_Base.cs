namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class Json_Response_Base
    {
        public class resultPackage : Json.Json_Response_Base.resultPackage
        {
        }
    }
}
