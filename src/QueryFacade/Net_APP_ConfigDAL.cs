/*
 * Maintains app configuration rows: insert, full update, status change by ID, the current row, one
 * row by ID as a DataSet, and a paged listing through DataAccess.Page.
 */
using System.Data;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class Net_APP_ConfigDAL
    {
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(Net_APP_Config model)
        {
            return new DataAccess().Insert(model) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Net_APP_Config model)
        {
            return new DataAccess().Update(model);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public bool UpdateStatus(int id, EnumCommonStatus status)
        {
            // Returns true when Execute reports a positive count, so an ID with no row gives
            // false.
            return new DataAccess().Execute("UPDATE Net_APP_Config SET Status=@Status WHERE ID=@ID", new { Status = status, ID = id }) > 0;
        }

        /// <summary>
        /// 得到当前配置
        /// </summary>
        public Net_APP_Config GetModel()
        {
            // The current row is the one with the highest ID and status 正常, so a row moved to
            // another status by UpdateStatus is no longer returned.
            return new DataAccess().Model<Net_APP_Config>("SELECT * FROM Net_APP_Config WHERE Status=@Status ORDER BY ID DESC LIMIT 1", new { Status = EnumCommonStatus.正常 });
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetDataSet(int id)
        {
            return new DataAccess().QuerySet("SELECT * FROM Net_APP_Config WHERE ID=@ID", new { ID = id });
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public DataSet GetDataSetByPage(int pageIndex, int pageSize, string orderColumn, string orderType, string condition, string error, out int rows)
        {
            // Hands the table name, the page and ordering arguments and the condition to
            // DataAccess.Page, which fills in rows.
            return new DataAccess().Page("Net_APP_Config", pageIndex, pageSize, orderColumn, orderType, condition, out rows);
        }
    }
}
