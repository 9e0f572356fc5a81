/*
 * Stores SMS verification codes and supports the checks made on them. It finds the newest code of
 * a trade type sent to a number since a given time, updates status and error count by ID, counts
 * codes over a period, and inserts rows stamped with the local clock.
 */
using System;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_SMSCodeDAL
    {
        /// <summary>
        /// 得到该手机号自 from 起最新的一条该类型验证码
        /// </summary>
        public LANVAREX_SMSCode GetObjectByTradeTypeAndMemID(LANVAREX_SMSCode.EnumSMSTradeType tradeType, string mobileNo, DateTime from)
        {
            // Casts the enum to its int value and hands off to the int overload, so both run the
            // same query.
            return GetObjectByTradeTypeAndMemID((int)tradeType, mobileNo, from);
        }

        /// <summary>
        /// 得到该手机号自 from 起最新的一条该类型验证码
        /// </summary>
        public LANVAREX_SMSCode GetObjectByTradeTypeAndMemID(int tradeType, string mobileNo, DateTime from)
        {
            // CreateTime>=From keeps codes issued at or after from, and the row with the highest
            // ID among them is returned.
            return new DataAccess().Model<LANVAREX_SMSCode>("SELECT * FROM LANVAREX_SMSCode WHERE TradeType=@TradeType AND MobileNo=@MobileNo AND CreateTime>=@From ORDER BY ID DESC LIMIT 1",
                new { TradeType = tradeType, MobileNo = mobileNo, From = from });
        }

        /// <summary>
        /// 更新使用状态
        /// </summary>
        public bool UpdateUsedInfo(int id, LANVAREX_SMSCode.EnumStatus status)
        {
            return new DataAccess().Execute("UPDATE LANVAREX_SMSCode SET Status=@Status WHERE ID=@ID", new { Status = status, ID = id }) > 0;
        }

        /// <summary>
        /// 更新错误次数
        /// </summary>
        public bool UpdateErrorNum(int id, int errorNum)
        {
            // Stores errorNum exactly as given, so the caller supplies the new total rather than
            // an increment.
            return new DataAccess().Execute("UPDATE LANVAREX_SMSCode SET ErrorNum=@ErrorNum WHERE ID=@ID", new { ErrorNum = errorNum, ID = id }) > 0;
        }

        /// <summary>
        /// 统计该手机号在时间段内该类型验证码的条数
        /// </summary>
        public int GetTotalCountByMobileNo(string mobileNo, DateTime from, DateTime to, int tradeType)
        {
            // BETWEEN includes both ends, so a code created exactly at from or at to is counted.
            return Convert.ToInt32(new DataAccess().Scalar("SELECT COUNT(*) FROM LANVAREX_SMSCode WHERE MobileNo=@MobileNo AND TradeType=@TradeType AND CreateTime BETWEEN @From AND @To",
                new { MobileNo = mobileNo, TradeType = tradeType, From = from, To = to }));
        }

        /// <summary>
        /// 增加一条数据，返回新 ID
        /// </summary>
        public int Insert(LANVAREX_SMSCode model)
        {
            // Any CreateTime set by the caller is replaced with the local time.
            model.CreateTime = DateTime.Now;
            return new DataAccess().Insert(model);
        }
    }
}
