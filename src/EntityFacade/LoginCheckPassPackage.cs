/*
 * Phone and password pair, both strings, passed in for a login check.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 登录校验参数
    /// </summary>
    public class LoginCheckPassPackage
    {
        public string phone { get; set; }
        public string password { get; set; }
    }
}
