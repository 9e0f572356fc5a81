/*
 * Maps a PageName to a PageUrl; Status uses EnumCommonStatus, 0 or 1.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 页面路由
    /// </summary>
    public class LANVAREX_Page_Router
    {
        public int ID { get; set; }
        public string PageName { get; set; }
        public string PageUrl { get; set; }
        public EnumCommonStatus Status { get; set; }
    }
}
