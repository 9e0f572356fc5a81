/*
 * Loads every LANVAREX_API_StaticConfig row in ascending ID order and writes back one row's
 * outcome, passing Update only the ResultMessage and ResultCode column names.
 */
using System.Collections.Generic;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_API_StaticConfigDAL
    {
        /// <summary>
        /// 获得全部静态配置
        /// </summary>
        public List<LANVAREX_API_StaticConfig> GetObjectsList()
        {
            return new DataAccess().List<LANVAREX_API_StaticConfig>("SELECT * FROM LANVAREX_API_StaticConfig ORDER BY ID");
        }

        /// <summary>
        /// 更新返回结果
        /// </summary>
        public bool UpdateResult(LANVAREX_API_StaticConfig model)
        {
            return new DataAccess().Update(model, "ResultMessage", "ResultCode");
        }
    }
}
