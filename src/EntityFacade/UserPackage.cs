/*
 * User profile values: phone, userCode, headPic, nickName and eMail, all strings.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserPackage
    {
        public string phone { get; set; }
        public string userCode { get; set; }
        public string headPic { get; set; }
        public string nickName { get; set; }
        public string eMail { get; set; }
    }
}
