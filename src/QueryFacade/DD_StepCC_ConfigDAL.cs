/*
 * Fetches the DD_StepCC_Config row with the given status; when several rows have that status, the
 * one with the highest ID is returned.
 */
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class DD_StepCC_ConfigDAL
    {
        /// <summary>
        /// 得到该状态最新的配置，没有时为 null
        /// </summary>
        public DD_StepCC_Config GetModel(EnumCommonStatus status)
        {
            return new DataAccess().Model<DD_StepCC_Config>("SELECT * FROM DD_StepCC_Config WHERE Status=@Status ORDER BY ID DESC LIMIT 1", new { Status = status });
        }
    }
}
