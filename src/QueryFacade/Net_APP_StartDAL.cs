/*
 * Maintains app launch page rows: insert, full update, status change by ID, lookups by ID and by
 * status, one row as a DataSet, and a paged listing, each on a new DataAccess.
 */
using System.Data;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class Net_APP_StartDAL
    {
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(Net_APP_Start model)
        {
            return new DataAccess().Insert(model) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Net_APP_Start model)
        {
            return new DataAccess().Update(model);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public bool UpdateStatus(int id, EnumCommonStatus status)
        {
            // Returns true when Execute reports a positive count, so an unknown ID gives false.
            return new DataAccess().Execute("UPDATE Net_APP_Start SET Status=@Status WHERE ID=@ID", new { Status = status, ID = id }) > 0;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Net_APP_Start GetModel(int id)
        {
            // The row is selected by ID alone with no status filter, so rows of any status are
            // returned.
            return new DataAccess().Model<Net_APP_Start>("SELECT * FROM Net_APP_Start WHERE ID=@ID", new { ID = id });
        }

        /// <summary>
        /// 按状态得到最新的启动页
        /// </summary>
        public Net_APP_Start GetModelByStatus(EnumCommonStatus status)
        {
            // Filters by status instead of ID; when several rows share that status, the highest ID
            // is returned.
            return new DataAccess().Model<Net_APP_Start>("SELECT * FROM Net_APP_Start WHERE Status=@Status ORDER BY ID DESC LIMIT 1", new { Status = status });
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetDataSet(int id)
        {
            return new DataAccess().QuerySet("SELECT * FROM Net_APP_Start WHERE ID=@ID", new { ID = id });
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public DataSet GetDataSetByPage(int pageIndex, int pageSize, string orderColumn, string orderType, string condition, string error, out int rows)
        {
            // Passes the table name and the paging, ordering and condition arguments to
            // DataAccess.Page, which sets rows.
            return new DataAccess().Page("Net_APP_Start", pageIndex, pageSize, orderColumn, orderType, condition, out rows);
        }
    }
}
