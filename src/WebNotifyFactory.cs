/*
 * Picks the handler for an inbound API call from its apiTarget code. The parameterless overload
 * wraps the current form post in a RequestCollection and dispatches on its apiTarget value. The
 * other overload maps codes 2001 to 2007 to their handler classes.
 */
using System;
using System.Web;

namespace com.alrato.zalrilor.BusinessLayer
{
    /// <summary>
    /// API接口工厂
    /// </summary>
    public class WebNotifyFactory
    {
        /// <summary>
        /// 工厂实例方法
        /// </summary>
        /// <returns></returns>
        public static WebNotifyAPIBase GetInstance()
        {
            FrameWork.RequestCollection request;
            try
            {
                request = new FrameWork.RequestCollection(HttpContext.Current.Request.Form);
                return GetInstance(request["apiTarget"].ToString(), request);
            }
            catch (Exception ex)
            {
                // Any failure while reading the form or building the handler is written to a log
                // file and turns into null, so callers must check for null.
                FrameWork.FileHelper.writeFile(@"E:\log\notifyText-2.txt", ex.ToString() + "\r\n\r\n");
                return null;
            }
        }

        /// <summary>
        /// API工厂的静态方法
        /// </summary>
        /// <param name="command">API接口代码</param>
        /// <param name="request">接收的请求数据</param>
        /// <returns></returns>
        public static WebNotifyAPIBase GetInstance(string command, FrameWork.RequestCollection request)
        {
            // Trim lets " 2004 " match 2004; a code with no case falls through to null.
            switch (command.Trim())
            {
                case "2001"://首页
                    return new WebNotifyStartPage(request);
                case "2002"://版本更新
                    return new WebNotifyVersionMsg(request);

                case "2003"://统计
                    return new APPNotifyStepRecord(request);

                case "2004": //验证码
                    return new APPValidCode(request);
                case "2005": //注册
                    return new APPReg(request);
                case "2006"://登录
                    return new APPLogin(request);
                case "2007"://搜索
                    return new APPSearch(request);
                
            }
          
            return null;
        }
    }
}
