/*
 * Concrete request used by RequestBLL. It keeps the base pipeline and its checks, and only turns
 * the JSON reply into a ResultPacket.
 */
using System;
using System.Web;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.EntityFacade.Json;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;

namespace com.alrato.zalrilor.BusinessLayer.JYHAPI
{
    public class WEBRequestCommon : WebRequestAPIBase
    {
        public WEBRequestCommon()
        {
            // A default only. Every caller in RequestBLL sets Tradetype explicitly afterwards.
            Tradetype = (int)enumTradeType.排队快购;
        }

        public override ResultPacket VerifyParamsToServer()
        {
            try
            {
                ResultPacket packet = base.VerifyParamsToServer();
                if (packet.IsError)
                {
                    return packet;
                }
                return new ResultPacket();
            }
            catch (Exception ex)
            {
                return new ResultPacket(true, "99", ex.Message);
            }

        }
        public override ResultPacket VerifyParamsFromServer()
        {
            return base.VerifyParamsFromServer();
        }

        protected override ResultPacket DoBusinessBeforeSend()
        {
            // The base call is what fills _sendListMsg. Its returned packet is ignored.
            base.DoBusinessBeforeSend();

            return new ResultPacket();
        }


        //处理JSON格式的文本字符串
        protected override ResultPacket DealProcess()
        {
            try
            {
                LANVAREX_API_SendLog.resultPackage resp = new LANVAREX_API_SendLog.resultPackage();
                // The response text must deserialize into resultPackage. A parse failure returns
                // code "11".
                resp = (LANVAREX_API_SendLog.resultPackage)JsonHelper.FromJsonString(resp, ResponseStr);
                // Only resultCode "-1" is treated as an error. Any other code, e.g. "0", counts as
                // success and carries the server's message.
                return new ResultPacket(resp.resultCode == "-1", resp.resultCode, resp.resultMessage);
            }
            catch (Exception)
            {
                return new ResultPacket(true, "11", "程序错误");
            }


        }
    }
}
