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
            FrameWork.RequestCollection receiveString;
            try
            {
                receiveString = new FrameWork.RequestCollection(HttpContext.Current.Request.Form);
                return GetInstance(receiveString["apiTarget"].ToString(), receiveString);
            }
            catch (Exception ex)
            {
                FrameWork.FileHelper.writeFile(@"E:\log\notifyText-2.txt", ex.ToString() + "\r\n\r\n");
                return null;
            }
        }

        /// <summary>
        /// API工厂的静态方法
        /// </summary>
        /// <param name="command">API接口代码</param>
        /// <param name="xmlString">接收的请求数据</param>
        /// <returns></returns>
        public static WebNotifyAPIBase GetInstance(string command, FrameWork.RequestCollection xmlString)
        {
            switch (command.Trim())
            {
                case "2001"://首页
                    return new WebNotifyStartPage(xmlString);
                case "2002"://版本更新
                    return new WebNotifyVersionMsg(xmlString);

                case "2003"://统计
                    return new APPNotifyStepRecord(xmlString);

                case "2004": //验证码
                    return new APPValidCode(xmlString);
                case "2005": //注册
                    return new APPReg(xmlString);
                case "2006"://登录
                    return new APPLogin(xmlString);
                case "2007"://搜索
                    return new APPSearch(xmlString);
                
            }
          
            return null;
        }
    }
}
