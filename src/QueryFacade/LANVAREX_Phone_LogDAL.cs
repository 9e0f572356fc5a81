/*
 * Adds one phone log row; success means DataAccess.Insert returned a positive value.
 */
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_Phone_LogDAL
    {
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(LANVAREX_Phone_Log model)
        {
            return new DataAccess().Insert(model) > 0;
        }
    }
}
