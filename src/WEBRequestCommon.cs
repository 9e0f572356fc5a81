/*
 * Builds an outgoing request on WebRequestAPIBase with trade type 10 and reads the server's
 * answer. DealProcess parses ResponseStr into a resultPackage and reports an error unless its
 * resultCode is "1".
 */
using System.Web;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using System;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class WEBRequestCommon : WebRequestAPIBase
    {

        public WEBRequestCommon()
        {
            this.Tradetype = 10;
        }

        public override ResultPacket VerifyParamsToServer()
        {
            try
            {
                ResultPacket result = base.VerifyParamsToServer();
                if (result.IsError)
                {
                    return result;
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
            // The base packet is not checked; this step reports a default packet whatever the base
            // returns.
            base.DoBusinessBeforeSend();
            return new ResultPacket();
        }

        protected override ResultPacket DealProcess()
        {
            try
            {
                LANVAREX_API_SendLog.resultPackage pak = new LANVAREX_API_SendLog.resultPackage();
                pak = (LANVAREX_API_SendLog.resultPackage)JsonHelper.FromJsonString(pak, this.ResponseStr);
                // For example, resultCode "1" gives a success packet, and "5" gives an error
                // packet carrying "5" and the server's message. Any parse failure falls to code
                // 11.
                return new ResultPacket(pak.resultCode != "1", pak.resultCode, pak.resultMessage);
            }
            catch
            {
                return new ResultPacket(true, "11", "程序错误");
            }
        }
    }
}
