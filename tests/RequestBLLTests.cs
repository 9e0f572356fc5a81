using System.IO;
using com.alrato.zalrilor.BusinessLayer.JYHAPI;
using com.alrato.zalrilor.FrameWork;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Queued and timed calls to the user platform (its stand-in).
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
            TestHelper.Execute("INSERT INTO LANVAREX_API_StaticConfig (Api_Name, Api_Target, Api_Input) VALUES ('news', 'news_list', '{}'), ('broken', '', '{}')");
            ResultPacket result = RequestBLL.Request_ApiForStatic();
            Assert.StartsWith("成功1;失败1", result.Description);
            Assert.Equal("var news={\"resultCode\":\"1\",\"resultMessage\":\"成功\"}", File.ReadAllText("data/static/news.js"));
        }
    }
}
