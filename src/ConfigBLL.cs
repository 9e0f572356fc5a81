/*
 * Wraps Net_APP_ConfigDAL for app configuration records. Insert, update and the reads pass
 * straight through. Delete is a status change rather than a row removal. The paged query is turned
 * into one JSON string with the total row count appended.
 */
using System;
using System.Data;
using System.Text;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using System.Data.SqlClient;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class ConfigBLL
    {
        private readonly Net_APP_ConfigDAL dal = new Net_APP_ConfigDAL();
        public ConfigBLL()
        { }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(Net_APP_Config model)
        {
            return dal.Insert(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Net_APP_Config model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {
            // The row remains in the table; only its status becomes Delete.
            return dal.UpdateStatus(id, EnumCommonStatus.Delete);
        }
        
        /// <summary>
        /// Takes no id, so which configuration record comes back is decided by the DAL.
        /// </summary>
        public Net_APP_Config GetModel()
        {
            return dal.GetModel();
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetDataSet(int ID)
        {
            return dal.GetDataSet(ID);
        }
        public virtual string GetDataSetByPage(int pageIndex, int pageSize, string ordercol, string ordertype, string strCondition)
        {
            DataSet ds = new DataSet();
            int rowsCount = 0;
            StringBuilder strError = new StringBuilder();
            ds = dal.GetDataSetByPage(pageIndex, pageSize, ordercol, ordertype, strCondition, strError.ToString(), out rowsCount);
            // Only the first table of the paged result is serialized.
            DataTable ResultTable = ds.Tables[0];
            ds.Dispose();
            string retVal = JsonHelper.DataTableToJson("ResultTable", ResultTable);
            // Splices the count into the outer object. For example, {"ResultTable":[{"ID":1}]}
            // with rowsCount 12 becomes {"ResultTable":[{"ID":1}],"RowsCount":12}. TrimEnd removes
            // every trailing brace, so this relies on the JSON ending in "]}".
            retVal = retVal.TrimEnd(new char[] { '}' }) + ",\"RowsCount\":" + rowsCount + "}";
            ResultTable.Dispose();
            return retVal;
        }
    }
}
