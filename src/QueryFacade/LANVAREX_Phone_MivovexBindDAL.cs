/*
 * Reads, adds and updates phone binding rows looked up by UID and account type, and checks for an
 * exact match on UID, account type and phone number. Passing da runs a call on a DataAccess the
 * caller already holds, so several calls can share it; null makes a new one for each call.
 */
using System;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class LANVAREX_Phone_MivovexBindDAL
    {
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public LANVAREX_Phone_MivovexBind GetModel(string uid, EnumAccountType accountType, DataAccess da = null)
        {
            // When several rows share one UID and account type, the row with the highest ID is
            // returned.
            return (da ?? new DataAccess()).Model<LANVAREX_Phone_MivovexBind>("SELECT * FROM LANVAREX_Phone_MivovexBind WHERE UID=@UID AND AccountType=@AccountType ORDER BY ID DESC LIMIT 1",
                new { UID = uid, AccountType = accountType });
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(LANVAREX_Phone_MivovexBind model, DataAccess da = null)
        {
            return (da ?? new DataAccess()).Insert(model) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(LANVAREX_Phone_MivovexBind model, DataAccess da = null)
        {
            return (da ?? new DataAccess()).Update(model);
        }

        /// <summary>
        /// 是否存在相同的绑定关系
        /// </summary>
        public bool Exist(LANVAREX_Phone_MivovexBind model)
        {
            // Always uses a new DataAccess and also matches PhoneNo; any count above zero gives
            // true.
            return Convert.ToInt32(new DataAccess().Scalar("SELECT COUNT(*) FROM LANVAREX_Phone_MivovexBind WHERE UID=@UID AND AccountType=@AccountType AND PhoneNo=@PhoneNo",
                new { UID = model.UID, AccountType = model.AccountType, PhoneNo = model.PhoneNo })) > 0;
        }
    }
}
