/*
 * Reads, adds and updates user login info rows. GetModel returns the highest-ID row for a login
 * name, Insert counts a positive DataAccess.Insert result as success, and Update passes the whole
 * model.
 */
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class SYS_User_Login_InfoDAL
    {
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public SYS_User_Login_Info GetModel(string loginname)
        {
            return new DataAccess().Model<SYS_User_Login_Info>("SELECT * FROM SYS_User_Login_Info WHERE loginname=@loginname ORDER BY ID DESC LIMIT 1", new { loginname = loginname });
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Insert(SYS_User_Login_Info model)
        {
            return new DataAccess().Insert(model) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(SYS_User_Login_Info model)
        {
            return new DataAccess().Update(model);
        }
    }
}
