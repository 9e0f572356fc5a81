/*
 * Searches one city's project rows whose ProjectName contains keyword anywhere; the % wildcards
 * are joined in SQL, so keyword stays a bound parameter.
 */
using System.Collections.Generic;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;

namespace com.alrato.zalrilor.QueryFacade
{
    public class Net_Project_DetailDAL
    {
        /// <summary>
        /// 按城市和项目名称关键字查询
        /// </summary>
        public List<Net_Project_Detail> Search(string keyword, string city)
        {
            return new DataAccess().List<Net_Project_Detail>("SELECT * FROM Net_Project_Detail WHERE City=@City AND ProjectName LIKE '%' || @Keyword || '%' ORDER BY ID", new { City = city, Keyword = keyword });
        }
    }
}
