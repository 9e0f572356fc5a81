/*
 * Business-layer project search that passes keyword and city unchanged to a new
 * Net_Project_DetailDAL and returns its list.
 */
using System.Collections.Generic;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class SearchBLL
    {
        /// <summary>
        /// 按关键字搜索该城市的项目
        /// </summary>
        public static List<Net_Project_Detail> Search(string keyword, string city)
        {
            return new Net_Project_DetailDAL().Search(keyword, city);
        }
    }
}
