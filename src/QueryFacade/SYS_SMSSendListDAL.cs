/*
 * Adds one SMS send list row and returns DataAccess.Insert's int result unchanged.
 */
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class SYS_SMSSendListDAL
    {
        /// <summary>
        /// 增加一条数据，返回新 ID
        /// </summary>
        public int Insert(SYS_SMSSendList model)
        {
            return new DataAccess().Insert(model);
        }
    }
}
