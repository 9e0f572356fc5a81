/*
 * Logs SMS sends. Insert adds the row and returns DataAccess.Insert's result, and Update names
 * only the response, result and return-time columns.
 */
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class SYS_SMSSendLogDAL
    {
        /// <summary>
        /// 增加一条数据，回写 ID
        /// </summary>
        public int Insert(SYS_SMSSendLog model)
        {
            return new DataAccess().Insert(model);
        }

        /// <summary>
        /// 更新返回信息
        /// </summary>
        public bool Update(SYS_SMSSendLog model)
        {
            return new DataAccess().Update(model, "ResponseData", "ResultCode", "ResultMessage", "ReturnTime");
        }
    }
}
