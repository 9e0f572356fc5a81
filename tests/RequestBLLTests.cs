/*
 * Tests RequestBLL's calls to the user platform and the WEBRequestCommon client. The cases write
 * static data files from a config table, queue a call in LANVAREX_API_SendList and announce it,
 * send the waiting queue rows, and check the signature on replies. Results are checked in the
 * files written, the line count of udp.txt under stubs-data, and the stored rows.
 */
using System.IO;
using System.Threading;
using System.Web;
using com.alrato.zalrilor.BusinessLayer.JYHAPI;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using com.alrato.zalrilor.QueryFacade;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Queued and timed calls to the user platform, and the LANVAREX API client (their stand-ins).
    /// </summary>
    public class RequestBLLTests
    {
        public RequestBLLTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void StaticDataFilesAreWrittenAndCounted()
        {
            // One config row has a target and the other has none, so the run reports one success
            // and one failure.
            TestHelper.Execute("INSERT INTO LANVAREX_API_StaticConfig (Api_Name, Api_Target, Api_Input) VALUES ('news', 'news_list', '{}'), ('broken', '', '{}')");
            ResultPacket result = RequestBLL.Request_ApiForStatic();
            Assert.StartsWith("成功1;失败1", result.Description);
            // The file holds the reply as a JavaScript variable named after Api_Name.
            Assert.Equal("var news={\"resultCode\":\"1\",\"resultMessage\":\"成功\"}", File.ReadAllText("data/static/news.js"));
        }

        private static int UdpLines()
        {
            // A new line in udp.txt means an announcement arrived. The file may not exist yet,
            // which counts as zero.
            return File.Exists("stubs-data/udp.txt") ? File.ReadAllLines("stubs-data/udp.txt").Length : 0;
        }

        [Fact]
        public void QueuedCallIsStoredOnceAndAnnounced()
        {
            HttpContext.Current.Session["UserName"] = "13800000001";
            HttpContext.Current.Session["UserToken"] = "token1";
            int before = UdpLines();
            // The queue row's key joins the session user name and the given id with an underscore.
            // The row keeps the session token and waits with status 待发送.
            Assert.False(new RequestBLL().InitRequest_ApiSendList("C1", "{\"coupon\":\"C1\"}", "coupon_use").IsError);
            LANVAREX_API_SendList item = new LANVAREX_API_SendListDAL().GetModel("13800000001_C1");
            Assert.Equal("token1", item.Api_Token);
            Assert.Equal(LANVAREX_API_SendList.EnumSendStatus.待发送, item.Status);
            // The announcement arrives in the background, so the test polls up to 50 times, 20 ms
            // apart, about a second in all.
            for (int i = 0; i < 50 && UdpLines() == before; i++)
                Thread.Sleep(20);
            Assert.Equal(before + 1, UdpLines());

            // Queuing the same id again for this user is refused as an existing record.
            Assert.Equal("记录已存在", new RequestBLL().InitRequest_ApiSendList("C1", "{}", "coupon_use").Description);
        }

        [Fact]
        public void SendListSendsWhatIsWaiting()
        {
            TestHelper.Execute("INSERT INTO LANVAREX_API_SendList (Status, SendCount, Api_Target, Api_Input, SendKey) VALUES "
                + "(0, 0, 'coupon_use', '{}', 'a'), (1, 2, 'coupon_use', '{}', 'b'), (1, 5, 'coupon_use', '{}', 'c'), (2, 1, 'coupon_use', '{}', 'd')");
            // Two of the four rows are sent. Row b is one of them and its SendCount goes from 2 to
            // 3. Row c already has a SendCount equal to the second argument, 5, and keeps it.
            ResultPacket result = RequestBLL.Request_ApiBySendList(10, 5);
            Assert.StartsWith("共2条,成功2;失败0", result.Description);
            LANVAREX_API_SendList sent = new LANVAREX_API_SendListDAL().GetModel("b");
            Assert.Equal(LANVAREX_API_SendList.EnumSendStatus.发送成功, sent.Status);
            Assert.Equal(3, sent.SendCount);
            Assert.Equal(5, new LANVAREX_API_SendListDAL().GetModel("c").SendCount);
        }

        [Fact]
        public void LanvarexClientChecksItsSignature()
        {
            // With the default Md5_Key the reply's signature checks out. A wrong key makes Execute
            // fail with result code -1, and the newest send log row records the same code.
            ResultPacket good = new com.alrato.zalrilor.BusinessLayer.WEBRequestCommon { API_Target = "card_bind", API_Input = "{}" }.Execute();
            Assert.False(good.IsError, good.Description);
            ResultPacket bad = new com.alrato.zalrilor.BusinessLayer.WEBRequestCommon { API_Target = "card_bind", API_Input = "{}", Md5_Key = "wrong" }.Execute();
            Assert.True(bad.IsError);
            Assert.Equal("-1", bad.ResultCode);
            Assert.Equal("-1", TestHelper.Query("SELECT * FROM LANVAREX_API_SendLog ORDER BY ID DESC").Rows[0]["ResultCode"]);
        }
    }
}
