/*
 * Holds one userToken string.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 用户令牌
    /// </summary>
    public class TokenPackage
    {
        public string userToken { get; set; }
    }
}
