/*
 * Logs outbound LANVAREX API calls. Insert adds the row and returns DataAccess.Insert's int
 * result, and Update later names only the response and result columns.
 */
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_API_SendLogDAL
    {
        /// <summary>
        /// 增加一条数据，回写 ID
        /// </summary>
        public int Insert(LANVAREX_API_SendLog model)
        {
            return new DataAccess().Insert(model);
        }

        /// <summary>
        /// 更新返回信息
        /// </summary>
        public bool Update(LANVAREX_API_SendLog model)
        {
            return new DataAccess().Update(model, "ResponseData", "DecodeResponseBodyData", "ResponseTime", "ResultCode", "ResultMessage");
        }
    }
}
