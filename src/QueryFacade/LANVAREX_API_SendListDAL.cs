/*
 * Works the LANVAREX API send queue: selects rows still due for sending, writes back status, send
 * count and message, finds a row by send key and adds rows.
 */
using System.Collections.Generic;
using System.Linq;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_API_SendListDAL
    {
        /// <summary>
        /// 获取待发送列表：状态在 statuses 中且发送次数小于 maxFailCount，按 ID 先后取 count 条
        /// </summary>
        public List<LANVAREX_API_SendList> GetObjectsList(int count, int maxFailCount, LANVAREX_API_SendList.EnumSendStatus[] statuses)
        {
            // Statuses 1 and 12 give ",1,12,", and the SQL wraps each row's Status in commas as
            // well. So Status 2 searches for ",2," and misses, where a bare "2" would match inside
            // "12". An empty array gives ",," and selects nothing.
            string statusList = "," + string.Join(",", statuses.Select(s => ((int)s).ToString())) + ",";
            // With maxFailCount 3, rows sent 0 to 2 times are kept; the oldest IDs come first.
            return new DataAccess().List<LANVAREX_API_SendList>("SELECT * FROM LANVAREX_API_SendList WHERE instr(@Statuses, ',' || Status || ',') > 0 AND SendCount<@MaxFailCount ORDER BY ID LIMIT @Count",
                new { Statuses = statusList, MaxFailCount = maxFailCount, Count = count });
        }

        /// <summary>
        /// 更新发送状态
        /// </summary>
        public bool UpdateStatus(LANVAREX_API_SendList model)
        {
            return new DataAccess().Update(model, "Status", "SendCount", "ResultMessage");
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public LANVAREX_API_SendList GetModel(string sendKey)
        {
            return new DataAccess().Model<LANVAREX_API_SendList>("SELECT * FROM LANVAREX_API_SendList WHERE SendKey=@SendKey ORDER BY ID DESC LIMIT 1", new { SendKey = sendKey });
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(LANVAREX_API_SendList model)
        {
            return new DataAccess().Insert(model) > 0;
        }
    }
}
