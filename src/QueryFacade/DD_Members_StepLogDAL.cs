/*
 * Reads and writes the step log kept per mobile number and account date. Besides getting,
 * inserting and updating a single row, it sums steps, CCERS and CarbonCurrency per month and lists
 * today's rows, each call on a new DataAccess.
 */
using System;
using System.Collections.Generic;
using System.Data;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class DD_Members_StepLogDAL
    {
        /// <summary>
        /// 得到该手机号某日的计步记录
        /// </summary>
        public DD_Members_StepLog GetModel(string mobileNo, string accountDate)
        {
            // accountDate is parsed with DateTime.Parse, which throws on text it can't read; when
            // several rows exist for that day, the highest ID is returned.
            return new DataAccess().Model<DD_Members_StepLog>("SELECT * FROM DD_Members_StepLog WHERE MobileNo=@MobileNo AND AccountDate=@AccountDate ORDER BY ID DESC LIMIT 1",
                new { MobileNo = mobileNo, AccountDate = DateTime.Parse(accountDate) });
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(DD_Members_StepLog model)
        {
            return new DataAccess().Insert(model) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(DD_Members_StepLog model)
        {
            return new DataAccess().Update(model);
        }

        /// <summary>
        /// 获得全部计步记录
        /// </summary>
        public List<DD_Members_StepLog> GetList()
        {
            return new DataAccess().List<DD_Members_StepLog>("SELECT * FROM DD_Members_StepLog ORDER BY ID");
        }

        /// <summary>
        /// 按月汇总该手机号的步数和碳币，最近的月份在前
        /// </summary>
        public DataSet GetCarbonCurrencyByPage(string mobileNo, out decimal rows)
        {
            // substr(AccountDate,1,7) keeps the yyyy-MM part of a date stored as yyyy-MM-dd text,
            // so every day of a month lands in one group, and the descending text order puts the
            // latest month first.
            DataSet ds = new DataAccess().QuerySet("SELECT substr(AccountDate,1,7) AS AccountMonth, SUM(StepCount) AS StepCount, SUM(CCERS) AS CCERS, SUM(CarbonCurrency) AS CarbonCurrency FROM DD_Members_StepLog WHERE MobileNo=@MobileNo GROUP BY substr(AccountDate,1,7) ORDER BY AccountMonth DESC",
                new { MobileNo = mobileNo });
            // rows counts month groups, not log rows.
            rows = ds.Tables[0].Rows.Count;
            return ds;
        }

        /// <summary>
        /// 获得该手机号当天的计步记录
        /// </summary>
        public DataTable GetCarbonCurrencyToday(string mobileNo)
        {
            // Compares the first ten characters of AccountDate with the local date formatted as
            // yyyy-MM-dd.
            return new DataAccess().Query("SELECT * FROM DD_Members_StepLog WHERE MobileNo=@MobileNo AND substr(AccountDate,1,10)=@Today ORDER BY ID",
                new { MobileNo = mobileNo, Today = DateTime.Now.ToString("yyyy-MM-dd") });
        }
    }
}
