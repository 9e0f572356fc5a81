using System.IO;
using com.alrato.zalrilor.BusinessLayer.WxJsApi;
using com.alrato.zalrilor.EntityFacade.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WeChat JS-API: tickets from the message gateway's and WeChat's stand-ins, and signatures.
    /// </summary>
    public class WxJsApiTests
    {
        public WxJsApiTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void JsApiTicketIsFetchedThenReadFromItsCache()
        {
            WX_JSAPI_Ticket_Response fetched = WxJsApiData.GetJsApiTicket();
            Assert.False(string.IsNullOrEmpty(fetched.ticket));
            Assert.Equal(7200, fetched.expires_in);
            Assert.True(File.Exists("data/jsapi_ticket.json"));
            Assert.Equal(fetched.ticket, WxJsApiData.GetJsApiTicket("jsapi").ticket);
        }
    }
}
