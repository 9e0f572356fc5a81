/*
 * Returns every LANVAREX_Page_Router row with the given status, in ascending ID order, through a
 * new DataAccess.
 */
using System.Collections.Generic;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_Page_RouterDAL
    {
        /// <summary>
        /// 获得该状态的全部路由
        /// </summary>
        public List<LANVAREX_Page_Router> GetRoutes(EnumCommonStatus status)
        {
            return new DataAccess().List<LANVAREX_Page_Router>("SELECT * FROM LANVAREX_Page_Router WHERE Status=@Status ORDER BY ID", new { Status = status });
        }
    }
}
