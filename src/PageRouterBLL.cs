/*
 * Returns the page routes whose status is 正常 (active), read straight from LANVAREX_Page_RouterDAL
 * with no caching or filtering here.
 */
using System.Collections.Generic;

using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.FrameWork;
using ServiceStack.Redis;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class PageRouterBLL
    {
        public static List<LANVAREX_Page_Router> GetRoutes()
        {
            return new LANVAREX_Page_RouterDAL().GetRoutes(EnumCommonStatus.正常);
        }
    }
}
