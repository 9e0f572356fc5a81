/*
 * Records members' daily step counts and turns them into CCERS and CarbonCurrency amounts, and
 * pushes the step log to Redis. It also returns members' carbon figures as JSON. RecordStepByDay
 * reads the active rate config, falling back to built-in rates when none exists. It then inserts a
 * new day row, or raises an existing row's count and amounts. Errors come back in a ResultPacket
 * with code "99" rather than as exceptions.
 */
using System;
using System.Text;

using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.FrameWork;
using ServiceStack.Redis;
using System.Data;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class Member_BLL
    {
        /// <summary>
        /// Redis key under which SetStepListToRedis stores the whole step-log list as one value.
        /// </summary>
        public static string Redis_Key_DD_Members_StepLog = "zalrilor.DD_Members_StepLog";
        /// <summary>
        /// Does nothing and returns a default packet when mobileNo is null or empty. A non-numeric
        /// stepCount or unparsable accountDate throws inside the try and comes back as code "99"
        /// with the exception text.
        /// </summary>
        public static ResultPacket RecordStepByDay(string phoneCode, string mobileNo, string stepCount, string accountDate)
        {
            ResultPacket packet = new ResultPacket();
            try
            {
                if (!string.IsNullOrEmpty(mobileNo))
                {
                    DD_Members_StepLog member_step = new DD_Members_StepLog();
                    DD_Members_StepLogDAL member_step_dal = new DD_Members_StepLogDAL();

                    DD_StepCC_Config config = new DD_StepCC_Config();
                    DD_StepCC_ConfigDAL config_dal = new DD_StepCC_ConfigDAL();

                    //获取全局设置
                    config = config_dal.GetModel(EnumCommonStatus.正常);
                    // Fallback rates apply when no active config is found: one step earns 0.008
                    // CCERS and 0.00008 CarbonCurrency.
                    if (null == config)
                    {
                        config = new DD_StepCC_Config();
                        config.StepCount = 1;
                        config.CCERS = 0.0080000000m;
                        config.CarbonCurrency = 0.0000800000m;
                    }

                    //计算日常记录
                    member_step = member_step_dal.GetModel(mobileNo, accountDate);
                    // Keeps the day's highest count: a lower or equal report leaves the stored row
                    // untouched.
                    if (member_step != null)
                    {
                        if (member_step.StepCount < int.Parse(stepCount))
                        {
                            member_step.StepCount = int.Parse(stepCount);
                            // Amounts are rescaled from the full count rather than added to. For
                            // example, 5000 steps with StepCount 1 and CCERS 0.008 gives 5000 *
                            // 0.008 / 1 = 40. A config StepCount of 0 throws
                            // DivideByZeroException, which is returned as code "99".
                            member_step.CCERS = (int.Parse(stepCount) * config.CCERS) / config.StepCount;
                            member_step.CarbonCurrency = (int.Parse(stepCount) * config.CarbonCurrency) / config.StepCount;
                            member_step_dal.Update(member_step);
                        }
                    }
                    else
                    {
                        member_step = new DD_Members_StepLog();
                        member_step.PhoneCode = phoneCode;
                        member_step.MobileNo = mobileNo;
                        member_step.StepCount = int.Parse(stepCount);
                        member_step.CCERS = (int.Parse(stepCount) * config.CCERS) / config.StepCount;
                        member_step.CarbonCurrency = (int.Parse(stepCount) * config.CarbonCurrency) / config.StepCount;
                        member_step.AccountDate = DateTime.Parse(accountDate);
                        member_step_dal.Insert(member_step);
                    }

                }
            }
            catch (Exception ex)
            {
                packet = new ResultPacket(true, "99", ex.ToString());
            }
            return packet;
        }

        public static ResultPacket SetStepListToRedis(RedisClient Remote_Master)
        {

            ResultPacket Response = new ResultPacket();
            try
            {
                //从DB中获取计步数据
                var list = new DD_Members_StepLogDAL().GetList();

                // Replaces the cached value with the full list read from the database. A false
                // result from Set becomes code "50".
                bool result = Remote_Master.Set(Redis_Key_DD_Members_StepLog, list);

                Response.IsError = !result;

                if (Response.IsError)
                {
                    Response.ResultCode = "50";
                    Response.Description = "计步数据写入主Redis缓存失败。";
                }

            }
            catch (Exception ex)
            {
                Response.IsError = true;
                Response.Description = "设置计步数据到主Redis缓存时出现异常。异常详情：" + ex.ToString();
                Response.ResultCode = "99";
            }

            return Response;
        }

        /// <summary>
        /// Removes the closing brace(s) from the table JSON and appends RowsCount as a further
        /// top-level property. For example, {"ResultTable":[...]} becomes
        /// {"ResultTable":[...],"RowsCount":3}. The count comes from the DAL's out parameter.
        /// </summary>
        public string GetCarbonListByMonth(string mobileNo)
        {
            DataSet DS = new DataSet();
            Decimal RowCount = 0;
            DS = new DD_Members_StepLogDAL().GetCarbonCurrencyByPage(mobileNo, out RowCount);

            DataTable dataresultTable = DS.Tables[0];
            DS.Dispose();
            string strResult = JsonHelper.DataTableToJson("ResultTable", dataresultTable);

            strResult = strResult.TrimEnd('}') + ",\"RowsCount\":" + RowCount + "}";
            dataresultTable.Dispose();
            return strResult;
        }

        public string GetCarbonToday(string mobileNo)
        {
            DataTable dt = new DD_Members_StepLogDAL().GetCarbonCurrencyToday(mobileNo);
            return JsonHelper.DataTableToJson("ResultTable", dt);
        }
    }
}
